/*
 * Carries one hit's amount, an optional source object and a damage type. The constructors that
 * take no type set it to normal, and the one-argument form leaves the sender null.
 */
using UnityEngine;


public class CDamage
{
    public GameObject sender;
    public float damage;
    public EDamageType type;

    public CDamage(float dmg)
    {
        damage = dmg;
        type = EDamageType.normal;
        sender = null;
    }

    public CDamage(float dmg, GameObject se)
    {
        damage = dmg;
        sender = se;
        type = EDamageType.normal;
    }

    public CDamage(float dmg, GameObject se , EDamageType ty)
    {
        damage = dmg;
        sender = se;
        type = ty;
    }
}
