/*
 * Container that burns one fuel item every fuelBurnTimer seconds, showing fire particles and
 * calling the Cook hook once per burned item; without fuel it goes dark and rechecks every second.
 * On enable it replays the burns missed since parameters.time, then restores the fire from
 * intVarible01 and restarts the cycle.
 */
using System.Collections;
using UnityEngine;

public class CCampFire : CChestContainer
{
	public GameObject particlesFire;

	public float fuelBurnTimer = 0.1f;

	[HideInInspector]
	public float fuelBurn;

	public BIItem fuel;

	public bool burned;

	bool firstEnable = true;

	public override void AfterEnable()
	{
		if (parameters.intVarible01 > 0)
		{
			particlesFire.SetActive(true);
			burned = false;
		} else {
			particlesFire.SetActive(false);
			burned = true;
		}
		StartCoroutine(FuelBurnerCycle());
	}

	void OnEnable()
	{
		// This hides CChestContainer's OnEnable, so the saved contents are loaded here.
		ReloadContent();

		// With fuelBurnTimer 0.1 and 5 seconds since the saved time, 50 burns are replayed, each
		// taking one fuel if any is left.
		int burns = Mathf.RoundToInt(((Time.time-parameters.time)/fuelBurnTimer));
		for (int i = 0; i < burns; i++)
		{
			BurnFuel();
		}

		AfterEnable();
	}

	public virtual void BurnFuel()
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

	IEnumerator FuelBurnerCycle()
	{
		if (burned)
		{
			yield return new WaitForSeconds(1.0f);
		} else yield return new WaitForSeconds(fuelBurnTimer);
		BurnFuel();
		StartCoroutine(FuelBurnerCycle());
	}

	public virtual void Cook()
	{
	}
}
