/*
 * Trigger volume that raises the shared smooth camera's isHigh flag while a Player-tagged collider
 * is inside, and clears it on exit.
 */
using UnityEngine;

public class CPlayerCameraLevelZone : MonoBehaviour {

	#region classFunctions
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player") {
			CGameManager.manager.smoothCamera.isHigh = true;
		}
		
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Player") {
			CGameManager.manager.smoothCamera.isHigh = false;
		}
	}
	#endregion
}
