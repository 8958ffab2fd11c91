/*
 * Campfire that cooks in its container: each burned fuel calls Cook, which counts burns. Once the
 * count exceeds cookTimer, it takes the ingredients of the first recipe that is fully present and
 * adds that recipe's result.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CPotRecipe
{
	public List<BIItem> recipeIngridients;
	public BIItem result;
}

public class CCampFireWithPot : CCampFire
{
	public List<CPotRecipe> recipeIngridients; 
	public int cookTimer;
	int cookTimerCurrent = 1;

	public override void AfterAwake()
	{
		foreach(CPotRecipe r in recipeIngridients)
		{
			foreach(BIItem i in r.recipeIngridients)
			{
				// The inspector count is kept across copying the collection entry.
				int count = i.count;
				i.CopyValuesFrom(gameManager.objectsCollection.GetItemById(i.id));
				i.count = count;
			}

			int countRes = r.result.count;
			r.result.CopyValuesFrom(gameManager.objectsCollection.GetItemById(r.result.id));
			r.result.count = countRes;
		}
		cookTimerCurrent = 0;
	}

	public override void BurnFuel()
	{
		fuel.count = 1;
		burned = false;
		if (itemContainer.CheckIfHasItem(fuel))
		{
			itemContainer.TakeItem(fuel, 0);
			itemContainer.UpdateUI();
			parameters.intVarible01 = 1;
			particlesFire.SetActive(true);
			Cook();
		} else {
			parameters.intVarible01 = 0;
			particlesFire.SetActive(false);
			burned = true;
		}
	}

	public override void Cook()
	{
		// With cookTimer 3 the counter runs from 0 to 4 over four burns and the fifth burn cooks,
		// so a recipe is tried every cookTimer + 2 burns; the reset happens even if nothing
		// matched.
		if (cookTimerCurrent > cookTimer)
		{
			bool canBeCooked = true;
			CPotRecipe what = null;
			foreach(CPotRecipe r in recipeIngridients)
			{
				foreach(BIItem i in r.recipeIngridients)
				{
					if (!itemContainer.CheckIfHasItem(i)) canBeCooked = false;
				}

				if (canBeCooked)
				{
					what = r;
					break;
				}
				// Reset before the next recipe so one missing ingredient doesn't rule out later
				// recipes.
				canBeCooked = true;
			}

			if (canBeCooked && what != null)
			{
				foreach(BIItem i in what.recipeIngridients)
				{
					BIItem toTake = new BIItem();
					toTake.CopyValuesFrom(i);
					itemContainer.TakeItem(toTake, 0);
				}
				BIItem item = new BIItem();
				item.CopyValuesFrom(what.result);
				itemContainer.PutItem(item, false);
			}
			cookTimerCurrent = 0;
		} else {
			cookTimerCurrent++;
		}
	}
}
