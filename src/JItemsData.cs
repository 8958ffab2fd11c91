/*
 * Defines the shape JsonUtility reads for the item catalog: JItemsData holds five arrays whose
 * field names must match the JSON keys, and JItemData holds one item's fields, which
 * BIItemCollection copies into BIItem objects.
 */
using UnityEngine;

/// <summary>
/// JsonUtility only reads nested fields of types marked Serializable, so both classes need this
/// attribute.
/// </summary>
[System.Serializable]
public class JItemsData
{
    public JItemData[] pickableCollection;
    public JItemData[] weaponsCollection;
    public JItemData[] structuresCollection;
    public JItemData[] recipesCollection;
    public JItemData[] questItemsCollection;
}

[System.Serializable]
public class JItemData
{
    public int id;
    /// <summary>
    /// For recipes, the id of the crafted item whose texts Awake copies onto the recipe.
    /// </summary>
    public int idCraft;
    public int count;
    public int stackMaxSize;
    public float healAmount;
    public float damageGathering;
    public float damageFight;

    public EBIItemType itemType;
    public EBIItemGatheringGroup itemGatheringGroup;

    public BIItemIngridient[] craftingIngridients;

    public string name = string.Empty;
    public string cellSprite = string.Empty;
    public string localizedName = string.Empty;
    public string localizedDescription = string.Empty;
    public string worldRepresentationPrefab = string.Empty;
    public string handsRepresentationPrefab = string.Empty;

}
