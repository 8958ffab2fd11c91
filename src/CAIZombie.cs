/*
 * Runs a zombie NPC as a tick-driven state machine. Each Action method checks the dead and stagger
 * flags, the target and the path, then returns the next EAIActions value. FindNewTarget chooses
 * targets from an overlap sphere, using the player's noise level, view-cone triangles and
 * line-of-sight casts. The chosen target becomes a NavMeshAgent destination 1.5 units short of it.
 * TakeDamage lowers parameters.health, turns the zombie on player or NPC attackers, may stagger it
 * and, on death, drops loot so ActionDeath can sink or hide it. Each switch of isAlarmed is
 * matched by an EnemySpotted or EnemyDespotted call on the day-night cycle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// agent, animController, player, parameters, aiTickRate, isAlarmed, gameManager and the other
/// members not declared in this class are inherited from CAIBase, whose tick picks which Action
/// method runs.
/// </summary>
public class CAIZombie : CAIBase
{
    /// <summary>
    /// Indexed by parameters.type; InitAwake, OnEnable and DamageColorBlink use the Renderer of
    /// that element, and ActionDeath hides every element.
    /// </summary>
    [Header("Связь параметров в объекте синхронизации CWorldObjectBaseParameters и параметров CAISimple")]
    [Header("parameters.health - жизни AI(aiHealth применяется только для скейла хелсбара)")]
    [Header("parameters.type - тип модельки из набора graphicModels")]
    public GameObject[] graphicModels;

    //важные переменные
    public float attackDistance = 1; //дистанция, после которой начинается атака
    /// <summary>
    /// Damage per hit; an attack started from ActionWalk at night sends 1.5 times this, so 20
    /// becomes 30.
    /// </summary>
    public float attackDamage = 20; //урон от атаки
    /// <summary>
    /// Copied into agent.speed each time a destination is set, multiplied by 1.5 at night, so 2
    /// becomes 3.
    /// </summary>
    public float moveSpeed = 2; //скорость передвижения
    /// <summary>
    /// Compared with eatTimer, which ActionEat raises by aiTickRate per call.
    /// </summary>
    public float eatTime = 2; //время на механику жрачки
    /// <summary>
    /// Length of both view-cone triangles along transform.forward; AlertEveryoneAround searches
    /// twice this radius.
    /// </summary>
    public float viewDistance = 12; //дистанция видимости игрока
    /// <summary>
    /// Seconds between forced destination refreshes in ActionWalk.
    /// </summary>
    public float rebuildPathTime = 2; //время через которое будет перестраиваться путь до цели
    /// <summary>
    /// Lowered by aiTickRate each walk tick; setting it to 0 makes the next tick take it below zero
    /// and refresh the path.
    /// </summary>
    private float rebuildPathTimer; //внутреннее время 
    /// <summary>
    /// Each walk tick on which checkLinecast reports the view blocked lowers the working copy by
    /// one; the target is dropped when the copy goes below zero, so a value of 10 drops it on the
    /// eleventh blocked check.
    /// </summary>
    public int looseAfterChecksCount = 10; //теряет ли NPC цель при потере видимости(время - looseAfterChecksCount*aiTickRate), 0 и меньше - не теряет
    /// <summary>
    /// Working copy of looseAfterChecksCount; FindNewTarget resets it when it picks most targets,
    /// and it is reset again after a target is lost.
    /// </summary>
    private int _looseAfterChecksCount = 10; //внутреннее время
    /// <summary>
    /// Only checked inside the stagger branch of TakeDamage, so blood plays only on hits that also
    /// stagger.
    /// </summary>
    public float aiBloodStartsAt = 10; //с какого урона запустятся хелсбар эффекты
    /// <summary>
    /// A hit at least this large staggers the zombie, unless the StaggerDelay cooldown is active.
    /// </summary>
    public float aiStaggerStartsAt = 10; //с какого урона запустятся морзящие атаки
    /// <summary>
    /// Layers that checkLinecast treats as blocking the view while chasing.
    /// </summary>
    public LayerMask collideMask; //маска, на которой всё пересчитывается
    /// <summary>
    /// Layers whose colliders between the zombie and a target or the player make CanAttackTarget
    /// and FindNewTarget treat it as blocked.
    /// </summary>
    public LayerMask targetBuildingsMask; //маска объектов строений, если между целью и созданием - что-то есть, то считает, что видимости нет
    /// <summary>
    /// Indexed by parameters.intVarible01; an index at or past Count leaves the variations
    /// unchanged.
    /// </summary>
    public List<GameObject> graphicModelVariations; //массив скинов модели
    //приватные переменные прицельной системы модели
    private Vector3 currentTargetVec;
    /// <summary>
    /// The object being chased; when null, ActionWalk heads for currentTargetVec instead.
    /// </summary>
    private GameObject currentTarget;
    //приватные переменные состояний AI
    private bool isDead;
    /// <summary>
    /// Set by a heavy hit in TakeDamage and cleared by ActionStagger when actionTimer runs out;
    /// SendDamage cancels a pending hit while it is set.
    /// </summary>
    private bool isStaggered;
    //параметры конуса обзора
    public Vector3 ViewConeSmall;
    /// <summary>
    /// Together with ViewConeSmall, an offset rotated by transform.rotation and added to and
    /// subtracted from the point viewDistance ahead, giving the two far corners of a view triangle;
    /// the wide cone serves the noise-above-5 check and NPC detection.
    /// </summary>
    public Vector3 ViewConeWide;
    //блоки лута
    public List<CAILootTable> lootTable;

    /// <summary>
    /// When set, InitAwake picks a random parameters.type and OnEnable a random
    /// parameters.intVarible01.
    /// </summary>
    public bool randomSkinOnAwake;
    /// <summary>
    /// Lets ActionIdle count down _roamtimer and wander; ForceTarget clears it.
    /// </summary>
    public bool canRoam; //может ли ходить в поисках объектов
    /// <summary>
    /// Full roaming interval; ActionIdle restores the countdown to this after each wander.
    /// </summary>
    public float roamtimer; //внутреннее время
    /// <summary>
    /// Countdown lowered by aiTickRate per idle tick; OnEnable starts it at a random value between
    /// 0 and roamtimer, so zombies enabled together start roaming at different times.
    /// </summary>
    private float _roamtimer; //таймер хождения
    /// <summary>
    /// When set, ActionWalk skips the lost-sight countdown.
    /// </summary>
    public bool neverLooseTarget; //не потерять видимость цели
    /// <summary>
    /// Remaining stagger time, set by TakeDamage from the hit size and counted down by
    /// ActionStagger.
    /// </summary>
    private float actionTimer;
    public ParticleSystem bloodParticleSystem;
    /// <summary>
    /// Held true for 3 seconds by StaggerDelay, so a second heavy hit in that window does not
    /// stagger again.
    /// </summary>
    private bool staggerDisabled; //аое воспроизведения стана

    /// <summary>
    /// Centre of the ±8 unit box used for random roaming points; reset on each enable.
    /// </summary>
    [HideInInspector]
    public Vector3 onEnablePosition = new Vector3(0, 0, 0); //позиция AI при создании

    /// <summary>
    /// Colour of the "- N hp" text that TakeDamage spawns.
    /// </summary>
    public Color floatingTextColorHealth;//цвет воспроизводимых от значений хелсбара летящих над NPC значений

    /// <summary>
    /// The damage text appears 3 units above the zombie's transform.
    /// </summary>
    Vector3 floatingTextShift = new Vector3(0, 3F, 0);//смещение воспроизведения летящих над NPC значений хелсбара

    /// <summary>
    /// Cached texture that DamageColorBlink and OnEnable write back onto the model.
    /// </summary>
    private Texture modelTex;

    /// <summary>
    /// Unit direction from the zombie to its goal; subtracting it times 1.5 stops the agent 1.5
    /// units short.
    /// </summary>
    Vector3 targetVector;//вектор точки назначения AI


    /// <summary>
    /// The three FMOD event paths are turned into instances in InitAwake and released in OnDestroy.
    /// </summary>
    [FMODUnity.EventRef]
    public string FMODEvent_Zombie_TakeDamage;
    FMOD.Studio.EventInstance FMODEventInstance_Zombie_TakeDamage;

    [FMODUnity.EventRef]
    public string FMODEvent_Zombie_Roam;
    FMOD.Studio.EventInstance FMODEventInstance_Zombie_Roam;

    [FMODUnity.EventRef]
    public string FMODEvent_Zombie_Attack;
    FMOD.Studio.EventInstance FMODEventInstance_Zombie_Attack;

    /// <summary>
    /// Shown while staggered and hidden on recovery, on attack, on death and on enable.
    /// </summary>
    public GameObject stunStatusObject; //визуальный звездочки для сообщения об стане

    /// <summary>
    /// Union of the Building, Attackable and PickableItems layers; it filters the overlap spheres
    /// in FindNewTarget and AlertEveryoneAround, and targets on these layers skip the line-of-sight
    /// cast.
    /// </summary>
    int buildingLayerMask; //полуфабрикат для маски target объектов

    /// <summary>
    /// One-time setup: places the zombie on the NavMesh, finds the game manager, applies the skin,
    /// builds the FMOD instances and resolves loot items; the Action methods, TakeDamage and
    /// DropLoot rely on the fields set here.
    /// </summary>
    protected override void InitAwake()
    {
        // The base setup runs first because agent and parameters are read right after it.
        base.InitAwake();

        //здоровье от объекта синхронизации передается через parameters.health
        defaultHealth = parameters.health;

        // The spawn point becomes the centre for roaming.
        onEnablePosition = transform.position;

        NavMeshHit hit;

        // Searches up to 500 units for the nearest NavMesh point; the agent is enabled only when
        // one is found, otherwise ActionIdle enables it later.
        if (NavMesh.SamplePosition(gameObject.transform.position, out hit, 500.0f, NavMesh.AllAreas))
        {
            gameObject.transform.position = hit.position;
            agent.enabled = true;
        }

        // Looks the manager up by object name, so a scene without an object named GAMEMANAGER
        // fails here.
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();


        isAlarmed = false;

        _roamtimer = roamtimer;

        if (randomSkinOnAwake)
        {
            // Random.Range with int bounds excludes the upper bound, so with 4 models this picks
            // 0..3.
            parameters.type = Random.Range(0, graphicModels.Length);
        }

        // The texture of the chosen model is cached so DamageColorBlink and OnEnable can restore
        // it after blanking it.
        modelTex = graphicModels[parameters.type].GetComponent<Renderer>().material.mainTexture;

        // The guard keeps an out-of-range parameters.intVarible01 from throwing; in that case the
        // variations keep their scene state.
        if (graphicModelVariations.Count > parameters.intVarible01)
        {
            foreach (GameObject obj in graphicModelVariations)
            {
                obj.SetActive(false);
            }

            graphicModelVariations[parameters.intVarible01].SetActive(true);
        }

        agent.speed = moveSpeed;

        // Built once by layer name so FindNewTarget and the collision checks can reuse it.
        buildingLayerMask = LayerMask.GetMask("Building", "Attackable", "PickableItems");

        FMODEventInstance_Zombie_TakeDamage = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Zombie_TakeDamage);
        FMODEventInstance_Zombie_Roam = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Zombie_Roam);
        FMODEventInstance_Zombie_Attack = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Zombie_Attack);

        // Each loot entry gets its own BIItem copied from the collection by itemID, and DropLoot
        // reads the prefab from that copy.
        foreach (CAILootTable item in lootTable)
        {
            BIItem bIItem = new BIItem();
            bIItem.CopyValuesFrom(gameManager.objectsCollection.GetItemById(item.itemID));
            item.item = bIItem;
        }
    }


    /// <summary>
    /// Idle tick: gives death and stagger priority, repairs navigation near the player, then tries
    /// to chase a target within 30 units, then roams when the roam timer has run out; returns walk
    /// whenever a destination was set.
    /// </summary>
    protected override EAIActions ActionIdle()
    {
        if (isDead)
        {
            return EAIActions.death;
        }

        if (isStaggered)
        {
            return EAIActions.stagger;
        }

        
        // Re-enables an agent switched off by OnDisable or CheckHealth before any path call.
        if (!agent.enabled)
        {
            agent.enabled = true;
        }

        // Only when the player is within 40 units is the world asked to rebuild navigation; the
        // zombie stays idle that tick while it is off the mesh.
        if (!agent.isOnNavMesh && Vector3.Distance(transform.position, player.transform.position) < 40)
        {
            Debug.Log("Zombie called UpdateNavigation()");
            gameManager.world.UpdateNavigation();
            return EAIActions.idle;
        }

        if (canRoam)
        {
            _roamtimer -= aiTickRate;
        }

        // The first search has a 30 unit radius and no random targets; FindNewTarget also returns
        // true when an earlier target is still active, so the chase resumes.
        if (FindNewTarget(30, false))
        {
            agent.isStopped = false;
            animController.SetBool("IsMoving", true);
            animController.SetFloat("MoveSpeed", 0.5f);
            currentTargetVec = currentTarget.transform.position;
            
            // A missing dayNightCycle counts as day, so the normal speed is used.
            if(gameManager.dayNightCycle && gameManager.dayNightCycle.IsNight())
            {
                agent.speed = moveSpeed * 1.5f;
            }
            else
            {
                agent.speed = moveSpeed;
            }

            // Example: target at (10,0,0), zombie at the origin: the direction is (1,0,0) and the
            // destination (8.5,0,0), 1.5 units short of the target.
            targetVector = currentTarget.transform.position - transform.position;
            targetVector.Normalize();

            agent.SetDestination(currentTarget.transform.position - targetVector * 1.5f);
            return EAIActions.walk;
        }
        else if (canRoam && _roamtimer < 0)
        {
            // When roaming, a second 20 unit search also allows random pickable items and
            // creatures as targets.
            if(FindNewTarget(20, false, true))
            {
                agent.isStopped = false;
                animController.SetBool("IsMoving", true);
                animController.SetFloat("MoveSpeed", 0.5f);
                currentTargetVec = currentTarget.transform.position;

                if (gameManager.dayNightCycle && gameManager.dayNightCycle.IsNight())
                {
                    agent.speed = moveSpeed * 1.5f;
                }
                else
                {
                    agent.speed = moveSpeed;
                }

                targetVector = currentTarget.transform.position - transform.position;
                targetVector.Normalize();

                agent.SetDestination(currentTarget.transform.position - targetVector * 1.5f);
                return EAIActions.walk;
            }

            // The roam timer is reset only when the zombie falls back to a random point.
            _roamtimer = roamtimer;
            agent.isStopped = false;
            animController.SetBool("IsMoving", true);
            animController.SetFloat("MoveSpeed", 0.5f);
            // A random point within ±8 units on x and z and 1 unit above the spawn point;
            // SetDestination then moves the agent toward the reachable NavMesh position.
            currentTargetVec = onEnablePosition + new Vector3(Random.Range(-8f, 8f), 1, Random.Range(-8f, 8f));

            if (gameManager.dayNightCycle && gameManager.dayNightCycle.IsNight())
            {
                agent.speed = moveSpeed * 1.5f;
            }
            else
            {
                agent.speed = moveSpeed;
            }

            targetVector = currentTargetVec - transform.position;
            targetVector.Normalize();

            agent.SetDestination(currentTargetVec - targetVector * 1.5f);
            return EAIActions.walk;
        }

        // No target and no roam due, so the zombie stays idle.
        return EAIActions.idle;
    }
    /// <summary>
    /// Walk tick: attacks or eats when the target is in reach, drops a target hidden for too long,
    /// repairs broken paths by looking for buildings, refreshes the destination on a timer, and
    /// stops on arrival.
    /// </summary>
    protected override EAIActions ActionWalk()
    {
        rebuildPathTimer -= aiTickRate;

        // Blend speed follows the agent's real velocity each tick.
        animController.SetFloat("MoveSpeed", agent.velocity.magnitude);


        if (isDead)
        {
            return EAIActions.death;
        }

        if (isStaggered)
        {
            return EAIActions.stagger;
        }

        
        // Reach is checked before the lost-sight countdown, so a target in range is never dropped
        // on that tick.
        if (CanAttackTarget())
        {
            // Pickable items are eaten, not attacked; the agent is not stopped here.
            if (currentTarget.tag == "PickableItem")
            {
                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0);
                Vector3 itemPosition = currentTarget.transform.position;
                itemPosition.y = transform.position.y;
                transform.LookAt(itemPosition);
                animController.SetBool("Eat", true);
                return EAIActions.eat;
            }

            // The hit lands later: SendDamage waits 0.7 seconds and rechecks the range.
            agent.isStopped = true;
            animController.SetTrigger("Attack");
            animController.SetBool("IsMoving", false);
            animController.SetFloat("MoveSpeed", 0);
            Vector3 target = currentTarget.transform.position;
            target.y = transform.position.y;
            transform.LookAt(target);
            if (gameManager.dayNightCycle && gameManager.dayNightCycle.IsNight())
            {
                StartCoroutine(SendDamage(attackDamage * 1.5f));
            }
            else
            {
                StartCoroutine(SendDamage(attackDamage));
            }
            return EAIActions.attack;
        }
        


        // Only counts while a target exists; checkLinecast ignores targets closer than 5 units.
        if (!neverLooseTarget && looseAfterChecksCount>0 && currentTarget != null && checkLinecast(transform.position, currentTarget.transform.position))
        {
            _looseAfterChecksCount--;

            if(_looseAfterChecksCount < 0)
            {
                // EnemyDespotted is called only if the zombie had been counted as spotted, keeping
                // the cycle's spotted calls matched.
                if (isAlarmed && gameManager.dayNightCycle)
                {
                    gameManager.dayNightCycle.EnemyDespotted();
                }

                isAlarmed = false;
                _looseAfterChecksCount = looseAfterChecksCount;
                currentTarget = null;

                if (agent.isActiveAndEnabled)
                {
                    agent.isStopped = true;
                }

                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0);
                return EAIActions.idle;
            }
        }

        // A partial or invalid path makes the zombie look for a building within 5 units to break
        // through; if none is found and the current target is still active, that target is kept.
        if (agent.pathStatus == NavMeshPathStatus.PathPartial || agent.pathStatus == NavMeshPathStatus.PathInvalid || !agent.enabled)
        {
            agent.enabled = true;
            if(FindNewTarget(5, true))
            {
                if (agent.isActiveAndEnabled)
                {
                    agent.isStopped = false;
                }
                animController.SetBool("IsMoving", true);
                animController.SetFloat("MoveSpeed", 0.5f);

                if (gameManager.dayNightCycle && gameManager.dayNightCycle.IsNight())
                {
                    agent.speed = moveSpeed * 1.5f;
                }
                else
                {
                    agent.speed = moveSpeed;
                }

                if (agent.isActiveAndEnabled)
                {
                    targetVector = currentTarget.transform.position - transform.position;
                    targetVector.Normalize();
                    agent.SetDestination(currentTarget.transform.position - targetVector * 1.5f);
                }
                return EAIActions.walk;
            }

            return EAIActions.idle;
        }

        // Above 0.02 units per second the agent counts as moving, so only the animator is updated.
        if (agent.velocity.magnitude > 0.02f)
        {
            animController.SetFloat("MoveSpeed", agent.velocity.magnitude);
            animController.SetBool("IsMoving", true);
        }
        else if (currentTarget == null)
        {
            // A stalled agent with no target has its destination re-sent to the stored point.
            Vector3 target = currentTargetVec;
            target.y = transform.position.y;
            agent.SetDestination(currentTargetVec);
        }
        else
        {
            // A stalled agent with a target gets a direct destination and a zeroed timer, so the
            // next tick sets the 1.5-unit-short destination again.
            Vector3 target = currentTarget.transform.position;
            target.y = transform.position.y;

            agent.SetDestination(currentTarget.transform.position);

            rebuildPathTimer = 0;
        }

        // Periodic refresh so a moving target is followed; the timer restarts at rebuildPathTime.
        if (rebuildPathTimer < 0)
        {
            rebuildPathTimer = rebuildPathTime;
            if (currentTarget == null)
            {
                targetVector = currentTargetVec - transform.position;
                targetVector.Normalize();
                agent.SetDestination(currentTargetVec - targetVector * 1.5f);
            }
            else
            {
                targetVector = currentTarget.transform.position - transform.position;
                targetVector.Normalize();
                agent.SetDestination(currentTarget.transform.position - targetVector * 1.5f);
            }
        }
        // Close to the stored point while chasing the player, with the straight line to the player
        // blocked by targetBuildingsMask even though the path is complete: the zombie switches to
        // a building within 5 units, or stops when none is found.
        if (Vector3.Distance(currentTargetVec, transform.position) < attackDistance && currentTarget == player && CheckCollisionsBetweenPlayer() && agent.pathStatus == NavMeshPathStatus.PathComplete)
        {
            if(FindNewTarget(5, true))
            {
                if (agent.isActiveAndEnabled)
                {
                    agent.isStopped = false;
                }
                animController.SetBool("IsMoving", true);
                animController.SetFloat("MoveSpeed", 0.5f);

                if (gameManager.dayNightCycle && gameManager.dayNightCycle.IsNight())
                {
                    agent.speed = moveSpeed * 1.5f;
                }
                else
                {
                    agent.speed = moveSpeed;
                }

                if (agent.isActiveAndEnabled)
                {
                    targetVector = currentTarget.transform.position - transform.position;
                    targetVector.Normalize();
                    agent.SetDestination(currentTarget.transform.position - targetVector * 1.5f);
                }
                return EAIActions.walk;
            }
            else
            {
                agent.isStopped = true;
                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0);
                return EAIActions.idle;
            }

        }
        else if (Vector3.Distance(currentTargetVec, transform.position) < attackDistance || agent.remainingDistance == 0)
        {
            // Reached the stored point, or the agent reports no distance left, so the zombie stops
            // and goes idle.
            agent.isStopped = true;
            animController.SetBool("IsMoving", false);
            animController.SetFloat("MoveSpeed", 0);
            return EAIActions.idle;
        }



        return EAIActions.walk;
    }
    /// <summary>
    /// Attack tick: while the attack animation plays it stays in attack; once animator layer 0 is
    /// back in a state tagged "idle", it strikes again if the target is in reach and then returns
    /// idle either way.
    /// </summary>
    protected override EAIActions ActionAttack()
    {
        if (isDead)
        {
            return EAIActions.death;
        }

        if (isStaggered)
        {
            return EAIActions.stagger;
        }

        // Hidden here as well, so a stun marker left from a stagger does not stay on during an
        // attack.
        stunStatusObject.SetActive(false);

        if (animController.GetCurrentAnimatorStateInfo(0).IsTag("idle"))
        {
            if (CanAttackTarget())
            {
                agent.isStopped = true;
                animController.SetTrigger("Attack");
                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0);
                Vector3 target = currentTarget.transform.position;
                target.y = transform.position.y;
                transform.LookAt(target);
                // Repeat strikes from this state send the base attackDamage.
                StartCoroutine(SendDamage(attackDamage));
                return EAIActions.idle;
            }
            else
            {
                return EAIActions.idle;
            }
        }

        return EAIActions.attack;
    }

    /// <summary>
    /// Death tick: waits out ticksToAutoDestroyDone, then either sinks and destroys the object or
    /// hides its models; positive health sends the zombie back to idle.
    /// </summary>
    protected override EAIActions ActionDeath()
    {
        if (parameters.health > 0)
        {
            return EAIActions.idle;
        }

        // The work runs only on the tick the count reaches exactly 0; it is then set to -1, so
        // later decrements never reach 0 again.
        ticksToAutoDestroyDone--;

        if (ticksToAutoDestroyDone == 0)
        {
            ticksToAutoDestroyDone = -1;
            // TakeDamage and CheckHealth set destroyNeeded on death; without it the models are
            // hidden and the object stays.
            if (parameters.destroyNeeded)
            {
                StartCoroutine(DeathDestroyCoroutine(2));
            }
            else
            {
                foreach (GameObject obj in graphicModels)
                {
                    obj.SetActive(false);
                }
            }
        }
        return EAIActions.death;
    }

    /// <summary>
    /// Moves the body down by Time.deltaTime units for 200 end-of-frame steps, about 3.3 units over
    /// 3.3 seconds at 60 frames per second, then waits timer seconds and destroys the object.
    /// </summary>
    IEnumerator DeathDestroyCoroutine(float timer)
    {
        int move = 0;
        while (move < 200)
        {
            move++;
            yield return new WaitForEndOfFrame();
            transform.position += Vector3.down * Time.deltaTime;
        }

        yield return new WaitForSeconds(timer);

        Destroy(gameObject);
    }

    /// <summary>
    /// Counts actionTimer down by aiTickRate and ends the stagger on the first call after it drops
    /// below zero. Example: 0.5 with a tick of 0.2 goes 0.3, 0.1, -0.1, and the fourth call returns
    /// idle.
    /// </summary>
    protected override EAIActions ActionStagger()
    {
        if (actionTimer < 0)
        {
            isStaggered = false;
            stunStatusObject.SetActive(false);
            return EAIActions.idle;
        }
        else
        {
            actionTimer -= aiTickRate;
            return EAIActions.stagger;
        }

    }

    /// <summary>
    /// Accumulated eating time; reset to 0 when a meal ends.
    /// </summary>
    private float eatTimer;
    protected override EAIActions ActionEat()
    {
        // The timer grows by aiTickRate per call, so eating lasts about eatTime seconds.
        eatTimer += aiTickRate;
        if (eatTimer > eatTime)
        {
            eatTimer = 0;
            animController.SetBool("Eat", false);
            // The target is cleared and the stored point is set to the current position, so a
            // later walk has nowhere to go until a new target is found.
            currentTarget = null;
            currentTargetVec = transform.position;
            return EAIActions.idle;
        }
        return EAIActions.eat;
    }


    /// <summary>
    /// True only when the target exists, is not a dead CAIBase, is not blocked by
    /// targetBuildingsMask and is closer than attackDistance.
    /// </summary>
    bool CanAttackTarget()
    {
        if (currentTarget == null)
        {
            return false;
        }

        var currentTargetAI = currentTarget.GetComponent<CAIBase>();
        // A target whose CAIBase has no health left is dropped here, so the zombie stops chasing
        // corpses.
        if (currentTargetAI && currentTargetAI.parameters.health <= 0)
        {
            currentTarget = null;
            return false;
        }

        if (CheckCollisionsBetweenTarget())
        {
            return false;
        }

        if (Vector3.Distance(currentTarget.transform.position, transform.position) < attackDistance)
        {
            return true;
        }

        return false;
    }

    public bool CheckCollisionsBetweenTarget()
    {
        // Bit test: a target whose layer is in buildingLayerMask is never blocked. Example: layer
        // 9 gives 512, and OR-ing it in leaves the mask unchanged only if bit 9 is already set.
        // currentTarget must be non-null here.
        if (buildingLayerMask == (buildingLayerMask | (1 << currentTarget.layer)))
        {
            return false;
        }

        // Casts from target to zombie, both raised 1 unit, ignoring triggers; a hit means blocked.
        RaycastHit hit;
        return Physics.Linecast(currentTarget.transform.position + Vector3.up * 1, transform.position + Vector3.up * 1, out hit, targetBuildingsMask, QueryTriggerInteraction.Ignore);
    }

    /// <summary>
    /// True when targetBuildingsMask blocks the raised line from the player to the zombie; false
    /// when there is no player.
    /// </summary>
    public bool CheckCollisionsBetweenPlayer()
    {
        if (!player)
        {
            return false;
        }
        RaycastHit hit;
        // The sight mask, as for other targets; the building mask holds the zombie's own body.
        return Physics.Linecast(player.transform.position + Vector3.up * 1, transform.position + Vector3.up * 1, out hit, targetBuildingsMask, QueryTriggerInteraction.Ignore);
    }

    /// <summary>
    /// Scans colliders within range on buildingLayerMask and returns on the first player or NPC
    /// that passes its checks. Otherwise it keeps the closest building (a different one from the
    /// current target) when buildings are allowed, then, with anyTarget, tries random items and
    /// creatures. Failing all that it reports success if the previous target is still active. It
    /// writes currentTarget directly.
    /// </summary>
    bool FindNewTarget(float range, bool onlyBuildings = false, bool anyTarget = false)
    {
        // Remembered so the building search can skip the building that just blocked the path.
        GameObject currentTarget_old = currentTarget;
        Collider[] colliders = Physics.OverlapSphere(transform.position, range, buildingLayerMask);
        // 0 means no building found yet; any positive value is the closest distance so far.
        float closestTarged = 0;

        int npcMultipler = 1;

        // By day the noise thresholds below double, e.g. the noise-above-3 check needs more than
        // 6; at night or without a cycle they stay as written.
        if (gameManager.dayNightCycle && !gameManager.dayNightCycle.IsNight())
        {
            npcMultipler = 2;
        }

        for (int i = 0; i < colliders.Length; i++)
        {
            // The player checks run in order, loosest first, and the first one that passes picks
            // the player.
            if (!onlyBuildings && colliders[i].tag == "Player")
            {
                //this part of the code was from the original design, if the player got too close or the player is running near the zombie
                //the zombie will track the player from there on
                if (isAlarmed || DistanceToPlayer() < playerInteraction.noiseLevel)
                {
                    // In this first check EnemySpotted is called only on a change from not
                    // alarmed, and the lost-sight counter is not reset.
                    if (!isAlarmed && gameManager.dayNightCycle)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }
                    isAlarmed = true;
                    currentTarget = colliders[i].gameObject;

                    FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
                    FMODEventInstance_Zombie_Roam.start();

                    return true;
                }

                //level 3, noiseLevel above 3, move speed up to 5 and is within the small cone of vision
                if (!CheckCollisionsBetweenPlayer() && playerInteraction.noiseLevel > 3 * npcMultipler && playerInteraction.moveSpeedCurrent <= 5 &&
                    CheckIfObjectIsInViewCone(false, colliders[i].gameObject))
                {
                    if (!isAlarmed && gameManager.dayNightCycle)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }
                    isAlarmed = true;
                    currentTarget = colliders[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;

                    FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
                    FMODEventInstance_Zombie_Roam.start();

                    return true;
                }

                //level 5, noiseLevel above 5 and is within the wide cone of vision
                if (!CheckCollisionsBetweenPlayer() && playerInteraction.noiseLevel > 5 * npcMultipler &&
                    CheckIfObjectIsInViewCone(true, colliders[i].gameObject))
                {
                    if (!isAlarmed && gameManager.dayNightCycle)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }
                    isAlarmed = true;
                    currentTarget = colliders[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;

                    FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
                    FMODEventInstance_Zombie_Roam.start();

                    return true;
                }

                //level 20, if noiseLevel is above 20
                if (playerInteraction.noiseLevel > 20 * npcMultipler)
                {
                    if (!isAlarmed && gameManager.dayNightCycle)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }
                    isAlarmed = true;
                    currentTarget = colliders[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;

                    FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
                    FMODEventInstance_Zombie_Roam.start();

                    return true;
                }



                //100-level, if player is too near
                if (DistanceToPlayer() < 1.5f)
                {
                    if (!isAlarmed && gameManager.dayNightCycle)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }
                    isAlarmed = true;
                    currentTarget = colliders[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;

                    FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
                    FMODEventInstance_Zombie_Roam.start();

                    return true;
                }

            }
            //если buildings
            else if (onlyBuildings && colliders[i].tag == "BuildableItem" || CheckCollisionsBetweenPlayer() && isAlarmed && colliders[i].tag == "BuildableItem")
            {
                // Operator precedence makes the test above (onlyBuildings and a BuildableItem) or
                // (player blocked, alarmed and a BuildableItem).
                if (closestTarged == 0 || Vector3.Distance(colliders[i].transform.position, transform.position) < closestTarged)
                {
                    // The old target is skipped, so a blocked building gets swapped for another.
                    if (currentTarget_old != colliders[i].gameObject)
                    {
                        currentTarget = colliders[i].gameObject;
                        closestTarged = Vector3.Distance(colliders[i].transform.position, transform.position);
                    }
                }
            }

            //if NPC characters are in the cone of vision
            else if (colliders[i].tag == "NPC")
            {
                // Alarmed zombies take any NPC in range; otherwise the NPC must be inside the wide
                // cone. NPC detection does not call EnemySpotted.
                if (isAlarmed || CheckIfObjectIsInViewCone(true, colliders[i].gameObject))
                {
                    currentTarget = colliders[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;

                    FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.gameObject));
                    FMODEventInstance_Zombie_Roam.start();

                    return true;
                }
            }
        }

        // The closest building found is the target.
        if (closestTarged > 0)
        {
            // currentTarget already holds the nearest building.
            return true;
        }

        //поиск рандомных объектов
        if (anyTarget)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                // Each collider gets a 1 in 5 roll to be taken as an item and another to be taken
                // as a creature, so the pick is random and may fail.
                if (!onlyBuildings && Random.Range(0, 5) == 0 && colliders[i].tag == "PickableItem")
                {
                    currentTarget = colliders[i].gameObject;
                    return true;
                }
                if (!onlyBuildings && Random.Range(0, 5) == 0 && colliders[i].tag == "Creature")
                {
                    currentTarget = colliders[i].gameObject;
                    return true;
                }
            }
        }

        // Fallback: an existing, active target counts as found, which is why callers that get true
        // may still be chasing their old target.
        if (currentTarget != null && currentTarget.activeInHierarchy)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Cross products of both points against the edge a→b; a non-negative dot product means they
    /// lie on the same side, with points on the edge counted as inside.
    /// </summary>
    bool TriangleSameSide(Vector3 p1, Vector3 p2, Vector3 a, Vector3 b)
    {
        Vector3 cp1 = Vector3.Cross(b - a, p1 - a);
        Vector3 cp2 = Vector3.Cross(b - a, p2 - a);
        if (Vector3.Dot(cp1, cp2) >= 0)
        {
            return true;
        }
        return false;
    }

    //если точка в треугольников - возвращаем true
    bool PointInTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
    {
        // A point is inside, edges included, when for each edge it lies on the same side as the
        // opposite corner.
        if (TriangleSameSide(p, a, b, c) && TriangleSameSide(p, b, a, c) && TriangleSameSide(p, c, a, b))
        {
            return true;
        }
        return false;
    }

    float DistanceToPlayer()
    {
        // player must be set before this is called.
        return Vector3.Distance(transform.position, player.transform.position);
    }

    // Проверка видимости персонажа
    bool CheckIfObjectIsInViewCone(bool isWide, GameObject obj)
    {
        // The triangle's apex is the zombie and its far edge is viewDistance ahead. Example:
        // zombie at the origin facing +z, viewDistance 12, ViewConeSmall (4,0,0): the far corners
        // are (4,0,12) and (-4,0,12).
        if (isWide)
        {
            if (PointInTriangle(
                obj.transform.position,
                transform.position,
                transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide,
                transform.position + transform.forward * viewDistance - transform.rotation * ViewConeWide
                ))
            {
                return true;
            }
        }
        else
        {
            if (PointInTriangle(
                obj.transform.position,
                transform.position,
                transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall,
                transform.position + transform.forward * viewDistance - transform.rotation * ViewConeSmall
                ))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Debug lines for the scene view: green to the current target while alive, and the edges of
    /// both view triangles.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (currentTarget && parameters.health > 0)
        {
            Debug.DrawLine(transform.position + Vector3.up * 1, currentTarget.transform.position + Vector3.up * 1, Color.green);
        }

        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeSmall);
        Debug.DrawLine(transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall,
            transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall);

        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeWide);
        Debug.DrawLine(transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide,
            transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide);

    }


    /// <summary>
    /// Waits 0.5 seconds, plays the attack sound, waits 0.2 more, and hits only if the target still
    /// exists, the zombie is not staggered and the target is still within attackDistance.
    /// </summary>
    IEnumerator SendDamage(float damage)
    {
        yield return new WaitForSeconds(0.5f); //задержка начала нанесения урона

        FMODEventInstance_Zombie_Attack.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
        FMODEventInstance_Zombie_Attack.start();

        yield return new WaitForSeconds(0.2F); //задержка

        if (currentTarget != null && !isStaggered && Vector3.Distance(currentTarget.transform.position, transform.position) < attackDistance)
        {
            // Delivers the hit through SendMessage, so any component on the target with a
            // TakeDamage(CDamage) method receives it.
            currentTarget.SendMessage("TakeDamage", new CDamage(damage, gameObject));
        }

    }

    /// <summary>
    /// True when collideMask blocks the view between the two points; pairs closer than 5 units
    /// always count as visible.
    /// </summary>
    bool checkLinecast(Vector3 from, Vector3 to)
    {
        if (Vector3.Distance(from, to) < 5)
        {
            return false;
        }
        // The segment is trimmed 1.5 units inward at both ends. Example: from (0,0,0) to (10,0,0)
        // casts from (1.5,0,0) to (8.5,0,0).
        Vector3 dir = from - to;
        dir.Normalize();

        Debug.DrawLine(from - dir * 1.5f, to + dir * 1.5f, Color.red);

        RaycastHit hit;
        if (Physics.Linecast(from - dir * 1.5f, to + dir * 1.5f, out hit, collideMask, QueryTriggerInteraction.Ignore))
        {
            Debug.Log(hit.collider.name);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Rolls each loot entry on its own and may drop several items or none; InitAwake must have
    /// filled item.item.
    /// </summary>
    public void DropLoot()
    {
        foreach (CAILootTable item in lootTable)
        {
            // dropChance is a percentage: 25 passes about a quarter of the time, 0 never and 100
            // always.
            if(Random.Range(0f, 100f) < item.dropChance)
            {
                GameObject anItem = Instantiate(item.item.worldRepresentationPrefab);
                // Dropped items appear 1 unit up with up to 0.5 units of random spread on x and z.
                anItem.transform.position = transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 1, Random.Range(-0.5f, 0.5f));
                Debug.Log("Drop: " + item.item.name);
            }
        }
    }


    /// <summary>
    /// Handles a hit: ignores hits once dead, lowers health, shows feedback, turns the zombie on
    /// player or NPC attackers, then either staggers and alerts the nearby AIs or runs the death
    /// path.
    /// </summary>
    public void TakeDamage(CDamage damage)
    {
        if (isDead)
        {
            return;
        }

        // A failure to play the sound or spawn the floating text is swallowed, so the health
        // change and the rest of the hit still apply.
        try
        {
            FMODEventInstance_Zombie_TakeDamage.start();
        }
        catch (System.Exception)
        {
        }

        parameters.health -= damage.damage;

        // The enemy health bar updates only for hits from the player.
        if (damage.sender && damage.sender == player && gameManager.enemyHealthBarShower)
        {
            gameManager.enemyHealthBarShower.ShowEnemy(enemyName, parameters.health, defaultHealth);
        }

        //воспроизведение летящих значений
        try
        {
            FloatingTextController.CreateFloatingText("- " + damage.damage + " hp", transform, floatingTextShift, floatingTextColorHealth);
        }
        catch (System.Exception)
        {
        }


        

        //если sender установлен
        if (damage.sender)
        {
            //если игрок - агримся на него, подходим на расстояние атаки
            if (damage.sender == player || damage.sender.tag == "NPC")
            {
                currentTarget = damage.sender;
                currentTargetVec = damage.sender.transform.position;
                if (!isAlarmed && gameManager.dayNightCycle)
                {
                    gameManager.dayNightCycle.EnemySpotted();
                }
                isAlarmed = true;
            }

        }

        // The model blinks on every hit, lethal ones included.
        StartCoroutine(DamageColorBlink());


        // CheckHealth returns false, and switches to death, once health is at or below zero.
        if (CheckHealth())
        {
            if (damage.damage >= aiStaggerStartsAt && !staggerDisabled)
            {
                animController.SetTrigger("Stagger");
                // Stagger length grows in proportion to the hit size.
                actionTimer = damage.damage / 70;
                agent.isStopped = true;
                isStaggered = true;
                stunStatusObject.SetActive(true);
                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0);
                // Starts the 3 second window in which further heavy hits do not stagger.
                StartCoroutine(StaggerDelay(3));

                if (damage.damage >= aiBloodStartsAt && bloodParticleSystem)
                {
                    bloodParticleSystem.Play();
                }
            }


            //собираем зомбаков в кучу вокруг
            AlertEveryoneAround();
        }
        else
        {
            if (damage.sender == player && AppMetricaReporter.Instance)
            {
                AppMetricaReporter.Instance.ZombieKilled();
            }
            //если убили - дропаем лут, ставим дестрой в true
            if (isAlarmed && gameManager.dayNightCycle)
            {
                gameManager.dayNightCycle.EnemyDespotted();
            }
            // Also set in CheckHealth; it makes ActionDeath sink and destroy the body.
            parameters.destroyNeeded = true;
            DropLoot();
        }
    }

    /// <summary>
    /// Alarms every CAIBase within twice viewDistance (24 units for 12) on buildingLayerMask,
    /// calling EnemySpotted once for each one that was not yet alarmed.
    /// </summary>
    public void AlertEveryoneAround()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, viewDistance * 2, buildingLayerMask);
        for (int i = 0; i < colliders.Length; i++)
        {
            var nearbyAI = colliders[i].gameObject.GetComponent<CAIBase>();
            if (nearbyAI && !nearbyAI.isAlarmed && gameManager.dayNightCycle)
            {
                gameManager.dayNightCycle.EnemySpotted();
            }
            if (nearbyAI)
            {
                nearbyAI.isAlarmed = true;
            }
        }
    }
    /// <summary>
    /// Returns true while health is above zero; otherwise it puts the zombie into death at once,
    /// hides the stun marker and disables its collider and agent.
    /// </summary>
    private bool CheckHealth()
    {
        if (parameters.health <= 0)
        {

            stunStatusObject.SetActive(false);
            parameters.destroyNeeded = true;
            isDead = true;
            currentAction = EAIActions.death;
            animController.SetTrigger("Death");
            GetComponent<CapsuleCollider>().enabled = false;
            agent.enabled = false;
            return false;
        }
        return true;
    }

    //нужно заставить агриться на определенную цель, для этого использовать эту функцию
    public void ForceTarget(GameObject obj)
    {
        // Only Player-tagged objects are accepted; the zombie then stops roaming and is marked
        // alarmed against the player.
        if (obj.tag == "Player")
        {
            canRoam = false;
            if (!isAlarmed && gameManager.dayNightCycle)
            {
                gameManager.dayNightCycle.EnemySpotted();
            }
            isAlarmed = true;
            isAlarmedAgainstPlayer = true;
            currentTarget = obj;
            currentTargetVec = obj.transform.position;
        }
    }

    /// <summary>
    /// A live, alarmed zombie is uncounted here; dead ones were already uncounted in TakeDamage.
    /// </summary>
    void OnDestroy()
    {
        if (isAlarmed && parameters.health > 0 && gameManager.dayNightCycle)
        {
            gameManager.dayNightCycle.EnemyDespotted();
        }

        // Frees the FMOD instances created in InitAwake.
        FMODEventInstance_Zombie_TakeDamage.release();
        FMODEventInstance_Zombie_Roam.release();
        FMODEventInstance_Zombie_Attack.release();
    }
    /// <summary>
    /// Disabling uncounts a live alarmed zombie and clears isAlarmed, so a later EnemySpotted is
    /// counted afresh.
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();
        agent.enabled = false;
        if (isAlarmed && parameters.health > 0 && gameManager.dayNightCycle)
        {
            gameManager.dayNightCycle.EnemyDespotted();
        }
        isAlarmed = false;
    }
    /// <summary>
    /// Prepares a re-enabled zombie: snaps it to the NavMesh, re-applies the skin and texture,
    /// resets roaming, and after 2 seconds restores its collider and agent if it is alive.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        NavMeshHit hit;

        if (NavMesh.SamplePosition(gameObject.transform.position, out hit, 500.0f, NavMesh.AllAreas))
        {
            gameObject.transform.position = hit.position;
        }
        else if (NavMesh.SamplePosition(gameObject.transform.position, out hit, 500.0f, NavMesh.AllAreas))
        {
            gameObject.transform.position = hit.position;
        }

        // The agent is enabled even when no NavMesh point was found within 500 units.
        GetComponent<NavMeshAgent>().enabled = true;

        if (randomSkinOnAwake)
        {
            // Int Random.Range excludes the upper bound, so with 3 variations this picks index 0,
            // 1 or 2.
            parameters.intVarible01 = Random.Range(0, graphicModelVariations.Count);
        }

        if (graphicModelVariations.Count > parameters.intVarible01)
        {
            foreach (GameObject obj in graphicModelVariations)
            {
                obj.SetActive(false);
            }

            graphicModelVariations[parameters.intVarible01].SetActive(true);
        }

        stunStatusObject.SetActive(false);
        // Restores the cached texture, undoing a blink cut short by disabling.
        graphicModels[parameters.type].GetComponent<Renderer>().material.mainTexture = modelTex;

        StartCoroutine(EnableDelay(2));
        // Roaming now centres on the position after the snap.
        onEnablePosition = transform.position;

        _roamtimer = Random.Range(0, roamtimer);

        // Armed zombies start alarmed, and are counted as spotted right away.
        if (parameters.armed)
        {
            if (!isAlarmed && gameManager.dayNightCycle)
            {
                gameManager.dayNightCycle.EnemySpotted();
            }
            isAlarmed = true;
        }
    }
    /// <summary>
    /// Blanks the model texture for 0.1 seconds as hit feedback, then restores the texture cached
    /// in InitAwake.
    /// </summary>
    IEnumerator DamageColorBlink()
    {
        graphicModels[parameters.type].GetComponent<Renderer>().material.mainTexture = null;
        yield return new WaitForSeconds(0.1f);
        graphicModels[parameters.type].GetComponent<Renderer>().material.mainTexture = modelTex;
    }
    /// <summary>
    /// After the delay, a live zombie gets its collider and agent back and isDead cleared; one at
    /// zero health runs the death setup in CheckHealth instead.
    /// </summary>
    IEnumerator EnableDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (CheckHealth())
        {
            isDead = false;

            GetComponent<CapsuleCollider>().enabled = true;
            agent.enabled = true;
        }
    }
    /// <summary>
    /// Keeps staggerDisabled true for the given seconds, then allows staggers again.
    /// </summary>
    IEnumerator StaggerDelay(float delay)
    {
        staggerDisabled = true;
        yield return new WaitForSeconds(delay);
        staggerDisabled = false;
    }
}
