/*
 * One inventory slot in the UI, bound to a container position and sharing a single drag icon with
 * the other slots. StartDrag takes the slot's item out of its container into the drag icon and
 * records this slot as the source. Drop, called on the target slot, adds the dragged item at its
 * own position, returns any leftover to the source container, then refreshes both. Select and
 * Deselect swap the foreground sprite, and Select also informs the inventory list.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIInventoryItem : MonoBehaviour {

	public Sprite spriteForegroundHover;
	public Sprite spriteSelectionForeground;
	public Sprite spriteForeground;
	public Sprite spriteBackground;
	public Sprite spriteMainDefault;
	public Image foregroundImage;
	public Image backgroundImage;
	public Image mainImage;
	public Text counterText;
	public CUIDraggableItem dragItem;
	public CInventoryItem item;
	public int itemPosition;
	public CInventoryContainer inventoryContainer;
	public CUIInventoryList uiInventoryList;

	void Awake()
	{
		foregroundImage.sprite = spriteForeground;
		backgroundImage.sprite = spriteBackground;
		mainImage.sprite = spriteMainDefault;
	}

	public void SetInventoryContainer(CInventoryContainer ic)
	{
		inventoryContainer = ic;
	}

	public void Drop()
	{
		// AddItem returns what did not fit; a non-null result with a count above zero goes back to
		// the source container, with no position given.
		CInventoryItem res = inventoryContainer.AddItem(dragItem.draggedItem, itemPosition);
		Debug.Log("Put " + dragItem.draggedItem.itemName + " : " + dragItem.draggedItem.itemCount);
		if (res != null && res.itemCount > 0)
		{
			dragItem.from.inventoryContainer.AddItem(res);
			Debug.Log("Put rest back " + res.itemName + " : " + res.itemCount);
		}
			
		dragItem.from.inventoryContainer.UpdateUI();
		inventoryContainer.UpdateUI ();
		dragItem.underDrag = false;
		dragItem.gameObject.SetActive (false);
	}

	public void EndDrag()
	{
		dragItem.underDrag = false;
	}

	public void StartDrag()
	{
		dragItem.gameObject.transform.position = Input.mousePosition;
		dragItem.gameObject.SetActive (true);
		dragItem.underDrag = true;
		// The icon sprite comes from this slot's item field, read before the item is taken out of
		// the container.
		dragItem.DragThis (item);
		dragItem.from = this;
		dragItem.draggedItem = inventoryContainer.TakeItemFromSlot (itemPosition);

		dragItem.from.inventoryContainer.UpdateUI ();
	}

	public void SetMainImage(Sprite s)
	{
		mainImage.sprite = s;
	}

	public void Select()
	{
		foregroundImage.sprite = spriteSelectionForeground;
		uiInventoryList.Select (itemPosition);
	}

	public void Deselect()
	{
		foregroundImage.sprite = spriteForeground;
	}
}
