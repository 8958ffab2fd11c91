/*
 * Holds one item's game data: its types, sprite, hand and world prefabs, stack counts, damage
 * values and texts. The copy constructor builds a separate item from an existing one.
 */
using System;
using UnityEngine;

/// <summary>
/// Класс с информацией, игровые данные предметов.
/// </summary>
[Serializable]
public class CInventoryItem
{
    public EInventoryItemType itemType;
    public EInventoryItemGatheringType itemGatheringType;

    public Sprite sprite;
    public GameObject prefabHands;
    public GameObject prefabWorld;

    public int id;
    public string itemName = "default";
    public int itemCount = 1;
    public int maxStackSize = 1;
    public float damageGathering = 1f;
    public float damageFight = 1f;

    public string itemNameDescription = string.Empty;
    public string itemDescription = string.Empty;

    public CInventoryItem()
    {
    }

    /// <summary>
    /// Copies the fields one by one. The sprite and prefabs are Unity object references, so they
    /// stay shared with the source. itemGatheringType is not copied and keeps its default value.
    /// </summary>
    public CInventoryItem(CInventoryItem item)
    {
        itemName = item.itemName;
        itemCount = item.itemCount;
        maxStackSize = item.maxStackSize;
        itemType = item.itemType;
        sprite = item.sprite;
        id = item.id;
        damageGathering = item.damageGathering;
        damageFight = item.damageFight;

        if (item.prefabHands != null)
        {
            prefabHands = item.prefabHands;
        }

        if (item.prefabWorld != null)
        {
            prefabWorld = item.prefabWorld;
        }

        itemNameDescription = item.itemNameDescription;
        itemDescription = item.itemDescription;
    }
}
