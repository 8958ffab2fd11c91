/*
 * Campfire that smelts: each burned fuel runs every cook pair whose input is in the container,
 * taking itemFrom and adding itemTo with a smoke puff. AfterAwake builds both items of each pair
 * from the collection with the inspector counts. On enable it replays missed fuel burns, then
 * missed smelts, before restarting the cycle.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CFurnaceCookPair
{
	public int itemFromID;
	public int itemFromCOUNT;
	public int itemToID;
	public int itemToCOUNT;
	[HideInInspector]
	public BIItem itemFrom;
	[HideInInspector]
	public BIItem itemTo;
}

public class CFurnace : CCampFire {

	public float cookTimer;
	public ParticleSystem particlesSmoke;

	public float cookTime = 10.0f;

	public List<CFurnaceCookPair> cookPairs;

	public override void AfterAwake()
	{
		if (gameManager == null) gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
	
		for (int i = 0; i < cookPairs.Count; ++i)
		{
			cookPairs[i].itemFrom = new BIItem();
			cookPairs[i].itemFrom.CopyValuesFrom(gameManager.objectsCollection.GetItemById(cookPairs[i].itemFromID));
			cookPairs[i].itemFrom.count = cookPairs[i].itemFromCOUNT;

			cookPairs[i].itemTo = new BIItem();
			cookPairs[i].itemTo.CopyValuesFrom(gameManager.objectsCollection.GetItemById(cookPairs[i].itemToID));
			cookPairs[i].itemTo.count = cookPairs[i].itemToCOUNT;
		}
	}

	/// <summary>
	/// Replaces the base OnDisable: contents are saved without the StopAllCoroutines call.
	/// </summary>
	void OnDisable()
	{	
		UpdateParametersContainer();
	}

	void OnEnable()
	{
		ReloadContent();

		int burns = Mathf.RoundToInt(((Time.time-parameters.time)/fuelBurnTimer));
		for (int i = 0; i < burns; i++)
		{
			BurnFuel();
		}

		// Catches up on smelting missed while disabled, one cook per cookTime while fuel burns,
		// with no smoke effect.
		int fornaceBurns = Mathf.RoundToInt(((Time.time-parameters.time)/cookTime));
		// CookEvent resets parameters.time whenever it converts, so if the burn replay smelted
		// anything this count is 0; otherwise cookTime 10 with 30 s elapsed gives 3.
		for (int i = 0; i < fornaceBurns && !burned; i++)
		{
			CookEvent(false);
		}

		AfterEnable();
	}

	public override void Cook()
	{
		if (burned) return;

		CookEvent(true);
	}

	void CookEvent(bool needEffect = false)
	{
		foreach(CFurnaceCookPair i in cookPairs)
		{
			if (itemContainer.CheckIfHasItem(i.itemFrom))
			{
				// Each conversion stamps the time from which the next enable counts missed burns
				// and smelts.
				parameters.time = Time.time;
				
				BIItem from = new BIItem();
				BIItem to = new BIItem();
				from.CopyValuesFrom(i.itemFrom);
				to.CopyValuesFrom(i.itemTo);
		
				itemContainer.TakeItem(from, 0);
				itemContainer.PutItem(to, false);
				if (needEffect)
				{
				particlesSmoke.randomSeed = (uint)Random.Range(0, 10000);
				particlesSmoke.Play();
				}
			}
		}
	}
}
