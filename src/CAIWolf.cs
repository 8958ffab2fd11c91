/*
 * Drives one wolf-type AI through the action states of its CAIBase: each Action method checks
 * flags such as isDead and isStaggered, steers the NavMeshAgent and animator, and returns the
 * EAIActions value it picks next. Targets come from FindNewTarget, which scans nearby colliders
 * and weighs the player's noise, a view cone and line of sight. At night the noise thresholds are
 * half their daytime values, and speed and the first strike's damage rise by half. The fields
 * currentTarget, currentTargetVec and isAlarmed carry the choice between states, and TakeDamage,
 * ForceTarget and AlertEveryoneAround change them from outside the state methods. Attacks land
 * through a delayed coroutine that rechecks range, and death disables the collider and agent,
 * flags the object for destruction and rolls the loot table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class CAIWolf : CAIBase
{
    //Fields from GENERATION QUERIES
    [Header("Связь параметров в объекте синхронизации CWorldObjectBaseParameters и параметров CAISimple")]
    [Header("parameters.health - жизни AI(aiHealth применяется только для скейла хелсбара)")]
    [Header("parameters.type - тип модельки из набора graphicModels")]
    public GameObject[] graphicModels;

    //AI preferences
    public float attackDistance = 1f;
    /// <summary>
    /// Multiplied by 1.5 for strikes started in ActionWalk at night, so 20 becomes 30; the repeat
    /// strike in ActionAttack sends the plain value.
    /// </summary>
    public float attackDamage = 20f;
    /// <summary>
    /// Counts up in ActionEat and is reset to zero once it passes eatTime.
    /// </summary>
    float eatTimer = 0f;
    /// <summary>
    /// Copied into agent.speed, times 1.5 at night, so 2 becomes 3.
    /// </summary>
    public float moveSpeed = 2f;
    public float eatTime = 2f;
    public float viewDistance = 12f;
    /// <summary>
    /// Counts down by aiTickRate in ActionWalk; when it drops below zero the destination is
    /// reissued and the timer reloads from rebuildPathTime.
    /// </summary>
    private float rebuildPathTimer = 0f;
    public float rebuildPathTime = 2f;
    /// <summary>
    /// Read only by checkLinecast, which decides when a chased target is hidden behind something.
    /// </summary>
    public LayerMask collideMask;
    /// <summary>
    /// Read by both CheckCollisionsBetween methods to tell whether something stands between the
    /// wolf and its target or the player.
    /// </summary>
    public LayerMask targetBuildingsMask;
    /// <summary>
    /// Indexed by parameters.intVarible01; that index must be valid here before InitAwake and
    /// OnEnable read the Renderer of the chosen entry.
    /// </summary>
    public List<GameObject> graphicModelVariations;
    /// <summary>
    /// Point the wolf walks to while it has no target object, and the spot where the arrival checks
    /// in ActionWalk measure distance. For a chase it holds the target's position from the moment
    /// the chase began and is not refreshed while walking.
    /// </summary>
    private Vector3 currentTargetVec = new Vector3();
    /// <summary>
    /// Null means no target; ActionWalk then steers toward currentTargetVec instead.
    /// </summary>
    private GameObject currentTarget;
    private bool isDead = false;
    private bool isStaggered = false;
    Vector3 floatingTextShift = new Vector3(0f, 3f, 0f);
    /// <summary>
    /// Sideways offset, turned by the wolf's rotation, added and subtracted at viewDistance ahead
    /// to form the narrow sight triangle; ViewConeWide does the same for the wide one.
    /// </summary>
    public Vector3 ViewConeSmall = new Vector3();
    public Vector3 ViewConeWide = new Vector3();
    /// <summary>
    /// Each entry's item field is filled in InitAwake from its itemID, and DropLoot reads it.
    /// </summary>
    public List<CAILootTable> lootTable;
    public bool randomSkinOnAwake = false;
    public bool canRoam = false;
    /// <summary>
    /// Reload value for _roamtimer; after the countdown passes zero the wolf runs the roam search.
    /// </summary>
    public float roamtimer;
    private float _roamtimer = 0f;
    /// <summary>
    /// Number of blocked line checks tolerated before ActionWalk drops its target; zero or less
    /// turns the check off.
    /// </summary>
    public int looseAfterChecksCount = 10;
    /// <summary>
    /// Working counter for looseAfterChecksCount; it is reset whenever FindNewTarget picks a target
    /// through most of its branches.
    /// </summary>
    private int _looseAfterChecksCount = 10;
    /// <summary>
    /// When true, ActionWalk never runs the blocked-line check that would drop the target.
    /// </summary>
    public bool neverLooseTarget = false;

    //Additional ai parameters
    float actionTimer = 0f;
    /// <summary>
    /// A hit whose damage reaches this value plays bloodParticleSystem, if one is set.
    /// </summary>
    public float aiBloodStartsAt = 10f;
    /// <summary>
    /// A hit whose damage reaches this value staggers the wolf for damage / 70 seconds of ticks.
    /// </summary>
    public float aiStaggerStartsAt = 10f;
    public ParticleSystem bloodParticleSystem;
    public Color floatingTextColorHealth;
    /// <summary>
    /// Texture of the model variation chosen when InitAwake ran; DamageColorBlink and OnEnable
    /// write it back after blanking or switching the skin.
    /// </summary>
    Texture modelTex;
    Vector3 targetVector;
    Vector3 onEnablePosition = new Vector3(0f,0f,0f); //Useful for roaming

    // SoundUnits setup
    [FMODUnity.EventRef]
    public string FMODEvent_Zombie_TakeDamage;
    /// <summary>
    /// Sound instances created in InitAwake from the event paths above and released in OnDestroy.
    /// </summary>
    FMOD.Studio.EventInstance FMODEventInstance_Zombie_TakeDamage;
    [FMODUnity.EventRef]
    public string FMODEvent_Zombie_Roam;
    FMOD.Studio.EventInstance FMODEventInstance_Zombie_Roam;
    [FMODUnity.EventRef]
    public string FMODEvent_Zombie_Attack;
    FMOD.Studio.EventInstance FMODEventInstance_Zombie_Attack;

    /// <summary>
    /// Shown while staggered; ActionAttack, ActionStagger, CheckHealth and OnEnable hide it.
    /// </summary>
    public GameObject stunStatusObject;

    /// <summary>
    /// Bits for the Building, Attackable and PickableItems layers, set in InitAwake; only colliders
    /// on these layers are seen by FindNewTarget and AlertEveryoneAround.
    /// </summary>
    int buildingLayerMask = 0;

    //Methods
    //Method 'INIT' call on first frame of world object AI spawn
    protected override void InitAwake()
    {
        // One-time setup: moves the wolf onto the NavMesh, records its home point, caches the
        // manager and texture, builds the layer mask and sound instances, and resolves loot items.
        base.InitAwake();

        onEnablePosition = transform.position;

        NavMeshHit hit;
        // Searches up to 500 units for a point in the "walkable" area; the agent is enabled only
        // if one is found.
        if (NavMesh.SamplePosition(gameObject.transform.position, out hit, 500f, (1 << NavMesh.GetAreaFromName("walkable"))))
        {
            gameObject.transform.position = hit.position;
            agent.enabled = true;
        }

        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        // Requires parameters.intVarible01 to index an existing variation with a Renderer.
        modelTex = graphicModelVariations[parameters.intVarible01].GetComponent<Renderer>().material.mainTexture;
        isAlarmed = false;
        _roamtimer = roamtimer;
        agent.speed = moveSpeed;
        buildingLayerMask = 1 << LayerMask.NameToLayer("Building") | 1 << LayerMask.NameToLayer("Attackable") | 1 << LayerMask.NameToLayer("PickableItems");

        // FMOD
        FMODEventInstance_Zombie_TakeDamage = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Zombie_TakeDamage);
        // Each instance is created once and restarted on every play, so a sound that is already
        // playing restarts instead of overlapping.
        FMODEventInstance_Zombie_Roam = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Zombie_Roam);
        FMODEventInstance_Zombie_Attack = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Zombie_Attack);

        // Copies each catalog item into a new BIItem so that the table entry owns its own item for
        // DropLoot.
        foreach (CAILootTable item in lootTable)
        {
            BIItem equip = new BIItem();
            equip.CopyValuesFrom(gameManager.objectsCollection.GetItemById(item.itemID));
            item.item = equip;
        }
    }
    
    /// <summary>
    /// Picks what to do while standing: death or stagger win first, then a 30-unit target search,
    /// then, once the roam timer has expired, a 20-unit search that also accepts items and
    /// creatures, and finally a random roam.
    /// </summary>
    protected override EAIActions ActionIdle()
    {
        if (isDead)
        {
            return EAIActions.death;
        }
        else if (isStaggered) {
            return EAIActions.stagger;
        }
        else
        {
            // Turns the agent back on, since OnDisable and CheckHealth switch it off.
            if (!agent.enabled) {
                agent.enabled = true;
            }

            // Without a NavMesh position SetDestination cannot be used, so the wolf keeps idling.
            if (!agent.isOnNavMesh)
            {
                return EAIActions.idle;
            }

            // The roam timer runs only for wolves allowed to roam; others wait here until a target
            // appears.
            if (canRoam) {
                _roamtimer -= aiTickRate;
            }

            //Find next target maybe?
            if (FindNewTarget(30f))
            {
                //Detected new target, attack it
                //We need to move towards it
                agent.isStopped = false;
                animController.SetBool("IsMoving", true);
                animController.SetFloat("MoveSpeed", 0.5f);
                // Snapshot of where the chase starts; ActionWalk's arrival checks measure against
                // this point.
                currentTargetVec = currentTarget.transform.position;
                if (gameManager.dayNightCycle.IsNight()) {
                    agent.speed = moveSpeed * 1.5f;
                }
                else {
                    agent.speed = moveSpeed;
                }

                targetVector = currentTarget.transform.position - transform.position;
                targetVector.Normalize();

                // The destination lies 2.5 units short of the target on the line from the wolf: a
                // target 10 units ahead gives a point 7.5 units ahead, and a target 1 unit ahead
                // gives a point 1.5 units behind the wolf.
                agent.SetDestination(currentTarget.transform.position - targetVector * 2.5f);

                return EAIActions.walk;
            }
            else if (canRoam && _roamtimer < 0f)
            {
                // Passing anyTarget lets pickable items and creatures in range be chosen at random
                // when no player or NPC qualifies.
                if (FindNewTarget(20f, false, true))
                {
                    //Detected new target the hard way too
                    //We need to move towards it
                    agent.isStopped = false;
                    animController.SetBool("IsMoving", true);
                    animController.SetFloat("MoveSpeed", 0.5f);
                    currentTargetVec = currentTarget.transform.position;
                    if (gameManager.dayNightCycle.IsNight())
                    {
                        agent.speed = moveSpeed * 1.5f;
                    }
                    else
                    {
                        agent.speed = moveSpeed;
                    }

                    targetVector = currentTarget.transform.position - transform.position;
                    targetVector.Normalize();

                    agent.SetDestination(currentTarget.transform.position - targetVector * 2.5f);

                    return EAIActions.walk;
                }
                else
                {
                    //Roam a bit
                    _roamtimer = roamtimer;

                    // The roam call only sounds while the wolf is calm.
                    if (!isAlarmed) {
                        FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
                        FMODEventInstance_Zombie_Roam.start();
                    }

                    agent.isStopped = false;
                    animController.SetBool("IsMoving", true);
                    animController.SetFloat("MoveSpeed", 0.5f);
                    // Roam point within 8 units on x and z of where the wolf was enabled, lifted 1
                    // unit; an example is (3, 1, -5) added to the home point.
                    currentTargetVec = onEnablePosition + new Vector3(Random.Range(-8f, 8f), 1f, Random.Range(-8f, 8f));
                    if (gameManager.dayNightCycle.IsNight())
                    {
                        agent.speed = moveSpeed * 1.5f;
                    }
                    else
                    {
                        agent.speed = moveSpeed;
                    }

                    targetVector = currentTargetVec - transform.position;
                    targetVector.Normalize();

                    agent.SetDestination(currentTargetVec - targetVector * 2.5f);

                    return EAIActions.walk;
                }
            }
            else {
                //No new targets at all
                return EAIActions.idle;
            }
        }
    }

    /// <summary>
    /// Runs while moving and checks, in order: death, stagger, a possible attack or eat, losing a
    /// hidden target, a broken path, a stalled agent, the rebuild timer, an unreachable player, and
    /// arrival.
    /// </summary>
    protected override EAIActions ActionWalk()
    {
        // Decremented before any early return, so the timer keeps running while other branches
        // take over.
        rebuildPathTimer -= aiTickRate;
        animController.SetFloat("MoveSpeed", agent.velocity.magnitude);

        if (isDead)
        {
            return EAIActions.death;
        }
        else if (isStaggered)
        {
            return EAIActions.stagger;
        }
        else if (CanAttackTarget()) {
            //We can attack, a valid target is in front of us, and is close enough
            if (currentTarget.tag == "PickableItem") {
                //Eat like an animal
                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0f);
                // Eating faces the item on the wolf's own height so the model does not tilt.
                Vector3 itemPosition = currentTarget.transform.position;
                itemPosition.y = transform.position.y;
                transform.LookAt(itemPosition);
                animController.SetBool("Eat", true);
                return EAIActions.eat;
            }

            // Stopping the agent keeps the wolf in place during the 0.5-second windup in
            // SendDamage.
            agent.isStopped = true;
            animController.SetTrigger("Attack");
            animController.SetBool("IsMoving", false);
            animController.SetFloat("MoveSpeed", 0f);
            Vector3 targetPosition = currentTarget.transform.position;
            targetPosition.y = transform.position.y;
            transform.LookAt(targetPosition);
            // Night strikes deal 1.5 times attackDamage.
            if (gameManager.dayNightCycle.IsNight()) {
                StartCoroutine(SendDamage(attackDamage * 1.5f));
            }
            else {
                StartCoroutine(SendDamage(attackDamage));
            }

            return EAIActions.attack;
        }
        else if (!neverLooseTarget && looseAfterChecksCount > 0 && currentTarget != null && checkLinecast(transform.position, currentTarget.transform.position)) {
            //We are currently moving to attack a valid target, but it is behind the barrier
            _looseAfterChecksCount -= 1;
            // With looseAfterChecksCount 10 and a fresh counter, the tenth blocked check brings it
            // to 0 and the eleventh to -1, which drops the target.
            if (_looseAfterChecksCount < 0)
            {
                //No way, reset
                if (isAlarmed) {
                    // EnemyDespotted is called only if this wolf had called EnemySpotted by
                    // becoming alarmed.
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
                animController.SetFloat("MoveSpeed", 0f);
                return EAIActions.idle;
            }
        }

        //check if pathStatus is partial, which means the target is fucked, just find a new one , this is how to stop it at least? : https://docs.unity3d.com/ScriptReference/AI.NavMeshAgent-pathStatus.html
        if (agent.pathStatus == NavMeshPathStatus.PathPartial || agent.pathStatus == NavMeshPathStatus.PathInvalid || agent.enabled == false)
        {
            // Re-enables the agent so the search and SetDestination below can use it.
            agent.enabled = true;
            //Find new target
            if (FindNewTarget(5f, true))
            {
                //detected new target, attack it

                //we need to move towards it
                if (agent.isActiveAndEnabled)
                {
                    agent.isStopped = false;
                }
                animController.SetBool("IsMoving", true);
                animController.SetFloat("MoveSpeed", 0.5f);
                if (gameManager.dayNightCycle.IsNight())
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

                    agent.SetDestination(currentTarget.transform.position - targetVector * 2.5f);
                }

                return EAIActions.walk;
            }
            else
            {
                return EAIActions.idle;
            }
        }

        // A moving agent only needs its animation updated; the branches below handle an agent that
        // has stalled.
        if (agent.velocity.magnitude > 0.02f)
        {
            animController.SetFloat("MoveSpeed", agent.velocity.magnitude);
            animController.SetBool("IsMoving", true);
        }
        else if (currentTarget == null)
        {
            // With no target object the wolf keeps heading for its stored point.
            Vector3 targetPosition = currentTargetVec;
            targetPosition.y = transform.position.y;
            agent.SetDestination(currentTargetVec);
        }
        else
        {
            Vector3 targetPosition = currentTarget.transform.position;
            targetPosition.y = transform.position.y;

            targetVector = currentTarget.transform.position - transform.position;
            targetVector.Normalize();

            agent.SetDestination(currentTarget.transform.position - targetVector * 2.5f);

            // Setting zero instead of reloading means the next call's decrement takes the timer
            // below zero and reissues the destination once more.
            rebuildPathTimer = 0f;
        }

        // Reissues the path every rebuildPathTime so that a moving target is followed.
        if (rebuildPathTimer < 0f)
        {
            rebuildPathTimer = rebuildPathTime;
            if (currentTarget == null)
            {
                agent.SetDestination(currentTargetVec);
            }
            else
            {
                targetVector = currentTarget.transform.position - transform.position;
                targetVector.Normalize();

                agent.SetDestination(currentTarget.transform.position - targetVector * 2.5f);
            }
        }

        // Near the chase's starting point with the player as target but behind an obstacle: the
        // wolf looks for a building within 5 units to attack instead.
        if (Vector3.Distance(currentTargetVec, transform.position) < attackDistance && currentTarget == player && CheckCollisionsBetweenPlayer())
        {
            //Find new target becase we can't reach the player
            if (FindNewTarget(5f, true))
            {
                //detected new target, attack it

                //we need to move towards it
                if (agent.isActiveAndEnabled)
                {
                    agent.isStopped = false;
                }
                animController.SetBool("IsMoving", true);
                animController.SetFloat("MoveSpeed", 0.5f);
                if (gameManager.dayNightCycle.IsNight())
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

                    agent.SetDestination(currentTarget.transform.position - targetVector * 2.5f);
                }
                return EAIActions.walk;
            }
            else
            {
                agent.isStopped = true;
                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0f);
                return EAIActions.idle;
            }
        }

        // Stops at the stored point, or when the agent reports no distance left.
        if ((Vector3.Distance(currentTargetVec, transform.position)) < attackDistance || agent.remainingDistance == 0f)
        {
            agent.isStopped = true;
            animController.SetBool("IsMoving", false);
            animController.SetFloat("MoveSpeed", 0f);
            return EAIActions.idle;
        }

        return EAIActions.walk;
    }

    /// <summary>
    /// Waits for the attack animation to return to an "idle"-tagged state, then strikes again if
    /// the target is still valid and in range, always at plain attackDamage.
    /// </summary>
    protected override EAIActions ActionAttack()
    {
        if (isDead)
        {
            return EAIActions.death;
        }
        else if (isStaggered)
        {
            return EAIActions.stagger;
        }
        else
        {
            // Hides the stun marker in case stagger ended while it was still shown.
            stunStatusObject.SetActive(false);

            if (animController.GetCurrentAnimatorStateInfo(0).IsTag("idle")) {
                //attack animation over
                if (CanAttackTarget())
                {
                    agent.isStopped = true;
                    animController.SetTrigger("Attack");
                    animController.SetBool("IsMoving", false);
                    animController.SetFloat("MoveSpeed", 0f);
                    Vector3 targetPosition = currentTarget.transform.position;
                    targetPosition.y = transform.position.y;
                    transform.LookAt(targetPosition);
                    // The new strike's damage lands through SendDamage even though idle is
                    // returned right after.
                    StartCoroutine(SendDamage(attackDamage));

                    return EAIActions.idle;
                }

                //can't attack, idle
                return EAIActions.idle;
            }

            return EAIActions.attack;
        }
    }

    /// <summary>
    /// Stays dead unless health has been raised above zero again.
    /// </summary>
    protected override EAIActions ActionDeath()
    {
        if (parameters.health > 0f)
        {
            //Little miracle
            return EAIActions.idle;
        }
        return EAIActions.death;
    }

    /// <summary>
    /// Staggered for the time TakeDamage put in actionTimer: a 35-damage hit gives 0.5, spent by
    /// aiTickRate per call.
    /// </summary>
    protected override EAIActions ActionStagger()
    {
        if (actionTimer < 0f)
        {
            //Uhh okay maybe not
            isStaggered = false;
            stunStatusObject.SetActive(false);
            return EAIActions.idle;
        }
        actionTimer -= aiTickRate;
        return EAIActions.stagger;
    }

    /// <summary>
    /// Plays the eat animation until eatTimer passes eatTime, then clears the target and keeps the
    /// wolf where it is.
    /// </summary>
    protected override EAIActions ActionEat()
    {
        // eatTimer goes up by aiTickRate per call, so eating lasts about eatTime seconds.
        eatTimer += aiTickRate;
        if (eatTimer > eatTime)
        {
            eatTimer = 0f;
            animController.SetBool("Eat", false);
            currentTarget = null;
            currentTargetVec = transform.position;
            return EAIActions.idle;
        }
        return EAIActions.eat;
    }

    /// <param Description="Sends raycast in direction of target. Returns false if found any objects. Returns true is sees target building or nothing yet"> </param>
    private bool CanAttackTarget()
    {
        // Returns true only for a present target that is alive, not hidden, and closer than
        // attackDistance.
        if (currentTarget == null) {
            return false;
        }

        // A target that carries CAIBase with health at or below zero is dropped, so a dead
        // creature is not attacked again.
        CAIBase currentTargetAI = currentTarget.GetComponent<CAIBase>();
        if (currentTargetAI && currentTargetAI.parameters.health <= 0f) {
            currentTarget = null;
            return false;
        }

        if (CheckCollisionsBetweenTarget()) {
            return false;
        }

        if (Vector3.Distance(currentTarget.transform.position, transform.position) < attackDistance)
        {
            return true;
        }

        return false;
    }

    /// <param Description="Linecast between ai and curent target returns true if something is in the way"> </param>
    public bool CheckCollisionsBetweenTarget()
    {
        // True when the target's layer bit is already inside buildingLayerMask; such targets skip
        // the linecast and count as unobstructed.
        if (buildingLayerMask == (buildingLayerMask | (1 << currentTarget.layer))) {
            return false;
        }

        RaycastHit hit;

        // Cast between points 1 unit above both ends, ignoring triggers; any hit on
        // targetBuildingsMask counts as blocked.
        return Physics.Linecast(currentTarget.transform.position + Vector3.up * 1F, transform.position + Vector3.up * 1F, out hit, targetBuildingsMask, QueryTriggerInteraction.Ignore);
    }

    /// <param Description="Linecast between ai and player returns true if something is in the way"> </param>
    public bool CheckCollisionsBetweenPlayer()
    {
        // Without a player nothing can block the view, so false is returned.
        if (!player) {
            return false;
        }

        RaycastHit hit;

        // The sight mask, as for other targets; the building mask holds the wolf's own body.
        return Physics.Linecast(player.transform.position + Vector3.up * 1F, transform.position + Vector3.up * 1F, out hit, targetBuildingsMask, QueryTriggerInteraction.Ignore);
    }

    /// <param Description="Looks for target objects in range"> </param>
    /// <param Description="If found target sets it as active target and returns true"> </param>
    /// <param Description="Otherwise returns false"> </param>
    private bool FindNewTarget(float range, bool onlyBuildings = false, bool anyTarget = false)
    {
        // Kept so that the building search can skip the building the wolf was already after.
        GameObject previousTarget = currentTarget;
        // The physics query itself filters by buildingLayerMask, so Player, NPC or Creature tags
        // are seen only on objects placed on those layers.
        Collider[] cols = Physics.OverlapSphere(transform.position, range, buildingLayerMask);
        // Zero means no building has been chosen yet in this call.
        float closest = 0f;
        // The weight is 1 at night and 2 by day, so the noise thresholds 3, 5 and 20 become 6, 10
        // and 40 in daylight.
        int _noiseLevelWeight = 1;

        if (!gameManager.dayNightCycle.IsNight())
        {
            _noiseLevelWeight = 2;
        }

        for (int i = 0; i < cols.Length; i++)
        {
            // Skips the wolf's own collider when it lies on one of the masked layers.
            if (cols[i].gameObject == gameObject)
            {
                continue;
            }

            if (!onlyBuildings && cols[i].tag == "Player")
            {
                // Player checks run in order, and the first that passes wins: already alarmed or
                // within a radius equal to the noise level; small cone with clear sight, noise
                // above 3 times the weight and speed at most 5; wide cone with clear sight and
                // noise above 5 times the weight; noise above 20 times the weight; or closer than
                // 1.5 units. Example: noise 8 and the player 6 units away gives a chase at once.
                if (isAlarmed || DistanceToPlayer() < playerInteraction.noiseLevel)
                {
                    if (!isAlarmed) {
                        FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
                        FMODEventInstance_Zombie_Roam.start();
                    }

                    if (!isAlarmed) {
                        gameManager.dayNightCycle.EnemySpotted();
                    }

                    //Noise in da' rear, get em'
                    isAlarmed = true;
                    currentTarget = cols[i].gameObject;
                    return true;
                }
                else if (!CheckCollisionsBetweenPlayer() && playerInteraction.noiseLevel > 3 * _noiseLevelWeight && playerInteraction.moveSpeedCurrent <= 5f && CheckIfObjectIsInViewCone(false, cols[i].gameObject))
                {
                    if (!isAlarmed)
                    {
                        FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
                        FMODEventInstance_Zombie_Roam.start();
                    }

                    if (!isAlarmed)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }

                    //Noise in da' main eye, lol. Also corpse and main eye hearing can be different
                    isAlarmed = true;
                    currentTarget = cols[i].gameObject;
                    // A fresh sighting restores the full tolerance for blocked checks.
                    _looseAfterChecksCount = looseAfterChecksCount;
                    return true;
                }
                else if (!CheckCollisionsBetweenPlayer() && playerInteraction.noiseLevel > 5 * _noiseLevelWeight && CheckIfObjectIsInViewCone(true, cols[i].gameObject))
                {
                    if (!isAlarmed)
                    {
                        FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
                        FMODEventInstance_Zombie_Roam.start();
                    }

                    if (!isAlarmed)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }

                    //He can see, and he will find you
                    isAlarmed = true;
                    currentTarget = cols[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;
                    return true;
                }
                else if (playerInteraction.noiseLevel > 20 * _noiseLevelWeight)
                {
                    if (!isAlarmed)
                    {
                        FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
                        FMODEventInstance_Zombie_Roam.start();
                    }

                    if (!isAlarmed)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }

                    //He can see, and he will find you
                    isAlarmed = true;
                    currentTarget = cols[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;
                    return true;
                }
                else if (DistanceToPlayer() < 1.5f)
                {
                    if (!isAlarmed)
                    {
                        FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
                        FMODEventInstance_Zombie_Roam.start();
                    }

                    if (!isAlarmed)
                    {
                        gameManager.dayNightCycle.EnemySpotted();
                    }

                    //Awhm ya mum' face - ya read me
                    isAlarmed = true;
                    currentTarget = cols[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;
                    return true;
                }
            }
            else if (onlyBuildings && cols[i].tag == "BuildableItem")
            {
                // Keeps the nearest building seen so far; the sentinel zero lets the first one in.
                if (closest == 0f || Vector3.Distance(cols[i].transform.position, transform.position) < closest)
                {
                    // Skipping the previous target makes a failed path switch to another building;
                    // if none is found, the previous one stays and can still be returned by the
                    // final check.
                    if (previousTarget != cols[i].gameObject)
                    {
                        currentTarget = cols[i].gameObject;
                        closest = Vector3.Distance(cols[i].transform.position, transform.position);
                    }
                }
            }
            else if (cols[i].tag == "NPC" || (cols[i].tag == "AgressiveNPC" && (isAlarmed || CheckIfObjectIsInViewCone(true, cols[i].gameObject))))
            {
                // Objects carrying CAIWolf are skipped, so NPC-tagged wolves are not attacked by
                // this wolf.
                CAIWolf AIAggroTarget = cols[i].gameObject.GetComponent<CAIWolf>();
                if (!AIAggroTarget)
                {
                    currentTarget = cols[i].gameObject;
                    _looseAfterChecksCount = looseAfterChecksCount;
                    FMODEventInstance_Zombie_Roam.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
                    FMODEventInstance_Zombie_Roam.start();
                    return true;
                }
            }
        }

        if (anyTarget)
        {
            for (int i = 0; i < cols.Length; i++)
            {
                // Every collider gets its own one-in-five roll, so a lone pickable item is chosen
                // on about 20 percent of calls, and the first collider to pass ends the search.
                if (!onlyBuildings && Random.Range(0, 5) == 0 && cols[i].tag == "PickableItem")
                {
                    currentTarget = cols[i].gameObject;
                    return true;
                }
                else if (!onlyBuildings && Random.Range(0, 5) == 0 && cols[i].tag == "Creature")
                {
                    currentTarget = cols[i].gameObject;
                    return true;
                }
            }
        }

        // Also true when nothing new was found but the previous target is still active, so callers
        // keep chasing it.
        if (currentTarget != null && currentTarget.activeInHierarchy)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same-side test: the cross products of the edge with both points face the same way; a zero
    /// product counts as the same side.
    /// </summary>
    bool TriangleSameSide(Vector3 p1, Vector3 p2, Vector3 a, Vector3 b)
    {
        Vector3 cp1 = Vector3.Cross(b - a, p1 - a);
        Vector3 cp2 = Vector3.Cross(b - a, p2 - a);
        // The test uses >= 0, so points on an edge count as inside.
        if (Vector3.Dot(cp1, cp2) >= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A point is inside when, for every edge, it lies on the same side as the opposite corner.
    /// </summary>
    bool PointInTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
    {
        if (TriangleSameSide(p, a, b, c) && TriangleSameSide(p, b, a, c) && TriangleSameSide(p, c, a, b))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Assumes player is set; it is read without a null check.
    /// </summary>
    float DistanceToPlayer()
    {
        return Vector3.Distance(transform.position, player.transform.position);
    }

    /// <summary>
    /// The triangle has its apex at the wolf and its far corners viewDistance ahead, shifted by the
    /// rotated cone offset: viewDistance 12 and offset (6, 0, 0) give corners 12 ahead and 6 to
    /// each side.
    /// </summary>
    bool CheckIfObjectIsInViewCone(bool isWide, GameObject obj)
    {
        if (isWide)
        {
            if (PointInTriangle(obj.transform.position, transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide,
                transform.position + transform.forward * viewDistance - transform.rotation * ViewConeWide))
            {
                return true;
            }
        }
        else
        {
            if (PointInTriangle(obj.transform.position, transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall,
                transform.position + transform.forward * viewDistance - transform.rotation * ViewConeSmall))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Editor-only lines: green to the living wolf's target, plus the outlines of both sight
    /// triangles.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (currentTarget && parameters.health > 0)
        {
            Debug.DrawLine(transform.position + Vector3.up * 1F, currentTarget.transform.position + Vector3.up * 1F, Color.green);
        }
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeSmall);
        Debug.DrawLine(transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall);

        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeWide);
        Debug.DrawLine(transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide);
    }

    /// <summary>
    /// The hit lands 0.5 seconds after the attack begins: sound at 0.4, damage at 0.5.
    /// </summary>
    IEnumerator SendDamage(float damage)
    {
        // A wolf that died during the wait plays no sound and deals no damage.
        yield return new WaitForSeconds(0.4f);
        if (isDead == false)
        {
            // SoundUnits: Play leg scramble of choice
            FMODEventInstance_Zombie_Attack.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
            FMODEventInstance_Zombie_Attack.start();

            yield return new WaitForSeconds(0.1f);

            // Rechecked after the windup, so a target that moved out of range or a stagger in the
            // meantime cancels the hit.
            if (currentTarget != null && isStaggered == false && Vector3.Distance(currentTarget.transform.position, transform.position) < attackDistance)
            {
                // SendMessage calls any TakeDamage method on the target's components, whatever
                // their type.
                currentTarget.SendMessage("TakeDamage", new CDamage(damage, gameObject));
            }
        }
    }

    /// <summary>
    /// Returns true when something on collideMask lies on the line between the two points; pairs
    /// closer than 5 units always return false.
    /// </summary>
    bool checkLinecast(Vector3 from, Vector3 to)
    {
        if (Vector3.Distance(from, to) < 5f) {
            return false;
        }

        // Points from the target back toward the wolf; it is used to trim 1.5 units off each end.
        Vector3 normalizedVector = from - to;
        normalizedVector.Normalize();

        Debug.DrawLine(from - normalizedVector * 1.5f, to + normalizedVector * 1.5f, Color.red);

        RaycastHit hit;
        // From (0,0,0) to (10,0,0) the cast runs from 1.5 to 8.5 on x, so the colliders at each
        // end are kept out of it.
        if (Physics.Linecast(from - normalizedVector * 1.5f, to + normalizedVector * 1.5f, out hit, collideMask, QueryTriggerInteraction.Ignore))
        {
            Debug.Log(hit.collider.name);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Drop Loot from drop table
    /// </summary>
    public void DropLoot()
    {
        // Each entry rolls separately, so several items can drop from one death.
        foreach (CAILootTable item in lootTable)
        {
            // dropChance is read as a percent: 25 drops on about a quarter of deaths.
            if (Random.Range(0f, 100f) < item.dropChance)
            {
                GameObject go = Instantiate(item.item.worldRepresentationPrefab, null);
                // Spawned 1 unit up with up to half a unit of sideways scatter.
                go.transform.position = transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 1f, Random.Range(-0.5f, 0.5f));
                Debug.Log("Drop: " + item.item.name);
            }
        }
    }

    /// <summary>
    /// Receive Damage from an object that have CDamage class type
    /// Result of this method is changing value in an ai parameters class
    /// </summary>
    public void TakeDamage(CDamage damage)
    {
        // Further hits after death are ignored, so loot and despotting happen once.
        if (isDead) {
            return;
        }

        try
        {
            // SoundUnits: Play damage
            FMODEventInstance_Zombie_TakeDamage.start();
        }
        catch (System.Exception)
        {

        }

        // Health can go below zero; CheckHealth treats any value at or below zero as death.
        parameters.health -= damage.damage;

        // Shows the health bar only for hits from the player, using the remaining and default
        // health.
        if (damage.sender != null && damage.sender == player) {
            //Check who's an authorative, create the enemy health bar
            gameManager.enemyHealthBarShower.ShowEnemy(enemyName, parameters.health, defaultHealth);
        }

        try {
            FloatingTextController.CreateFloatingText(("- " + damage.damage.ToString() + " hp"), transform, floatingTextShift, floatingTextColorHealth);
        }
        catch (System.Exception) {
            
        }

        // Hits from the player or NPCs alarm the wolf; the attacker becomes its target unless it
        // is in the middle of an attack.
        if (damage.sender != null) {
            if (damage.sender == player || damage.sender.tag == "NPC" || damage.sender.tag == "AgressiveNPC")
            {
                //Don't switch attack targets, but spot the hostile entity
                if (currentAction != EAIActions.attack) {
                    currentTarget = damage.sender;
                    currentTargetVec = damage.sender.transform.position;
                }
                isAlarmed = true;
            }
        }        
        
        // Blanks the texture for 0.1 seconds as a hit flash.
        StartCoroutine(DamageColorBlink());
        
        // CheckHealth returns false and sets the death state when health is at or below zero.
        if (CheckHealth())
        {
            if (damage.damage >= aiStaggerStartsAt)
            {
                animController.SetTrigger("Stagger");
                // A 70-damage hit staggers for one second of ticks.
                actionTimer = damage.damage / 70f;
                agent.isStopped = true;
                isStaggered = true;

                stunStatusObject.SetActive(true);

                animController.SetBool("IsMoving", false);
                animController.SetFloat("MoveSpeed", 0f);
            }

            // Each hit that does not kill also alarms every CAIBase on the masked layers within
            // twice viewDistance.
            AlertEveryoneAround();
            if (damage.damage >= aiBloodStartsAt)
            {
                //greater damage spawns blood particle system
                if (bloodParticleSystem)
                {
                    bloodParticleSystem.Play();
                }
            }
        }
        else
        {
            // A killed wolf always calls EnemyDespotted here, even if it was never alarmed.
            gameManager.dayNightCycle.EnemyDespotted();
            parameters.destroyNeeded = true;

            //Drop shit here
            DropLoot();
        }
        
    }

    /// <summary>
    /// Force target AI to follow and possibly attack 'obj'. This only works on the player. Makes the ai stop roaming around as well.
    /// </summary>
    public void ForceTarget(GameObject obj)
    {
        // Objects not tagged "Player" are ignored.
        if (obj.tag == "Player")
        {
            canRoam = false;
            isAlarmed = true;
            isAlarmedAgainstPlayer = true;
            currentTarget = obj;
            currentTargetVec = obj.transform.position;
        }
    }

    public void AlertEveryoneAround()
    {
        // The radius is twice viewDistance: 24 with the default 12.
        Collider[] cols = Physics.OverlapSphere(transform.position, viewDistance * 2f, buildingLayerMask);

        for (int i = 0; i < cols.Length; i++)
        {
            CAIBase nearbyAI = cols[i].gameObject.GetComponent<CAIBase>();
            if (nearbyAI) {
                nearbyAI.isAlarmed = true;
            }
        }
    }

    /// <summary>
    /// Checks if current ai life is below 0, and returns false if so
    /// </summary>
    private bool CheckHealth()
    {
        // Death stops the stun marker, collider and agent at once; the trigger starts the death
        // animation.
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

    void OnDestroy()
    {
        // Releases the instances created in InitAwake.
        FMODEventInstance_Zombie_TakeDamage.release();
        FMODEventInstance_Zombie_Roam.release();
        FMODEventInstance_Zombie_Attack.release();
    }

    /// <summary>
    /// Disabling drops the alarm, and an alarmed, living wolf calls EnemyDespotted.
    /// </summary>
    public override void OnDisable()
    {
        base.OnDisable();

        // The agent is switched off here and turned on again by OnEnable or EnableDelay.
        agent.enabled = false;

        if (isAlarmed && parameters.health > 0f && gameManager.dayNightCycle) {
            gameManager.dayNightCycle.EnemyDespotted();
        }

        isAlarmed = false;
    }

    /// <summary>
    /// Readies a re-enabled wolf: puts it on the NavMesh, picks and shows a skin, and staggers the
    /// roam timer.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        NavMeshHit hit;
        // Repeats the NavMesh placement from InitAwake, since the object may be enabled at a new
        // spot.
        if (NavMesh.SamplePosition(gameObject.transform.position, out hit, 500f, (1 << NavMesh.GetAreaFromName("walkable"))))
        {
            gameObject.transform.position = hit.position;
            agent.enabled = true;
        }

        if (randomSkinOnAwake) {
            // Random.Range with int arguments excludes the upper bound, so any entry of
            // graphicModelVariations can be picked; a single variation always yields index 0.
            parameters.intVarible01 = Random.Range(0, graphicModelVariations.Count);
        }
        // Hides every variation and shows only the chosen one; an index out of range leaves the
        // models as they were.
        if (graphicModelVariations.Count > parameters.intVarible01) {
            foreach (GameObject item in graphicModelVariations)
            {
                item.SetActive(false);
            }
            graphicModelVariations[parameters.intVarible01].SetActive(true);
        }
        stunStatusObject.SetActive(false);
        // Puts back the texture saved in InitAwake, which also undoes a DamageColorBlink that was
        // stopped when the object was disabled.
        graphicModelVariations[parameters.intVarible01].GetComponent<Renderer>().material.mainTexture = modelTex;
        // After 2 seconds, a living wolf gets its collider and agent back.
        StartCoroutine(EnableDelay(2f));
        onEnablePosition = transform.position;
        // A random start between 0 and roamtimer keeps wolves enabled together from roaming in
        // step.
        _roamtimer = Random.Range(0f, roamtimer);

        // Armed wolves start alarmed.
        if (parameters.armed) {
            isAlarmed = true;
        }
    }

    /// <summary>
    /// The texture is set to null for 0.1 seconds, then modelTex is restored.
    /// </summary>
    IEnumerator DamageColorBlink()
    {
        graphicModelVariations[parameters.intVarible01].GetComponent<Renderer>().material.mainTexture = null;

        yield return new WaitForSeconds(0.1f);
        graphicModelVariations[parameters.intVarible01].GetComponent<Renderer>().material.mainTexture = modelTex;
    }

    /// <summary>
    /// Runs CheckHealth after the delay, so a wolf with no health left takes the death state
    /// instead of being re-enabled.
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
}
