/*
 * Floor spike trap run from Update: the spikes rise to the armed position, pause, then poll once
 * per second for a target. On a hit they drive to the attack position, damage every Attackable
 * collider in the check sphere, pause and rise again. parameters.armed marks the spikes as up,
 * attackStarted marks a strike in progress, and locked pauses everything while LockedTrap waits.
 */
using UnityEngine;
using System.Collections;

public class CTrapFloorSpikes : CWorldObjectBase {

	public GameObject trapBase;
	public GameObject trapSpikes;
	public Vector3 armedPosition;
	public Vector3 attackPosition;
	public float damage;
	public float checkAttackRadius;
	public Vector3 checkAttackPosition;
	int enemyMask;
	float checkTimerMax = 1.0f;
	
	public float activationTime;
	public float beforeAttackTime;
	public float attackTime;

	Vector3 spikesPos;

	float lerpTimer;
	float checkTimer;
	bool attackStarted;
	bool locked;

	[FMODUnity.EventRef]
	public string FMODEvent_attack_sound;
	FMOD.Studio.EventInstance FMODEventInstance_attack_sound;

	public override void AfterAwake()
	{
		// Both inspector offsets become local positions relative to where the spikes start; the
		// spikes then begin at the attack position, unarmed, so the first updates raise them.
		Vector3 pos = trapSpikes.transform.localPosition;
		pos += armedPosition;
		armedPosition = pos;

		pos = trapSpikes.transform.localPosition;
		pos += attackPosition;
		attackPosition = pos;

		trapSpikes.transform.localPosition = attackPosition;
		parameters.armed = false;

		enemyMask = LayerMask.GetMask(new string[]{"Attackable"});

		if (FMODEvent_attack_sound.Length > 0)
		FMODEventInstance_attack_sound = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_attack_sound);
	}

	void Update()
	{
		// While LockedTrap runs, no movement or target polling happens.
		if (locked) return;

		if (!parameters.armed)
		{
			// Within 0.01 units counts as arrived.
			if (Vector3.Distance(armedPosition, trapSpikes.transform.localPosition) < 0.01f)
			{
				parameters.armed = true;
				lerpTimer = 0.0f;
				StartCoroutine(LockedTrap(beforeAttackTime));
			} else {
				// lerpTimer grows by activationTime per second and SmoothStep clamps at 1, so with
				// activationTime 2 the spikes reach the armed position after half a second.
				lerpTimer += Time.deltaTime*activationTime;
				trapSpikes.transform.localPosition = Vector3.Lerp(trapSpikes.transform.localPosition, armedPosition, Mathf.SmoothStep(0.0f, 1.0f, lerpTimer));
			}
		} else if (attackStarted)
		{
			if (Vector3.Distance(attackPosition, trapSpikes.transform.localPosition) < 0.01f)
			{
				parameters.armed = false;
				lerpTimer = 0.0f;
				attackStarted = false;
				// The pause after a strike also uses beforeAttackTime; then the spikes rise again
				// because armed is now false.
				StartCoroutine(LockedTrap(beforeAttackTime));
				Attack();
			} else {
				lerpTimer += Time.deltaTime*attackTime;
				trapSpikes.transform.localPosition = Vector3.Lerp(trapSpikes.transform.localPosition, attackPosition, lerpTimer);
			}
		} else if (checkTimer <= 0)
		{
			checkTimer = checkTimerMax;
			if (CheckForTarget())
			{
				attackStarted = true;
			}
		} else {
			checkTimer -= Time.deltaTime;
		}
	}

	public bool CheckForTarget()
	{
		Collider[] cls = Physics.OverlapSphere(transform.position + checkAttackPosition, checkAttackRadius, enemyMask);
		
		if (cls.Length > 0)
		{
			// A lone collider tagged Player doesn't set the trap off; any other collider, or the
			// player with anything else, does.
			if (cls[0].tag != "Player" || cls.Length > 1)
			{
				return true;
			}
		}
		return false;
	}

	public void Attack()
	{
		if (FMODEventInstance_attack_sound.isValid())
		{
			FMODEventInstance_attack_sound.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
			FMODEventInstance_attack_sound.start();
		} 

		Collider[] cls = Physics.OverlapSphere(transform.position + checkAttackPosition, checkAttackRadius, enemyMask);
		CDamage dam = new CDamage(damage);
		dam.sender = gameObject;
		foreach(Collider c in cls)
		{
			// An object with several colliders in the sphere gets one message per collider.
			c.gameObject.SendMessage("TakeDamage", dam);
		}
	}

	IEnumerator LockedTrap(float time)
	{
		locked = true;
		yield return new WaitForSeconds(time);
		locked = false;
	}

	void OnDestroy()
	{
		FMODEventInstance_attack_sound.release();
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position + checkAttackPosition, checkAttackRadius);
	}
}
