/*
 * Gathers an object in one click. When health is above zero and the player is within 4 units,
 * OnMouseDown1 sets health to 0, swaps the normal graphic for the gathered one, disables the box
 * collider, spawns spawnCount copies of objectForSpawn and plays a sound. OnEnable rebuilds the
 * same graphic and collider state from parameters.health, which nothing in this class raises
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CGatherableObjectSimple : CWorldObjectBase
{
	public GameObject objectForSpawn;
	public GameObject graphicGathered;
	public GameObject graphicNormal;
	public BoxCollider colliderB;

	public bool needToShake;
	public GameObject objectForShake;
	Vector3 savedPos;

	[FMODUnity.EventRef] public string FMODEvent_sound_gathering;
	private FMOD.Studio.EventInstance FMODEventInstance_sound_gathering;

	public float spawnRange 	= 1.0f;
	public int spawnCount 		= 1;


	void Start()
	{
		colliderB = gameObject.GetComponent<BoxCollider>();
		FMODEventInstance_sound_gathering 		= FMODUnity.RuntimeManager.CreateInstance(FMODEvent_sound_gathering);
	}

	public void OnEnable()
	{
		float scaler = Random.Range(-0.3f, 0.3f);
		gameObject.transform.localScale = new Vector3(1.0f + scaler, 
													1.0f + scaler,
													1.0f + scaler);

		// Unity calls OnEnable before Start, so the collider is fetched here too; without one, the
		// graphics are left as they are.
		if(colliderB == null)
		{
			colliderB = gameObject.GetComponent<BoxCollider>();
		}

		if(colliderB == null)
		{
			return;
		}

		if(parameters.health > 0)
		{
			graphicNormal.gameObject.SetActive(true);
			graphicGathered.gameObject.SetActive(false);
			colliderB.enabled = true;
		}
		else
		{
			graphicNormal.gameObject.SetActive(false);
			graphicGathered.gameObject.SetActive(true);
			colliderB.enabled = false;
		}
	}



	void MouseClick()
	{
		OnMouseDown1();
	}
	public void OnMouseDown1()
	{
		if(parameters.health > 0 && Vector3.Distance(gameManager.playerObject.transform.position, transform.position ) < 4.0f )
		{
			colliderB.enabled = false;
			parameters.health = 0.0f;
			graphicNormal.gameObject.SetActive(false);
			graphicGathered.gameObject.SetActive(true);

			// Each drop lands 1 unit above the object with X and Z offsets from 0 to spawnRange,
			// so drops fall only toward positive X and Z.
			for(int i = 0; i < spawnCount; i++)
			{
				GameObject newItem			  	= Instantiate(objectForSpawn);
                newItem.transform.position	  	= transform.position;
                newItem.transform.position 		+= new Vector3(Random.Range(0f, spawnRange), 
                															1f, 
                															Random.Range(0f, spawnRange));
            }

			if(needToShake)
				StartCoroutine(Shake(0.2f));
			
			FMODEventInstance_sound_gathering.start();
        }
	}


	/// <summary>
	/// Jitters objectForShake within 0.1 units of where it stood at start, then puts it back.
	/// </summary>
	IEnumerator Shake(float time)
	{
		savedPos = objectForShake.transform.position;
		while (time > 0){
			time -= Time.deltaTime;
			objectForShake.transform.position = savedPos + Random.insideUnitSphere * 0.1f;
			yield return new WaitForSeconds(0.02f);
		}
		objectForShake.transform.position = savedPos;
	}

	void OnDestroy()
	{
		FMODEventInstance_sound_gathering.release();
	}
}
