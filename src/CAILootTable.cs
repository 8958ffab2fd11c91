/*
 * Serializable loot entry: an item id, the resolved item (hidden in the inspector), and a drop
 * chance.
 */
using UnityEngine;

[System.Serializable]
public class CAILootTable
{
    public int itemID;
    [HideInInspector]
    public BIItem item;
    public float dropChance;
}
