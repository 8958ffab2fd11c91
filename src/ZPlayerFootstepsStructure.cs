/*
 * Per-surface footstep settings: the matching cell type, the FMOD event path, the instance created
 * at runtime and optional particles.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ZPlayerFootstepsStructure {
	public float surface;
	[FMODUnity.EventRef]public string FMODEvent_footstep_sound;
	[HideInInspector] public FMOD.Studio.EventInstance FMODEventInstance_footstep_sound;
	public GameObject particles;
}
