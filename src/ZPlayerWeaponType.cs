/// <summary>
/// Player weapon kinds. ZPlayerMovement.AnimateAttack acts on melee alone.
/// </summary>
public enum ZPlayerWeaponType
{
    melee, swordfast, swordlong, gunsimple, gunauto, none
}
