/// <summary>
/// Serializable enums for items: kind filters, damage kinds, attack animations, hold styles,
/// gathering tool groups, crafting stations and inventory categories, plus the stat that a button
/// loads.
/// </summary>
[System.Serializable]
public enum EBIItemType
{
    Any,
    Resource,
    Food,
    Weapon,
    Building,
    Recipe,
    AutoRecipe,
    ExceptAutoRecipe,
    Quest,
    ForcedAny,
}

[System.Serializable]
public enum EDamageType {
    normal, shock, plasma, fire
}

[System.Serializable]
public enum EBIItemAttackAnimationType {
    /// <summary>
    /// ZPlayerMovement casts these values to int for the Animator's AttackType parameter, so
    /// reordering them changes which animation plays. TwoHandsHighSwing is 3.
    /// </summary>
    HighRightHandSwing, LowRightHandSwing, RightHandPuncture, TwoHandsHighSwing
}

/// <summary>
/// How an item is held, apart from ZPlayerWeaponType. none is 0, so an empty hand is not OneHanded.
/// </summary>
[System.Serializable]
public enum EBIWeaponType {
    none, OneHanded
}

[System.Serializable]
public enum EBIItemGatheringGroup {
    Any,
    Pickaxe,
    Axe,
    Shovel,
    none
}

[System.Serializable]
public enum EBIItemTechType
{
    none,
    workbench,
    sciencemachine
}

[System.Serializable]
public enum EInventoryItemGatheringType {
    Any,
    AnyTool,
    Pickaxe,
    Axe,
    Shovel
}

[System.Serializable]
public enum EInventoryItemType
{
    Weapon,
    Food,
    Resource
}

[System.Serializable]
public enum ELoadStatsOnButtonType
{
    health,
    food,
    water,
    clock
}
