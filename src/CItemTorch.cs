/*
 * Every tickrate seconds, takes one durability from the quickbar's selected item. When durability
 * reaches zero, asks the backpack to take the item and refreshes the quickbar UI and selection.
 */
using UnityEngine;

public class CItemTorch : MonoBehaviour
{
	private CGameManager 	gameManager;
	public float tickrate;
	private float _tickrate;

 	private BIItem item;

	private void Awake()
	{
		gameManager = GameObject.Find( "GAMEMANAGER" ).GetComponent<CGameManager>();
		_tickrate = tickrate;
	}

	private void Update()
	{
		_tickrate -= Time.deltaTime;
		if(_tickrate < 0)
		{
			_tickrate = tickrate;

			item = gameManager.playerInventory.inventoryQuickbar.GetSelectedItem();
			item.durabilityCurrent--;

			if(item.durabilityCurrent <= 0)
			{
				if(gameManager.playerInventory.inventoryBackpack.TakeItem(item, 0))
				{
					item.count = 1;
				}
					
				gameManager.playerInventory.inventoryQuickbar.UpdateUI();

				gameManager.playerInventory.SelectionChanged(gameManager.playerInventory.inventoryQuickbar.uiContainer);
				
			}

            gameManager.playerInventory.inventoryQuickbar.UpdateUI();
        }
	}
}
