/*
 * Trigger volume that sets the player interaction's nearby tech level to this object's techType
 * when a Player-tagged collider enters, and resets it to none when that collider leaves.
 */
using UnityEngine;

public class CTechTrigger : MonoBehaviour
{
	public EBIItemTechType techType;
	
	private CGameManager gameManager;
	
	// Use this for initialization
	void Awake ()
	{
		GameObject findGameManager = GameObject.Find("GAMEMANAGER");
		
		if(findGameManager)
			gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player")
			gameManager.playerInteraction.techLevelAround = techType;
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.tag == "Player")
			gameManager.playerInteraction.techLevelAround = EBIItemTechType.none;
	}
}
