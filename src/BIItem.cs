using UnityEngine;

/// <summary>
/// One item or stack in a container slot, a catalogue entry, or a recipe. An empty slot has id 0.
/// </summary>
[System.Serializable]
public class BIItem
{
    [Header("Основное:")]
    public int id;
    public int idCraft;
    public int count;
    public int stackMaxSize;
    public string name = string.Empty;
    public string localizedName = string.Empty;
    public string localizedDescription = string.Empty;
    // Read with .Length unchecked, so it is never null.
    public string textNote = string.Empty;

    [Header("Тип:")]
    public EBIItemType itemType;
    public EBIItemGatheringGroup itemGatheringGroup;
    public EBIItemTechType techType;
    public EBIWeaponType weaponType;
    // What the player's attack becomes while this item is in hand.
    public ZPlayerWeaponType playerWeaponType;
    public EBIItemAttackAnimationType itemAttackAnimation;

    [Header("Еда:")]
    public float healAmount;
    public float foodAmount;
    public float waterAmount;
    public int itemSpawnAfterEat;

    [Header("Бой и добыча:")]
    public float damageFight;
    public float damageGathering;
    // Melee reach is multiplied by this, so 1 keeps the reach of an empty hand.
    public float attackDistanceMultiplyer = 1.0f;
    public bool backstabAllowed;
    public float backstabMultiplyer = 1.0f;
    public float durability;
    public float durabilityCurrent;
    public int ammoID;

    [FMODUnity.EventRef]
    public string FMODEvent_sound = string.Empty;
    [FMODUnity.EventRef]
    public string FMODEvent_sound2 = string.Empty;

    [Header("Крафт:")]
    public BIItemIngridient[] craftingIngridients;

    [Header("Представление:")]
    public Sprite cellSprite;
    public GameObject worldRepresentationPrefab;
    public GameObject handsRepresentationPrefab;
    public GameObject buildingRepresentationPrefab;
    public GameObject craftRepresentationPrefab;

    public BIItem()
    {
    }

    public BIItem(BIItem item)
    {
        CopyValuesFrom(item);
    }

    /// <summary>
    /// Copies every value, count and durability included. A null item (an empty selection) changes
    /// nothing.
    /// </summary>
    public void CopyValuesFrom(BIItem item)
    {
        if (item == null) return;

        id = item.id;
        idCraft = item.idCraft;
        count = item.count;
        stackMaxSize = item.stackMaxSize;
        name = item.name;
        localizedName = item.localizedName;
        localizedDescription = item.localizedDescription;
        textNote = item.textNote;

        itemType = item.itemType;
        itemGatheringGroup = item.itemGatheringGroup;
        techType = item.techType;
        weaponType = item.weaponType;
        playerWeaponType = item.playerWeaponType;
        itemAttackAnimation = item.itemAttackAnimation;

        healAmount = item.healAmount;
        foodAmount = item.foodAmount;
        waterAmount = item.waterAmount;
        itemSpawnAfterEat = item.itemSpawnAfterEat;

        damageFight = item.damageFight;
        damageGathering = item.damageGathering;
        attackDistanceMultiplyer = item.attackDistanceMultiplyer;
        backstabAllowed = item.backstabAllowed;
        backstabMultiplyer = item.backstabMultiplyer;
        durability = item.durability;
        durabilityCurrent = item.durabilityCurrent;
        ammoID = item.ammoID;

        FMODEvent_sound = item.FMODEvent_sound;
        FMODEvent_sound2 = item.FMODEvent_sound2;

        craftingIngridients = item.craftingIngridients;

        cellSprite = item.cellSprite;
        worldRepresentationPrefab = item.worldRepresentationPrefab;
        handsRepresentationPrefab = item.handsRepresentationPrefab;
        buildingRepresentationPrefab = item.buildingRepresentationPrefab;
        craftRepresentationPrefab = item.craftRepresentationPrefab;
    }

    /// <summary>
    /// Takes the fields a catalogue entry has; the sprite and the two prefabs are loaded from
    /// Resources by the names it gives. Every other field keeps its value.
    /// </summary>
    public void CopyValuesFrom(JItemData data)
    {
        id = data.id;
        idCraft = data.idCraft;
        count = data.count;
        stackMaxSize = data.stackMaxSize;
        healAmount = data.healAmount;
        damageGathering = data.damageGathering;
        damageFight = data.damageFight;
        itemType = data.itemType;
        itemGatheringGroup = data.itemGatheringGroup;
        craftingIngridients = data.craftingIngridients;
        name = data.name;
        localizedName = data.localizedName;
        localizedDescription = data.localizedDescription;

        cellSprite = Resources.Load<Sprite>(data.cellSprite);
        worldRepresentationPrefab = Resources.Load<GameObject>(data.worldRepresentationPrefab);
        handsRepresentationPrefab = Resources.Load<GameObject>(data.handsRepresentationPrefab);
    }

    /// <summary>
    /// Empties the slot: every value goes back to that of a new BIItem, so a broken item's
    /// durability does not stay behind.
    /// </summary>
    public void Clear()
    {
        CopyValuesFrom(new BIItem());
    }
}
