/*
 * Spike wall that deals damageBack to any non-player sender of damage, then takes the hit and
 * shakes; at zero health it is destroyed outright, with no sounds and no world-item handling.
 */
using UnityEngine;

public class CBuildableSpikeWall : CBuildableItem {

	public float damageBack = 15.0f;

	public override void TakeDamage(CDamage damage)
	{
		if (damage.sender)
		{
			if (damage.sender.tag != "Player")
			{
				damage.sender.SendMessage("TakeDamage", new CDamage(damageBack));
			}
		}

		parameters.health-=damage.damage;
		StartCoroutine(Shake(0.2f));
		if (parameters.health <= 0)
		{
			if (world)
			{
				world.UpdateNavigation();
			}
			Destroy(gameObject);
		}
	}
}
