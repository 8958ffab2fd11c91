/*
 * World container whose contents and lock state live in the parameters object: they are loaded
 * into the item container on enable and written back on disable. When the player's watch trigger
 * enters, it waits until the inventory has no other nearest container, then claims that slot,
 * shows the pick-lock or open button above itself and highlights its selection objects. Leaving
 * releases the slot if this chest holds it. Subclasses extend it through AfterAwake and
 * AfterEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CChestContainer : CWorldObjectBase {

	public List<GameObject> selectionObjects;
	public Color selectedColor;
	public Color unselectedColor;

	public Vector3 shiftButtonsPos;

	GameObject player;
	CPlayerInventory playerinventory;
	[HideInInspector]
	public BITemContainer itemContainer;

	public bool locked;
	public CLokerParameters lockParameters;

	public bool inTrigger;

	/// <summary>
	/// Materials without _Color or _XRayColor are left unchanged; null entries and objects without
	/// a Renderer are skipped.
	/// </summary>
	void SelectGraphicObjects(bool select = true)
	{
		foreach (GameObject g in selectionObjects)
		{
			if (g != null)
			{
				if ((g.GetComponent<Renderer>() != null && select))
				{
					if (g.GetComponent<Renderer>().material.HasProperty("_Color"))
					g.GetComponent<Renderer>().material.SetColor("_Color", selectedColor);
					if (g.GetComponent<Renderer>().material.HasProperty("_XRayColor"))
					g.GetComponent<Renderer>().material.SetColor("_XRayColor", selectedColor);
				} else if (g.GetComponent<Renderer>() != null && g.GetComponent<Renderer>().material != null) {
					if (g.GetComponent<Renderer>().material.HasProperty("_Color"))
					g.GetComponent<Renderer>().material.SetColor("_Color", unselectedColor);
					if (g.GetComponent<Renderer>().material.HasProperty("_XRayColor"))
					g.GetComponent<Renderer>().material.SetColor("_XRayColor", unselectedColor);
				}
			}	
		}
	}

	void OnEnable()
	{
		// Contents are loaded before AfterEnable so subclasses work on the restored items.
		SelectGraphicObjects(false);
		ReloadContent();
		AfterEnable();
	}

	public virtual void AfterEnable()
	{
	}

	void Awake()
	{
		// parameters.armed holds the lock state.
		locked = parameters.armed;
		// Campfires and furnaces catch up on burns from here: the time the station came into the world.
		parameters.time = Time.time;

		if (!gameManager)
		gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

		player = GameObject.FindGameObjectWithTag("Player");
		playerinventory = player.GetComponent<CPlayerInventory>();
		itemContainer = GetComponent<BITemContainer>();

		// Runs after gameManager and itemContainer are set, which the subclass lookups use.
		AfterAwake();
	}

	public void ReloadContent()
	{
		if (itemContainer == null) return;

		locked = parameters.armed;

        	// Saved id and count pairs fill the default slots in order, slots past the saved list
        	// are zeroed, and the contents are rebuilt from these defaults.
        	for (int i = 0; i < itemContainer.DefaultContentIDs.Length; i++)
		{
			if (i < parameters.ItemsContentById.Length)
			{
				itemContainer.DefaultContentIDs[i].id = parameters.ItemsContentById[i].id;
				itemContainer.DefaultContentIDs[i].count = parameters.ItemsContentById[i].count;
			}
			else 
			{
				itemContainer.DefaultContentIDs[i].id = 0;
				itemContainer.DefaultContentIDs[i].count = 0;
			}
		}
		itemContainer.reloadItemsDefaultFromCollection();
	}

	public virtual void AfterAwake()
	{
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "PlayerWatch")
		{
			inTrigger = true;
			Debug.Log(this.gameObject.name + " Triggered");
			StartCoroutine(WaitForOtherContainer(0.1f));
		}
	}

	IEnumerator WaitForOtherContainer(float wait)
	{
		// The first check runs at once; while another container holds the slot, it rechecks every
		// wait seconds as long as the trigger stays occupied.
		if(playerinventory.nearestContainer!=null)
		{
			yield return new WaitForSeconds(wait);
			if (inTrigger)
			{
			    StartCoroutine(WaitForOtherContainer(wait));
			}
		}
		else if (inTrigger)
		{
			if (locked)
			{
				// The button sits shiftButtonsPos from the chest, and the locker gets this chest's
				// lock parameters.
				gameManager.pickLockReporterButton.gameObject.transform.position = transform.position + shiftButtonsPos;
				gameManager.pickLockReporterButton.gameObject.SetActive(true);
				gameManager.playerInventory.locker.SetupLock(lockParameters);
			}

			if (!locked)
			{
				gameManager.openLockReporterButton.gameObject.transform.position = transform.position + shiftButtonsPos;
				gameManager.openLockReporterButton.gameObject.SetActive(true);
				
				
			}
			
			playerinventory.nearestContainer = itemContainer;
			playerinventory.chestToOpenWithLocker = this;
			SelectGraphicObjects(true);
			yield return null;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "PlayerWatch")
		{
			inTrigger = false;
			// Only the chest holding the slot clears it and hides the buttons, so leaving one
			// chest doesn't undo a neighbour's claim.
			if(playerinventory.nearestContainer==itemContainer)
			{
				playerinventory.nearestContainer = null;
				playerinventory.chestToOpenWithLocker = null;
				
				gameManager.pickLockReporterButton.gameObject.SetActive(false);
				gameManager.openLockReporterButton.gameObject.SetActive(false);
			}
			SelectGraphicObjects(false);
		}
	}

	public void UpdateParametersContainer()
	{
		if (itemContainer == null || itemContainer.Content == null) itemContainer = GetComponent<BITemContainer>();

		parameters.armed = locked;
		// Campfires and furnaces count missed burns from this time on their next enable.
		parameters.time = Time.time;
		
		// Only slots present in both the saved list and the contents are written.
		for (int i = 0; i < parameters.ItemsContentById.Length; i++)
		{
			if (itemContainer!=null && itemContainer.Content!=null && itemContainer.Content.Length > i)
			{
				parameters.ItemsContentById[i].id = itemContainer.Content[i].id;
				parameters.ItemsContentById[i].count = itemContainer.Content[i].count;
			}
		}

		if (itemContainer == null || itemContainer.Content == null) 
		{
			Debug.LogError("ITEM CONTENT NULL");
		}
	}

	public void OnDisable()
	{
		StopAllCoroutines();
		UpdateParametersContainer();
	}

	/// <summary>
	/// The unlocked state reaches parameters.armed on the next disable.
	/// </summary>
	public void UnlockChest()
	{
	    locked = false;
	    gameManager.openLockReporterButton.gameObject.transform.position = transform.position + shiftButtonsPos;
	    gameManager.pickLockReporterButton.gameObject.SetActive(false);
	    gameManager.openLockReporterButton.gameObject.SetActive(true);
	}
}
