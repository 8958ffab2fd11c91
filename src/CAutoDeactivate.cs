/*
 * Each time the object is enabled, it waits timer seconds, then switches on objectsToActivate,
 * switches off objectsToDeactivate and, if deactivateSelf is set, disables itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CAutoDeactivate : MonoBehaviour {

	public float timer;

	public List<GameObject> objectsToActivate;
	public List<GameObject> objectsToDeactivate;

	public bool deactivateSelf = true;

	void OnEnable()
	{
		// Deactivating the object stops a pending wait.
		StartCoroutine(TimerC(timer));
	}

	IEnumerator TimerC(float time)
	{
		yield return new WaitForSeconds(time);
		foreach(GameObject g in objectsToActivate)
		{
			g.SetActive(true);
		}
		foreach(GameObject g in objectsToDeactivate)
		{
			g.SetActive(false);
		}

		if(deactivateSelf)
		{
			gameObject.SetActive(false);
		}
	}
}
