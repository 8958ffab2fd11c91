/*
 * Turns hits into dropped resources and regrowth for a harvestable world object. TakeDamage
 * subtracts damage from a per-chunk health pool. Each time that pool empties, parameters.health
 * drops by one and a resource item spawns, unless spawnResourceOnlyAfterFullDeath defers all drops
 * to SpawnLootTableResource when health reaches zero. At zero health the full model is swapped for
 * the harvested one, and Grow can later restore both health values while crossfading the models.
 * OnDisable stores the time in parameters.time so OnEnable can resume regrowth, and Awake must run
 * first because it resolves the items and creates the FMOD instances that later methods start and
 * OnDestroy releases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One loot entry. Awake looks up id in the item collection. SpawnLootTableResource compares
/// chance, a percentage, against Random.Range(0, 100) and drops count separate items on success.
/// </summary>
[System.Serializable]
public class CGatherableObjectLoot
{
	public int id;
	public int chance;
	public int count;
	/// <summary>
	/// Replaced in Awake by a fresh copy of the collection item with count written into it, so any
	/// inspector value here is overwritten.
	/// </summary>
	public BIItem itemToSpawn;
};


public class CGatherableObject : CWorldObjectBase
{
	[Header("Параметры добычи ресурса:")]
	public BIItemCollection itemsCollection;
	public EInventoryItemGatheringType toolType;
	public List<CGatherableObjectLoot> lootTable;
	/// <summary>
	/// resourceId picks the item SpawnResource drops for each broken chunk; resourceAmount is read
	/// only by SpawnLootTableResource when lootTable is empty.
	/// </summary>
	public int resourceId;
	public int resourceAmount;
	/// <summary>
	/// When true, breaking a chunk drops nothing, and all drops come at once when health reaches
	/// zero.
	/// </summary>
	public bool spawnResourceOnlyAfterFullDeath = false;
	public EBIItemGatheringGroup toolNeeded;

	private BIItem itemToSpawn		= null;  // item to gather

	/// <summary>
	/// Example: resourceChunkHealth 10 with parameters.health 6 means 60 damage in total strips the
	/// object, one chunk per 10 damage.
	/// </summary>
	private float currentChunkHealth;
	public float resourceChunkHealth= 10.0f;  // the health of one stage of the object (example - 6 rocks from one)
	public float spawnRange 		= 1.0f;
	public bool canRegrow 			= true;

	public GameObject objectForShake;
	public GameObject objectFullState;
	public GameObject objectHarvestedState;

	/// <summary>
	/// Rest position of objectForShake and the number of live Shake coroutines, shared by Shake and
	/// OnDisable.
	/// </summary>
	Vector3 savedPos;
	int shakesRunning;

	private float shakeTimer;

	[FMODUnity.EventRef] public string FMODEvent_gathering_wrong_sound;
	private FMOD.Studio.EventInstance FMODEventInstance_gathering_wrong_sound;
	[FMODUnity.EventRef] public string FMODEvent_gathering_sound;
	private FMOD.Studio.EventInstance FMODEventInstance_gathering_sound;
	[FMODUnity.EventRef] public string FMODEvent_gathered_sound;
	private FMOD.Studio.EventInstance FMODEventInstance_gathered_sound;

	[Header("Параметры спавна объекта на карте:")]
	public float 	cellSpawnType = 0.25f;
	public int 		spawnChance = 10;
	public float regrowTimer	  = 10.0f; // time for regrow

	/// <summary>
	/// Health as it stands in Awake; Grow refills parameters.health to this value.
	/// </summary>
	private float maxHealth = 1.0f;


	private void Awake()
	{
		gameManager = GameObject.Find( "GAMEMANAGER" ).GetComponent<CGameManager>();

		savedPos = objectForShake.transform.position;

		currentChunkHealth = resourceChunkHealth;

		// Falls back to the scene object named OBJECTS_COLLECTION, and logs an error if neither
		// source gives a collection.
		if( itemsCollection == null )
		{
			GameObject collectionItem = GameObject.Find( "OBJECTS_COLLECTION" );
			
			if( collectionItem != null )
			{
				itemsCollection = collectionItem.GetComponent<BIItemCollection>();
			}
			
			if( itemsCollection == null )
			{
				Debug.LogError( "Items Collection not set for : " + this.gameObject.name );
			}
		}

		// Each entry gets a new BIItem filled by CopyValuesFrom, so the count written next lands
		// on that instance and not on the object GetItemById returned.
		foreach( CGatherableObjectLoot obj in lootTable )
		{
			obj.itemToSpawn = new BIItem();
			obj.itemToSpawn.CopyValuesFrom( itemsCollection.GetItemById( obj.id ) );
			obj.itemToSpawn.count = obj.count;
		}

		itemToSpawn = itemsCollection.GetItemById( resourceId );
		savedPos 	= objectForShake.transform.position;

		// Random yaw about its own axis, which leaves the position saved above unchanged.
		objectForShake.transform.Rotate( 0, Random.Range( 0f, 360f ), 0, Space.Self );

		maxHealth 	= parameters.health;


		// Each instance is created once and replayed by every start() call.
		FMODEventInstance_gathered_sound 			= FMODUnity.RuntimeManager.CreateInstance( FMODEvent_gathered_sound );
		FMODEventInstance_gathering_sound 			= FMODUnity.RuntimeManager.CreateInstance( FMODEvent_gathering_sound );
		FMODEventInstance_gathering_wrong_sound 			= FMODUnity.RuntimeManager.CreateInstance( FMODEvent_gathering_wrong_sound );
	}

	/// <summary>
	/// Sound-only hooks; they change no health.
	/// </summary>
	public void PlayWrongImpactSound()
	{
		FMODEventInstance_gathering_wrong_sound.start();
	}

	public void PlayImpactSound()
	{
		FMODEventInstance_gathering_sound.start();
	}

	/// <summary>
	/// Damage overflow carries from one chunk into the next, and damage.damage on the caller's
	/// object is consumed. Example: resourceChunkHealth 10, currentChunkHealth 4, damage 25. The
	/// first pass gives -21, breaking a chunk and carrying 21. The second gives -11, carrying 11.
	/// The third gives -1, carrying 1. The fourth leaves 9, so three chunks break and health drops
	/// by 3.
	/// </summary>
	public void TakeDamage( CDamage damage )
	{
		Debug.Log("Recource damage taken : " + damage.damage 
				+ " name : " + gameObject.name
				+ " currentChunkHealth: " + currentChunkHealth 
				+ " parameters.health: " + parameters.health);

		// Harvested objects ignore hits entirely, without even shaking.
		if(parameters.health <= 0)
			return;
        
		// Every hit on a live object shakes, even if the checks below then skip the damage.
		StartCoroutine(Shake(0.2f));

		// A zero chunk size would refill currentChunkHealth to zero on every break, so such
		// objects take no damage.
		if (resourceChunkHealth == 0 || currentChunkHealth == 0)
			return;

		// containSafeOut caps the loop at 100 passes, so at most 100 chunks break per hit.
		int containSafeOut = 0;
		while ( damage.damage > 0 && containSafeOut < 100 )
		{
			containSafeOut++;
			currentChunkHealth -= damage.damage;

			// Damage is zeroed here so the loop ends unless a break hands the overflow back.
			damage.damage = 0;


			if( currentChunkHealth <= 0 ) // resource chunk splits on parts
			{
				damage.damage 		= Mathf.Abs( currentChunkHealth );
				currentChunkHealth 	= resourceChunkHealth;

				Debug.Log("resource spawned");

				if(!spawnResourceOnlyAfterFullDeath)
					SpawnResource();
				// Health is counted in whole chunks, so the check below needs it to reach exactly
				// zero by steps of one.
				parameters.health--;

				if(parameters.health == 0) // this resource chunk is broken
				{
                    if(spawnResourceOnlyAfterFullDeath)
					    SpawnLootTableResource();
					FMODEventInstance_gathered_sound.start(); 

					objectFullState.SetActive(false);
					// The harvested model's scale is reset because Grow shrinks it toward zero.
					objectHarvestedState.transform.localScale = new Vector3(1, 1, 1);
					objectHarvestedState.SetActive(true);

					// Grow(0) waits the full regrowTimer.
					if(canRegrow)
						StartCoroutine(Grow(0));
					// Leftover damage has no chunk left to break.
					break;
				}
			}
		}
	}

	/// <summary>
	/// With an empty loot table this drops resourceAmount plain resources. Otherwise each entry
	/// rolls on its own: Random.Range(0, 100) yields 0 to 99, so chance 30 wins on 30 values,
	/// chance 0 never wins, and 100 or more always wins. Each win spawns count items, 1.2 units
	/// above objectForShake and scattered within spawnRange on X and Z.
	/// </summary>
	private void SpawnLootTableResource()
	{
		if(lootTable.Count == 0)
		{
			for( int i = 0; i < resourceAmount; i++ )
				SpawnResource();

			return;
		}

		Vector3 pos = objectForShake.transform.position;
		foreach(CGatherableObjectLoot obj in lootTable)
		{
			if(Random.Range(0, 100) < obj.chance)
			{
				for( int i = 0; i < obj.itemToSpawn.count; i++ )
				{
					pos = objectForShake.transform.position;
					pos.y += 1.2f;
					pos += new Vector3( Random.Range( -spawnRange, spawnRange ), 0, Random.Range( -spawnRange, spawnRange ) );

					GameObject spawnedItem = Instantiate( obj.itemToSpawn.worldRepresentationPrefab );
					spawnedItem.transform.position = pos;

					// Only prefabs carrying a CPickableItem get the id and a count of 1.
					CPickableItem pickableItem = spawnedItem.GetComponent<CPickableItem>();
					if( pickableItem )
					{
						pickableItem.itemId 	= obj.itemToSpawn.id;
						pickableItem.itemCount 	= 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Drops one resourceId item 1.2 units above objectForShake within spawnRange on X and Z, and
	/// sets no CPickableItem values; it does nothing without a collection.
	/// </summary>
	private void SpawnResource()
	{
		if( itemsCollection == null )
		{
			return;
		}

		Vector3 pos = objectForShake.transform.position;
		pos.y += 1.2f;
		pos += new Vector3( Random.Range( -spawnRange, spawnRange ), 0, Random.Range( -spawnRange, spawnRange ) );

		GameObject spawnedItem = Instantiate( itemToSpawn.worldRepresentationPrefab );
		spawnedItem.transform.position = pos;
	}

	IEnumerator Shake(float time)
    {
        // Overlapping shakes keep the position the first one saved; the last to end puts it back.
        if (shakesRunning++ == 0)
            savedPos = objectForShake.transform.position;

        // time falls by real frame time, not by the 0.02 s waits, so the length of the shake
        // follows the frame rate.
        while (time>0){
            time -= Time.deltaTime;
            objectForShake.transform.position = savedPos + Random.insideUnitSphere * 0.1f;
            yield return new WaitForSeconds(0.02f);
        }
        if (--shakesRunning == 0)
            objectForShake.transform.position = savedPos;
    }

	/// <summary>
	/// timeAlreadyHappened shortens the wait: regrowTimer 10 with 4 seconds passed waits 6, and 10
	/// or more skips the wait. Health is restored before the animation, so the object can be hit
	/// while growing.
	/// </summary>
	IEnumerator Grow(float timeAlreadyHappened)
	{
		if(regrowTimer - timeAlreadyHappened > 0)
			yield return new WaitForSeconds(regrowTimer - timeAlreadyHappened);
		
		parameters.health 	= maxHealth;
		currentChunkHealth 	= resourceChunkHealth;

		objectFullState.SetActive(true);
		objectFullState.transform.localScale = new Vector3(0, 0, 0);

		Vector3 scalerVec 	= new Vector3(1, 1, 1);
		float scaler 		= 0;
		// scaler rises by twice the frame delta, so the crossfade lasts about half a second, with
		// full scale going 0→1 and harvested scale going 1→0.
		while(scaler < 1.0f)
		{
			scaler += Time.deltaTime * 2.0f;
			if(scaler < 1.0f)
			{
				objectFullState.transform.localScale  	= scalerVec * scaler;
				objectHarvestedState.transform.localScale = scalerVec * (1.0f - scaler);
				yield return new WaitForSeconds(0.01f);
			}
			else
			{
				// The final step snaps the full model to full scale since the loop skips the
				// last partial frame.
				objectFullState.transform.localScale 	= scalerVec;
			}

		}
		// Hidden only after the loop, when the harvested model's last scale is just above zero.
		objectHarvestedState.SetActive(false);
	}

    /// <summary>
    /// Each enable picks a uniform scale between 0.85 and 1.15 and restores the look from
    /// parameters.health. A harvested object resumes Grow, counting the seconds since OnDisable
    /// stored parameters.time as already passed.
    /// </summary>
    public void OnEnable()
	{
		float scaler = Random.Range(-0.15f, 0.15f);
		gameObject.transform.localScale = new Vector3(1.0f + scaler, 
													1.0f + scaler,
													1.0f + scaler);

        savedPos = objectForShake.transform.position;

		if(parameters.health <= 0)
		{
			objectFullState.SetActive(false);
			objectHarvestedState.SetActive(true);

			if(canRegrow)
				StartCoroutine(Grow(Time.time - parameters.time));
		}
		else
		{
			objectFullState.SetActive(true);
			objectHarvestedState.SetActive(false);
		}
    }

    public void OnDisable(){
		// Halts both Shake and Grow; OnEnable restarts Grow if the object is still harvested.
		StopAllCoroutines();
		// Stopped shakes leave the object where it rested.
		if (shakesRunning > 0)
			objectForShake.transform.position = savedPos;
		shakesRunning = 0;

		parameters.time = Time.time;
	}

    /// <summary>
    /// Releases the three FMOD instances created in Awake.
    /// </summary>
    public void OnDestroy()
	{
		StopAllCoroutines();
		FMODEventInstance_gathered_sound.release();
		FMODEventInstance_gathering_sound.release();
		FMODEventInstance_gathering_wrong_sound.release();
    }
}
