/*
 * Keeps a list of items capped at sizeMax entries and merges incoming items into stacks of the
 * same name up to maxStackSize. The AddItem overloads return what could not be stored, or a
 * displaced item, and null otherwise. TakeItemFromSlot removes counts and drops emptied slots from
 * the list. Changes end in InformSubscribers, which sends InventoryChanged to each subscribed
 * GameObject, while the UI list refreshes only through UpdateUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class CInventoryContainer : MonoBehaviour 
{
	public CUIInventoryList ui_inventoryitemList;

	public List<CInventoryItem> inventory 	= new List<CInventoryItem>();

	public int currentSelection;
	public int sizeMax 						= 10;

	public List<GameObject> objectsSubscribedToChanges = new List<GameObject>();

	private void Awake()
	{
	}

	public void Subscribe(GameObject subscriptor)
	{
		objectsSubscribedToChanges.Add(subscriptor);
	}

	public void ConnectWithUI()
	{
		ui_inventoryitemList.SetInventoryContainer(this);
	}
	
	// adding the item to the specific inventory slot
	public CInventoryItem AddItem(CInventoryItem item, int slotId)
	{
		// An out-of-range slot or an empty item returns null and changes nothing.
		if(inventory.Count <= slotId)
			return null;
        
		if(item.itemCount == 0)
			return null;
            
        bool added                      = false;

        CInventoryItem currentItem      = inventory[slotId];

        if(currentItem.itemName.Equals(item.itemName))
        {
			// The caller's item is changed in place. Example: a stack of 7 with max 10 and an
			// incoming 5 gives 12, which is over 10, so the stack becomes 10 and item keeps 2.
			if(currentItem.itemCount + item.itemCount <= currentItem.maxStackSize)
			{
				currentItem.itemCount 	+= item.itemCount;
				item.itemCount 			= 0;
                added                   = true;
			}
			else
			{
			    	 if(currentItem.itemCount < currentItem.maxStackSize)
			    	 {
			    		int diff = currentItem.maxStackSize - currentItem.itemCount;
			    		currentItem.itemCount  = currentItem.maxStackSize;
			    		item.itemCount -= diff;
                        added          = true;
                    }
			}
        }
		
		if(item.itemCount == 0)
		{
			InformSubscribers();
			return null;
		}
		
        // After a partial merge, the remainder goes into a new entry at the end if there is room,
        // or is returned.
        if(added)
		{
			if(sizeMax == inventory.Count)
			{
				InformSubscribers();
				return item;
			}
			else
			{
				CInventoryItem newItem = new CInventoryItem(item);
				inventory.Add(newItem);
			}
		}
		else
		{
			// Nothing merged: with the list full, the slot's item is removed and returned as a
			// copy and the incoming item is appended at the end; otherwise the item is appended
			// and null returned.
			if(sizeMax == inventory.Count)
			{
				CInventoryItem toReturn = new CInventoryItem(currentItem);
				inventory.RemoveAt(slotId);

				CInventoryItem newItem = new CInventoryItem(item);
				inventory.Add(newItem);
				InformSubscribers();
				return toReturn;
			}
			else
			{
				CInventoryItem newItem = new CInventoryItem(item);
				inventory.Add(newItem);
				InformSubscribers();
				return null;
			}
		}
		
		InformSubscribers();
        return null;
	}
	
    
	// adding the item to the first inventory slot empty or with space for this item
	public CInventoryItem AddItem(CInventoryItem item)
	{
        // find slot to put smth
        foreach (CInventoryItem i in inventory)
        {
            // Stacks are filled in list order and the loop stops once everything is placed.
            if (item.itemCount == 0)
                break;

            if (i.itemName.Equals(item.itemName))
            {
                if (i.itemCount + item.itemCount <= i.maxStackSize)
                {
                    i.itemCount += item.itemCount;
                    item.itemCount = 0;
                }
                else
                {
                    if (i.itemCount < i.maxStackSize)
                    {
                        int diff = i.maxStackSize - i.itemCount;
                        i.itemCount = i.maxStackSize;
                        item.itemCount -= diff;

                    }
                }
            }
        }
		
		if(item.itemCount == 0)
		{
			InformSubscribers();
			return null;
		}
		
		// Any leftover becomes a single new entry carrying the whole remaining count, or is
		// returned when the list is full.
		if(sizeMax == inventory.Count)
		{
			InformSubscribers();
			return item;
		}
		else
		{
			CInventoryItem newItem = new CInventoryItem(item);
			inventory.Add(newItem);
			InformSubscribers();
			return null;
		}
    }


    /// <summary>
    /// Removes the whole stack at slot and returns a copy of it.
    /// </summary>
    public CInventoryItem TakeItemFromSlot(int slot)
	{
		return new CInventoryItem(TakeItemFromSlot(slot, inventory[slot].itemCount));
	}

	/// <summary>
	/// count is clamped to the stack, so asking 8 from a stack of 5 returns 5 and removes the slot.
	/// Removal shifts later slots down by one, and slot must be in range.
	/// </summary>
	public CInventoryItem TakeItemFromSlot(int slot, int count)
	{
        CInventoryItem itemToReturn = new CInventoryItem(inventory[slot]);

        if (inventory[slot].itemCount < count)
        {
            count = inventory[slot].itemCount;
        }

        inventory[slot].itemCount -= count;
        itemToReturn.itemCount = count;

        if (inventory[slot].itemCount == 0)
            inventory.RemoveAt(slot);
            
            
		InformSubscribers();
		return itemToReturn;
	}
	
	/// <summary>
	/// A GameObject subscribed twice is told twice.
	/// </summary>
	public void InformSubscribers()     
	{
		foreach(GameObject i in objectsSubscribedToChanges)
		{
			i.SendMessage("InventoryChanged", this);
		}
    }

    public void UpdateUI()
	{
		ui_inventoryitemList.LoadItems(inventory);
	}
}
