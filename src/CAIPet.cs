/*
 * Runs a pet companion as a state machine in which idle, walk and attack each return the next
 * EAIActions state. Idle chooses a goal in priority order: a pending call-back, catching up when
 * the player is farther than playerMaxDistance, the first creature or pickable item within 15
 * units, a short rest, then a random point nearby. Walk follows either pointOfInterest or the
 * chosen target and switches to attack within 3 units. There the pet bites a CAISimple for 10
 * damage or collects an item for the player. The calledBackToPlayer flag set by CallBackToPlayer
 * is consumed by whichever state runs next.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Component = UnityEngine.Component;
using Random = UnityEngine.Random;

public class CAIPet : CAIBase
{
    Vector3 pointOfInterest; //Цель
    /// <summary>
    /// Paired with at most one of targetAi or targetCPickableItem, depending on which component the
    /// scan found.
    /// </summary>
    GameObject target;
    CAISimple targetAi;
    CPickableItem targetCPickableItem;

    float idleTImer; //Таймер ожидания
    bool calledBackToPlayer;
    
    public LayerMask layerForCollectingItems;

    public float playerMaxDistance = 5f; //На какое максимальное расстояние может отдалиться игрок, до начала поиска игрока
    public float idleAfterPointOfInterest = 1f; //На сколько идлим после обследования точки интереса
    public float speedNormal = 3f; //Нормальная скорость
    public float speedCatchUp = 10f; //Скорость при преследовании игрока

    protected override EAIActions ActionIdle()
    {
        if (calledBackToPlayer)
        {
            agent.speed = speedCatchUp;
            calledBackToPlayer = false;
            return EAIActions.walk;
        }
        if (CheckIfPlayerFarAway())
        {
            return EAIActions.walk;
        }

        // Runs on every idle tick and clears the old target first, so a nearby creature or item
        // cuts a rest short, and a target that left the radius is forgotten.
        if (CheckForObjectAround(15f))
        {
            return EAIActions.walk;
        }

        // Rest timer set after reaching a point or finishing a bite; each idle call subtracts
        // Time.deltaTime from it.
        if (idleTImer > 0f)
        {
            idleTImer -= Time.deltaTime;
            return EAIActions.idle;
        }

        // FindPointOfInterest always succeeds, so once the rest ends the pet heads to a new random
        // point.
        if (FindPointOfInterest())
        {
            return EAIActions.walk;
        }
        
        agent.isStopped = true;
        
        if (CheckCanAttackTarget())
        {
            return EAIActions.attack;
        }
        
        return EAIActions.idle;
    }

    /// <summary>
    /// Without a target, walks to pointOfInterest and rests once within 2 units. With a target,
    /// re-paths to it on every tick and switches to attack once in range.
    /// </summary>
    protected override EAIActions ActionWalk()
    {
        if (!agent.isOnNavMesh)
        {
            return EAIActions.idle;
        }
        
        if (calledBackToPlayer)
        {
            agent.speed = speedCatchUp;
            calledBackToPlayer = false;
            agent.SetDestination(pointOfInterest);
            return EAIActions.walk;
        }
        
        if (target == null)
        {
            if (Vector3.Distance(pointOfInterest, transform.position) < 2f)
            {
                agent.isStopped = true;
                animController.SetFloat("Speed_f", 0f);
                idleTImer = idleAfterPointOfInterest;
                return EAIActions.idle;
            }
            else
            {
                if (agent.velocity.magnitude < 1.2f)
                {
                    // Below 1.2 units/s the animation speed is half the agent speed, so 1.0 gives
                    // a Speed_f of 0.5.
                    animController.SetFloat("Speed_f", agent.velocity.magnitude/2);
                }
                // A stopped or motionless agent is restarted by facing the goal and setting the
                // destination again.
                if (agent.isStopped || agent.velocity.magnitude == 0f)
                {
                    agent.isStopped = false;
                    
                    transform.LookAt(pointOfInterest);
                    animController.SetFloat("Speed_f", 5.8f);
                    agent.SetDestination(pointOfInterest);
                }
            }
        }
        else
        {
            agent.SetDestination(target.transform.position);
            
            if (CheckCanAttackTarget())
            {
                agent.isStopped = true;
                animController.SetFloat("Speed_f", 0f);
                return EAIActions.attack;
            }
            else
            {
                if (agent.velocity.magnitude < 1.2f)
                {
                    animController.SetFloat("Speed_f", agent.velocity.magnitude/2);
                }
                if (agent.isStopped)
                {
                    agent.isStopped = false;
                    
                    transform.LookAt(target.transform.position);
                    animController.SetFloat("Speed_f", 0.9f);
                    agent.SetDestination(target.transform.position);
                }
            }
        }
        return EAIActions.walk;
    }

    /// <summary>
    /// One bite per entry: damages a creature for 10 or hands an item to the player's
    /// CPlayerMovement, then clears the target and rests for idleAfterPointOfInterest.
    /// </summary>
    protected override EAIActions ActionAttack()
    {
        if (calledBackToPlayer)
        {
            agent.speed = speedCatchUp;
            calledBackToPlayer = false;
            return EAIActions.walk;
        }
        if (target == null)
        {
            return EAIActions.idle;
        }
        animController.SetFloat("Speed_f", 0);
        animController.SetTrigger("Eat_b");
        
        transform.LookAt(target.transform.position);

        if (targetAi != null)
        {
            targetAi.TakeDamage(new CDamage(10));
        }
        else if(targetCPickableItem != null)
        {
            player.GetComponent<CPlayerMovement>().PlayerCollectItem(targetCPickableItem);
        }
        targetAi = null;
        targetCPickableItem = null;
        target = null;
        idleTImer = idleAfterPointOfInterest;
        
        
        return EAIActions.idle;
    }


    /// <summary>
    /// Also sets the walking speed: catch-up speed beyond playerMaxDistance and normal speed
    /// otherwise. With the default of 5, a player 6 units away becomes the point of interest.
    /// </summary>
    bool CheckIfPlayerFarAway()
    {
        if (Vector3.Distance(player.transform.position, transform.position) > playerMaxDistance)
        {
            pointOfInterest = player.transform.position;
            agent.speed = speedCatchUp;
            return true;
        }
        else
        {
            agent.speed = speedNormal;
        }

        return false;
    }

    bool CheckForObjectAround(float radius)
    {
        // Targets are reset every scan.
        target = null;
        targetAi = null;
        targetCPickableItem = null;
        Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position, radius, layerForCollectingItems.value);

        // The first collider carrying a CAISimple or a CPickableItem wins, and the code does no
        // sorting by distance.
        foreach (var col in allOverlappingColliders)
        {
            CAISimple ai = col.GetComponent<CAISimple>();
            if (ai != null)
            {
                target = col.gameObject;
                targetAi = ai;
                return true;
            }
            else
            {
                CPickableItem pickableItem = col.GetComponent<CPickableItem>();
                if (pickableItem != null)
                {
                    target = col.gameObject;
                    targetCPickableItem = pickableItem;
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Requires a target within 3 units; items always qualify, and creatures qualify only while
    /// their health is above zero.
    /// </summary>
    bool CheckCanAttackTarget()
    {
        if (target != null && Vector3.Distance(target.transform.position, transform.position) < 3f)
        {
            if (targetAi == null || targetAi.parameters.health > 0f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Random offset up to 10 units on x and z around the current position, at the same height. For
    /// example, position (2,0,3) with rolls 4 and -7 gives (6,0,-4).
    /// </summary>
    bool FindPointOfInterest()
    {
        pointOfInterest = new Vector3(Random.Range(-10f, 10f), 0, Random.Range(-10f, 10f));
        pointOfInterest = this.gameObject.transform.position + pointOfInterest;
        agent.speed = speedNormal;
        return true;
    }


    /// <summary>
    /// Drops the target and sets the player as the destination. The flag is consumed on the next
    /// tick of any state, which switches to walk at catch-up speed.
    /// </summary>
    public void CallBackToPlayer()
    {
        target = null;
        pointOfInterest = player.transform.position;
        agent.speed = speedCatchUp;
        calledBackToPlayer = true;
    }
}
