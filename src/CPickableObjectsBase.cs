/*
 * Item catalogue split into weapons, food and resources lists. Start gives every item without a
 * sprite the default sprite. GetItemByName searches weapons, then food, then resources by exact
 * itemName and returns the first match, or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class CPickableObjectsBase : MonoBehaviour {

	public List<CInventoryItem> weapons = new List<CInventoryItem>();
	public List<CInventoryItem> food = new List<CInventoryItem>();
	public List<CInventoryItem> resources = new List<CInventoryItem>();
	public Sprite defaultItemSprite;

	/// <summary>
	/// The comparison is case-sensitive, so a name found in two lists resolves to the earlier list.
	/// </summary>
	public CInventoryItem GetItemByName(string name)
	{
		foreach(CInventoryItem item in weapons)
		{
			if(item.itemName.Equals(name))
			{
				return item;
			}
		}

		foreach(CInventoryItem item in food)
		{
			if(item.itemName.Equals(name))
			{
				return item;
			}
		}

		foreach(CInventoryItem item in resources)
		{
			if(item.itemName.Equals(name))
			{
				return item;
			}
		}
		return null;
	}

	void Start () {
		foreach(CInventoryItem item in weapons)
		{
			if(item.sprite == null)
			{
				item.sprite = defaultItemSprite;
			}
		}
		foreach(CInventoryItem item in food)
		{
			if(item.sprite == null)
			{
				item.sprite = defaultItemSprite;
			}
		}
		foreach(CInventoryItem item in resources)
		{
			if(item.sprite == null)
			{
				item.sprite = defaultItemSprite;
			}
		}
	}
	
	void Update () {
	}
}
