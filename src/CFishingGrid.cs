/*
 * Container that, on a timer, rolls a 1-in-spawnChance chance to add one fish to its contents and
 * play the fish effect.
 */
using UnityEngine;
using System.Collections;

public class CFishingGrid : CChestContainer
{

	public ParticleSystem fishEffect;
	public int fishItemId;
	BIItem fish = new BIItem();
	public float fishSpawnRate = 5.0f;
	public int spawnChance = 1;

	public override void AfterAwake()
	{
		fish.CopyValuesFrom(gameManager.objectsCollection.GetItemById(fishItemId));
	}

	void OnEnable()
	{
		// This hides CChestContainer's OnEnable, so the saved contents are loaded here.
		ReloadContent();
		StopAllCoroutines();
		StartCoroutine(FishSpawn(fishSpawnRate));
	}

	IEnumerator FishSpawn(float timer)
	{
		yield return new WaitForSeconds(timer);
		// A catch doubles the next wait (5, 10, 20 s), and a miss resets it to fishSpawnRate;
		// spawnChance 1 catches every time.
		if (Random.Range(0, spawnChance) == 0)
		{
			fish.count = 1;
			itemContainer.PutItem(fish, false);
			fishEffect.Play();
			StartCoroutine(FishSpawn(timer*2));
		} else StartCoroutine(FishSpawn(fishSpawnRate));
	}
}
