/*
 * Icon that follows the mouse while underDrag is set. DragThis shows the dragged item's sprite,
 * and Hide clears it and parks the icon far below the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIDraggableItem : MonoBehaviour {

	public Image imageMain;
	public CUIInventoryItem from;
	public CUIInventoryItem to;
	public CInventoryItem draggedItem;
	public bool underDrag;

	void Start () 
	{
	}

	public void DragThis(CInventoryItem item)
	{
		Debug.Log (item.itemName);
		imageMain.sprite = item.sprite;
	}

	public void Hide()
	{
		imageMain.sprite = null;
		transform.position = new Vector3(0, -10000, 0);
	}

	public void MoveToMouse()
	{
		transform.position = Input.mousePosition;
	}

	void Update () 
	{
		if (underDrag) 
		{
			transform.position = Input.mousePosition;
		}
	}
}
