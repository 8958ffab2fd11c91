/*
 * Runs a melee enemy on a NavMesh agent: each Action method checks death and stagger first, then
 * picks idle, walk or attack from the player's distance and returns the action to continue with.
 * TakeDamage lowers parameters.health, scales the health bar, and either starts a stagger or,
 * through CheckHealth, switches to death and drops loot. Attacks start their animation at once but
 * apply damage half a second later. InitAwake and OnEnable both show the model chosen by
 * parameters.type and fetch the loot item from the OBJECTS_COLLECTION object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;



public class CAISimple : CAIBase
{
	[Header("Связь параметров в объекте синхронизации CWorldObjectBaseParameters и параметров CAISimple")]
	[Header("parameters.health - жизни AI(aiHealth применяется только для скейла хелсбара)")]
	[Header("parameters.type - тип модельки из набора graphicModels")]

	public GameObject[] graphicModels;

	public float alertDistance = 15.0f;
	public float attackDistance = 1.0f;
	public float attackDamage = 20.0f;
	public float aiCheckDestinationRate = 1.0f;

 
	private float _aiCheckDestinationRate;	

	private bool isDead = false;
	private bool isStaggered = false;


	public float aiHealth = 100.0f;

	public Transform StatsTransform;
	public Transform StatsHealthTransform;
	public Text StatsText;
	public Text StatsNameText;
	public int dropLootId;
	private BIItem dropLoot;
	public float aiStaggerStartsAt = 10;
	public float DropChance = 50f;

	private Transform MainCamera;

	/// <summary>
	/// Remaining stagger time, set to 0.4 by TakeDamage and counted down by ActionStagger.
	/// </summary>
	float actionTimer = 0;

	Vector3 statsPos;

	protected override void InitAwake()
	{
		base.InitAwake();

		if (StatsTransform != null)
		{
			statsPos = StatsTransform.localPosition;
		}

		// Only the model whose index equals parameters.type is shown; when type is not below the
		// array length, the models keep their scene state.
		if (graphicModels.Length > parameters.type)
		{
			for (int check=0; check<graphicModels.Length; check++)
			{
				if (check == parameters.type)
				{
					graphicModels[check].SetActive(true);
				}
				else
				{
					graphicModels[check].SetActive(false);
				}
			}
		}

		MainCamera = Camera.main.transform;
		agent.speed = Random.Range(1f, 3f);
		_aiCheckDestinationRate = aiCheckDestinationRate;
		dropLoot = new BIItem();
		// A copy of the catalogue item is kept with its count forced to 1.
		dropLoot.CopyValuesFrom(GameObject.Find("OBJECTS_COLLECTION").GetComponent<BIItemCollection>().GetItemById(dropLootId));
		dropLoot.count = 1;
	}

	protected override EAIActions ActionIdle()
	{
		if(isDead)
		{
			return EAIActions.death;
		}

		if(isStaggered)
		{
			return EAIActions.stagger;
		}

        if (!agent.isOnNavMesh) 
		{
			return EAIActions.idle;
		}

		// Attack takes priority over chasing; facing uses the player's position at this enemy's
		// own height, so it turns only around the vertical axis.
		if (isCanAttackPlayer())
		{
			Vector3 pos = player.transform.position;
			pos.y = this.transform.position.y;
			this.transform.LookAt(pos);
			agent.isStopped = true;

			animController.SetTrigger("Attack");
			StartCoroutine(SendPlayerDamage(attackDamage));

			return EAIActions.attack;
		}

		if (isPlayerNearby())
		{
            Vector3 pos = player.transform.position;
            pos.y = this.transform.position.y;
            this.transform.LookAt(pos);
            agent.isStopped = false;
			animController.SetBool("IsMoving", true);
			animController.SetFloat("MoveSpeed", 2f);
			agent.SetDestination(player.transform.position);
			return EAIActions.walk;
		}
		else
		{
			agent.isStopped = true;
			animController.SetBool("IsMoving", false);
			animController.SetFloat("MoveSpeed", 0f);
		}

		return EAIActions.idle;
	}

	protected override EAIActions ActionWalk()
	{
		if(isDead)
		{
			return EAIActions.death;
		}

		if(isStaggered)
		{
			return EAIActions.stagger;
		}

        if (isCanAttackPlayer())
		{
			agent.isStopped = true;
			animController.SetTrigger("Attack");
			animController.SetBool("IsMoving", false);
			animController.SetFloat("MoveSpeed", 0f);
			StartCoroutine(SendPlayerDamage(attackDamage));
			return EAIActions.attack;
		}

		if (isPlayerNearby())
		{
			agent.isStopped = false;
			animController.SetBool("IsMoving", true);
			animController.SetFloat("MoveSpeed", agent.velocity.magnitude);
			agent.SetDestination(player.transform.position);
			return EAIActions.walk;
		}

		// With the player out of alert range, the agent finishes its path while moving faster than
		// 0.2, then turns to the player and sets a new destination at the player's position.
		if (agent.velocity.magnitude > 0.2f)
		{
            animController.SetFloat("MoveSpeed", agent.velocity.magnitude);
            animController.SetBool("IsMoving", true);
		}
		else
		{
            Vector3 pos = player.transform.position;
            pos.y = this.transform.position.y;
            this.transform.LookAt(pos);

            animController.SetBool("IsMoving",false);
            agent.SetDestination(player.transform.position);
		}

        return EAIActions.walk;
	}

	protected override EAIActions ActionAttack()
	{

		if(isDead)
		{
			return EAIActions.death;
		}

		if(isStaggered)
		{
			return EAIActions.stagger;
		}

		// The attack lasts until the animator's base layer is in a state tagged idle.
		if (animController.GetCurrentAnimatorStateInfo(0).IsTag("idle"))
		{
			return EAIActions.idle;
		}

		return EAIActions.attack;
	}

	protected override EAIActions ActionDeath()
	{
		// Leaves death once parameters.health is positive again, turning back on the collider that
		// CheckHealth turned off.
		if(parameters.health > 0)
		{		
			this.GetComponent<CapsuleCollider>().enabled = true;
			return EAIActions.idle;
		}

		return EAIActions.death;
	}

	protected override EAIActions ActionStagger()
	{
		// The check comes before the decrement: with a tick rate of 0.5, 0.4 becomes -0.1 on the
		// first call and the second call returns idle.
		if(actionTimer < 0)
		{
			isStaggered = false;
			return EAIActions.idle;
		}
		else
		{
			actionTimer -= aiTickRate;
		}

		return EAIActions.stagger;
	}


	bool isPlayerNearby()
	{
		if(player == null)
		{
			return false;
		}

		if (Vector3.Distance(player.transform.position, transform.position) < alertDistance)
		{
			return true;
		}

		return false;
	}

	bool isCanAttackPlayer()
	{
		if (Vector3.Distance(player.transform.position, transform.position) < attackDistance)
		{
			return true;
		}

		return false;
	}
	
	//более правильно было бы это сделать в гейм менеджере, чем бегать по AI и проверять не стало ли 0 здоовья
	bool CheckHealth()
	{
		// Zero or less counts as dead; besides the flags, the collider, agent and stats display
		// are turned off and false is returned so callers can branch to death handling.
		if(parameters.health <= 0)
		{
			parameters.destroyNeeded = true;
			isDead = true;
			currentAction = EAIActions.death;
			animController.SetTrigger("Death");
			this.GetComponent<CapsuleCollider>().enabled = false;
			agent.enabled = false;
			StatsTransform.gameObject.SetActive(false);
			return false;
		}
		return true;
	}

	public void DropLoot()
    {
        if (dropLoot != null && dropLoot.worldRepresentationPrefab != null)
        {
			GameObject loot = Object.Instantiate<GameObject>(dropLoot.worldRepresentationPrefab);
			loot.transform.position = this.transform.position + new Vector3(0, 1f, 0);
        }
    }
	
	public void TakeDamage(CDamage damage)
	{
		if(isDead == true)
		{
			return;
		}

		StatsText.text = "- " + damage.damage + " HP";
		StartCoroutine(ClearStats());


		parameters.health -= damage.damage;
		// Bar width is health over aiHealth: with aiHealth 100 and health 40, the x scale is 0.4.
		StatsHealthTransform.localScale = new Vector3((1.0f / aiHealth) * parameters.health, 0.05f, 0.05f);

        if (CheckHealth() == true)
        {
            // Stagger needs a hit that leaves the enemy alive and deals at least
            // aiStaggerStartsAt; a killing hit drops loot instead.
            if (damage.damage >= aiStaggerStartsAt)
            {
                animController.SetTrigger("Stagger");
                actionTimer = 0.4f;
                isStaggered = true;
            }
        }
        else
        {
            DropLoot();
        }
	}

	void OnEnable()
	{
		base.OnEnable();
		// CheckHealth runs first, so an object enabled with no health goes straight into the death
		// setup; otherwise collider, agent, bar and model are restored.
		if (CheckHealth() == true)
		{
			isDead = false;

			GetComponent<CapsuleCollider>().enabled = true;
			agent.enabled = true;

			StatsHealthTransform.localScale = new Vector3((1.0f / aiHealth) * parameters.health, 0.05f, 0.05f);
			if (graphicModels.Length > parameters.type)
			{
				for (int check = 0; check < graphicModels.Length; check++)
				{
					if (check == parameters.type)
					{
						graphicModels[check].SetActive(true);
					}
					else
					{
						graphicModels[check].SetActive(false);
					}
				}
			}
			if (dropLoot == null)
			{
				dropLoot = GameObject.Find("OBJECTS_COLLECTION").GetComponent<BIItemCollection>().GetItemById(dropLootId);
			}
		}
	}

	IEnumerator SendPlayerDamage(float damage)
	{
		// After the delay, damage applies only if the player is still within attackDistance and
		// this enemy has not been staggered or killed meanwhile.
		yield return new WaitForSeconds(0.5f);

		CPlayerStats stats = player.GetComponent<CPlayerStats>();

		if (stats != null && isCanAttackPlayer() == true && isStaggered == false && isDead == false && parameters.health > 0)
		{
			stats.TakeDamage(new CDamage(damage));
		}
	}

	IEnumerator ClearStats()
	{
		yield return new WaitForSeconds(1.5f);
		StatsText.text = string.Empty;
	}
}
