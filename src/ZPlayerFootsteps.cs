/*
 * Plays footstep sounds through FMOD that depend on the surface under the player. Awake creates
 * one event instance per configured surface and starts a coroutine that restarts itself, and
 * OnDestroy releases those instances. Each cycle waits in inverse proportion to move speed. If the
 * player is moving, it reads the cell type under the player and starts the matching sound and
 * particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZPlayerFootsteps : MonoBehaviour {
	CGameManager gameManager;
	
	public List <ZPlayerFootstepsStructure> surfaceSounds = new List<ZPlayerFootstepsStructure>();
	
	void Awake ()
	{
		gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>(); 
		
		for(int i = 0; i < surfaceSounds.Count; i++)
		{
			surfaceSounds[i].FMODEventInstance_footstep_sound = FMODUnity.RuntimeManager.CreateInstance(surfaceSounds[i].FMODEvent_footstep_sound);
		}
		StartCoroutine(FootStep());
	}
	
	void OnDestroy ()
	{
		for(int i = 0; i < surfaceSounds.Count; i++)
		{
			surfaceSounds[i].FMODEventInstance_footstep_sound.release();
		}
	}
	
	IEnumerator FootStep ()
	{
		// The step interval shrinks as speed grows: a moveSpeed of 4 gives a wait of 0.5 seconds.
		yield return new WaitForSeconds(2f/gameManager.playerInteraction.moveSpeed);
		
		// The normalized magnitude is 1 while moving and 0 at rest, so this holds only for nonzero
		// movement with a positive speed.
		if(gameManager.playerInteraction.moveSpeedVec.normalized.magnitude * gameManager.playerInteraction.moveSpeed > 0)
		{
			foreach(ZPlayerFootstepsStructure surfaceSound in surfaceSounds)
			{
				float curCellType = GetSurface();
				
				if(curCellType == surfaceSound.surface)
				{
					surfaceSound.FMODEventInstance_footstep_sound.start();
					if(surfaceSound.particles) surfaceSound.particles.SetActive(true);
				}
				else
				{
					// GetSurface returns 0 off the map, so the player is moved back unless
					// raftLock is set.
					if(curCellType == 0f && !gameManager.playerInteraction.raftLock)
						gameManager.world.MovePlayerBackToSurface();
					else if(surfaceSound.particles) surfaceSound.particles.SetActive(false);
				}
				
			}
		}
		else
		{
			foreach(ZPlayerFootstepsStructure surfaceSound in surfaceSounds)
			{
				if(surfaceSound.particles) surfaceSound.particles.SetActive(false);
			}
		}
		
		StartCoroutine(FootStep());
	}
	
	float GetSurface ()
	{
		Vector3 playerPos = gameManager.playerObject.transform.position;
		int nativeX = Mathf.RoundToInt(playerPos.x / gameManager.world.cellSize);
		int nativeZ = Mathf.RoundToInt(playerPos.z / gameManager.world.cellSize);
		if (nativeX < gameManager.world.worldSize && nativeZ < gameManager.world.worldSize && nativeX>0 && nativeZ>0) {
			if(gameManager.world.cellColorsMap != null) {
				return gameManager.world.cellColorsMap[nativeX][nativeZ].cellType;
			}
		}
		return 0f;
	}
}
