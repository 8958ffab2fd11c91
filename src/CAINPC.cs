/*
 * Runs a non-player character as a state machine: ActionIdle, ActionWalk and ActionAttack each
 * return the EAIActions state for the next tick, and the timers they decrement by aiTickRate count
 * in those ticks. Idle and walk first test whether the current target is close and visible enough
 * to attack. Otherwise they scan for a player or a collider tagged "AgressiveNPC" to chase, and
 * failing that the NPC roams around its spawn point. Attacks run as coroutines guarded by
 * attackLock, so a new strike cannot begin until the wind-up and recovery waits end. TakeDamage
 * writes the same fields the scan reads (currentTarget, isAlarmed, isAlarmedAgainstPlayer), so
 * being hit turns the NPC against its attacker, while PhraseLock throttles speech lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Component = UnityEngine.Component;
using Random = UnityEngine.Random;

public class CAINPC : CAIBase
{
    [Header("Связь параметров в объекте синхронизации CWorldObjectBaseParameters и параметров CAISimple")]
    [Header("parameters.health - жизни AI(aiHealth применяется только для скейла хелсбара)")]
	
    [Header("Графика")]
    public GameObject graphicModel;
    public GameObject graphicMesh;
    public ZPlayerWeaponType weaponType;

    public LayerMask collideMask;
    public LayerMask targetMask;
    private Texture modelTex;
    public Color floatingTextColorHealth;
    /// <summary>
    /// Sideways offset, turned by the NPC's rotation, that is added to and subtracted from the
    /// point viewDistance ahead to give the far corners of the narrow view triangle used for
    /// spotting the player.
    /// </summary>
    public Vector3 ViewConeSmall;
    /// <summary>
    /// Same as ViewConeSmall, but for the wider triangle used against hostile NPCs.
    /// </summary>
    public Vector3 ViewConeWide;
    public bool canRoam;
    /// <summary>
    /// Reset value for _roamtimer. A roam starts once the countdown drops below zero, and the
    /// countdown only advances during idle ticks.
    /// </summary>
    public float roamtimer;
    private float _roamtimer;
    private float rebuildPathTimer;
    /// <summary>
    /// Walk goal: either a roam point or the target's position stored when the target was picked.
    /// </summary>
    private Vector3 currentTargetVec;
    private GameObject currentTarget;
    /// <summary>
    /// CAIBase of the target, or null when the target has none, in which case health checks on it
    /// are skipped.
    /// </summary>
    private CAIBase currentTargetAI;
    private bool isDead;
    private bool isStaggered;

    [Header("Общение")]
    public CSpeech speechController;
    public List<string> neutralPhrasesToSay;
    public List<string> agressivePhrasesToSay;
    /// <summary>
    /// Set for phrasesLockTimer seconds by PhraseLock; while it is set, no new speech line is
    /// shown.
    /// </summary>
    private bool phrasesLock;
    public GameObject questDialogueObject;

    [Header("Оружие")]
    public CGun gun; //Гун, если есть
    public GameObject defaultProjectile; //Префаб пульки
    public Vector3 attackHeight; //Смещения высоты начала атаки
    private bool attackLock; //Лок атаки
    /// <summary>
    /// Built in AfterAwake: melee hits search the "Attackable" layer, and line-of-sight tests are
    /// blocked by the "Obstacle" layer.
    /// </summary>
    private int attackLayerMask;
    private int buildingLayerMask;

    public Vector3 floatingTextShift = new Vector3(0, 3f, 0);
    
    [Header("Характеристики")]
    public float attackDistance = 1f;
    public float stopDistance = 1.5f;
    public float attackDamage = 20f;
    public float moveSpeed = 2f;
    public float viewDistance = 12f;
    public int looseAfterChecksCount = 10;
    private int _looseAfterChecksCount = 10;
    public float rebuildPathTime = 2f;
    /// <summary>
    /// Anchor for roaming, which picks points within 8 units of it on x and z. It is set in
    /// AfterAwake and overwritten only on the first OnEnable, so later re-enables keep the original
    /// point.
    /// </summary>
    private Vector3 onEnablePosition = new Vector3(0, 0, 0);
    private float phrasesLockTimer = 5f;
    
    
    public float attackRadius = 0.8f; //Радиус атаки
    public float attackTime = 0.5f; //Таймер пропуска анимации замаха
    public float attackDelay = 1f;
    private bool firstEnable = true;

    /// <summary>
    /// Caches the layer masks and the mesh's original texture, which DamageColorBlink restores
    /// after blanking it.
    /// </summary>
    public override void AfterAwake()
    {
        buildingLayerMask = LayerMask.GetMask("Obstacle");
        attackLayerMask = LayerMask.GetMask("Attackable");
        modelTex = graphicMesh.GetComponent<Renderer>().material.mainTexture;
        onEnablePosition = transform.position;
    }

    /// <summary>
    /// Draws both view triangles in the editor with the same corners that CheckIfObjectIsInViewCone
    /// tests, plus a green line to the target while alive.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (currentTarget && parameters.health > 0f)
            Debug.DrawLine(transform.position + Vector3.up * 1f, currentTarget.transform.position + Vector3.up * 1f, Color.green); //Зеленая линия - AI видит цель
        
        //Отладка радиуса обзора AI
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeSmall);
        Debug.DrawLine(transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeSmall);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide);
        Debug.DrawLine(transform.position, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeWide);
        Debug.DrawLine(transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeWide);
    }
    
    /// <summary>
    /// Checks run in priority order: death, stagger, waiting while off the navmesh or speaking,
    /// then attack, chase and finally roam.
    /// </summary>
    protected override EAIActions ActionIdle()
    {
        if (isDead)
            return EAIActions.death;
        
        if (isStaggered)
            return EAIActions.stagger;
        
        // Turns the agent back on if something disabled it; the navmesh check below still keeps
        // the NPC idle until it stands on a mesh.
        if (!agent.enabled)
            agent.enabled = true;

        if (!agent.isOnNavMesh)
        {
            return EAIActions.idle;
        }

        if (isSpeaking)
        {
            return EAIActions.idle;
        }
        // The roam countdown keeps falling past zero while a target or attack takes priority, and
        // it is reset only when a roam actually starts.
        if(canRoam)
            _roamtimer -= aiTickRate;
        // CheckIfCanAttack clears currentTarget when it fails, so FindNewTarget re-picks from
        // scratch whenever no attack is possible.
        if (CheckIfCanAttack())
            return EAIActions.attack;
        else if (FindNewTarget(10f))
        {
            // MoveSpeed 0.5 is only a starting value; ActionWalk overwrites it with the agent's
            // real speed on each tick.
            agent.isStopped = false;
            animController.SetBool("IsMoving",true);
            animController.SetFloat("MoveSpeed",0.5f);
            agent.SetDestination(currentTarget.transform.position);
            return EAIActions.walk;
        }
        else if (canRoam && _roamtimer < 0f)
        {
            _roamtimer = roamtimer;
            agent.isStopped = false;
            animController.SetBool("IsMoving",true);
            animController.SetFloat("MoveSpeed",0.5f);
            // Random point up to 8 units away on x and z, one unit above the anchor. For example,
            // anchor (10,0,5) with rolls 3 and -6 gives (13,1,-1).
            currentTargetVec = onEnablePosition +new Vector3(Random.Range(-8f, 8f),1,Random.Range(-8f, 8f));
            agent.SetDestination(currentTargetVec);
            return EAIActions.walk;
        }
        return EAIActions.idle;
    }

    /// <summary>
    /// On each tick: attack if possible; otherwise re-scan and re-target; otherwise fall back to
    /// idle on a bad path; otherwise keep moving, refresh the destination periodically and stop on
    /// arrival.
    /// </summary>
    protected override EAIActions ActionWalk()
    {
        if (isSpeaking)
        {
            return EAIActions.idle;
        }
        // Counts down in ticks; once it is below zero, the destination is issued again and the
        // timer is reset to rebuildPathTime.
        rebuildPathTimer -= aiTickRate;
        animController.SetFloat("MoveSpeed",agent.velocity.magnitude);
        
        if (isDead)
            return EAIActions.death;

        if (isStaggered)
            return EAIActions.stagger;

        if (CheckIfCanAttack())
        {
            agent.isStopped = true;
            animController.SetBool("IsMoving", false);
            animController.SetFloat("MoveSpeed", 0f);
            return EAIActions.attack;
        }
        else if (FindNewTarget(10f))
        {
            agent.isStopped = false;
            animController.SetBool("IsMoving",true);
            animController.SetFloat("MoveSpeed",0.5f);
            agent.SetDestination(currentTarget.transform.position);
            return EAIActions.walk;
        }
        else if (agent.pathStatus == NavMeshPathStatus.PathInvalid || agent.pathStatus == NavMeshPathStatus.PathPartial || !agent.enabled)
        {
            // An invalid or only partial path drops back to idle, which chooses a new goal on the
            // next tick.
            agent.enabled = true;
            return EAIActions.idle;
        }
        
        
        
        // While moving, the animation follows the real velocity; when stalled, the destination is
        // requested again.
        if (agent.velocity.magnitude > 0.02f)
        {
            animController.SetFloat("MoveSpeed",agent.velocity.magnitude);
            animController.SetBool("IsMoving", true);
        }
        else if (currentTarget == null)
        {
            animController.SetFloat("MoveSpeed", 0.2f);
            Vector3 pos = currentTargetVec;
            pos.y = transform.position.y;
            agent.SetDestination(currentTargetVec);
        }
        else
        {
            animController.SetFloat("MoveSpeed", 0.2f);
            Vector3 pos = currentTarget.transform.position;
            pos.y = transform.position.y;
            animController.SetBool("IsMoving", false);
            agent.SetDestination(currentTarget.transform.position);
            rebuildPathTimer = 0f;
        }
        
        
        
        // Periodic re-path guards against an agent whose path has gone stale without being flagged
        // invalid.
        if (rebuildPathTimer < 0f)
        {
            rebuildPathTimer = rebuildPathTime;
            if (currentTarget == null)
            {
                agent.SetDestination(currentTargetVec);
            }
            else
            {
                agent.SetDestination(currentTarget.transform.position);
                
            }
                
        }

        // This point is reached only after FindNewTarget found nothing and cleared the target, so
        // arrival is measured against the roam point in currentTargetVec. A remainingDistance of 0
        // also ends the walk.
        if (Vector3.Distance(currentTargetVec, transform.position) < stopDistance ||
            agent.remainingDistance == 0f)
        {
            agent.isStopped = true;
            animController.SetBool("IsMoving", false);
            animController.SetFloat("MoveSpeed", 0f);
            return EAIActions.idle;
        }

        return EAIActions.walk;
    }

    /// <summary>
    /// Starts at most one attack coroutine and always returns idle, so the next idle tick re-checks
    /// range and sight before another attack. attackLock keeps repeated entries from stacking
    /// strikes.
    /// </summary>
    protected override EAIActions ActionAttack()
    {
        if (isSpeaking)
        {
            return EAIActions.idle;
        }
        // Random.Range with int bounds excludes the upper one, so any index it returns is valid
        // for a non-empty list.
        if (!phrasesLock)
        {
            StartCoroutine(PhraseLock());
            speechController.ShowText(agressivePhrasesToSay[Random.Range(0, agressivePhrasesToSay.Count)], false);
        }
        
        // Only gunsimple with an assigned gun fires, and only none strikes in melee; any other
        // weapon type returns without attacking.
        if (weaponType == ZPlayerWeaponType.gunsimple && gun)
        {
            if (currentTargetAI && currentTargetAI.parameters.health <= 0f)
            {
                return EAIActions.idle;
            }
            
            if (!attackLock)
                StartCoroutine(ExecuteAttackProjectile());
        }
        else if (weaponType == ZPlayerWeaponType.none)
        {
            if (currentTargetAI && currentTargetAI.parameters.health <= 0f)
            {
                return EAIActions.idle;
            }
            
            if (!attackLock)
                StartCoroutine(ExecuteAttackMelee());
        }
        
        return EAIActions.idle;
    }

    /// <summary>
    /// Faces the target, waits attackTime for the swing, then hits every Attackable collider within
    /// attackRadius of a point two units ahead of graphicModel, shifted by attackHeight. The lock
    /// is released only after a further attackDelay, so one strike takes 1.5 s with the defaults
    /// (0.5 + 1).
    /// </summary>
    IEnumerator ExecuteAttackMelee()
    {
        attackLock = true;
        
        animController.SetInteger("AttackType", 1);
        animController.SetTrigger("Attack");
        
        Vector3 targetPosition = currentTarget.transform.position;
        // Flattening y keeps LookAt from tilting the NPC up or down.
        targetPosition.y = transform.position.y;
        transform.LookAt(targetPosition);

        yield return new WaitForSeconds(attackTime);

        Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position + attackHeight + graphicModel.transform.forward * 2f, attackRadius, attackLayerMask);
        
        foreach (Collider co in allOverlappingColliders)
        {
            // SendMessage invokes a TakeDamage method on the hit object's components. The damage
            // is rounded first, so 20.6 becomes 21.
            co.SendMessage("TakeDamage",
                new CDamage(Mathf.RoundToInt(attackDamage), gameObject));
        }

        yield return new WaitForSeconds(attackDelay);

        attackLock = false;
    }

    /// <summary>
    /// Same timing and lock as the melee strike, but after the wind-up it plays the gun's shot and
    /// spawns defaultProjectile at the gun's bullet position.
    /// </summary>
    IEnumerator ExecuteAttackProjectile()
    {
        attackLock = true;

        animController.SetTrigger("Shoot");
        animController.SetInteger("AttackType",0);


        Vector3 targetPosition = currentTarget.transform.position;
        targetPosition.y = transform.position.y;
        transform.LookAt(targetPosition);
        

        yield return new WaitForSeconds(attackTime);

        Vector3 shootPos = new Vector3(0, 0, 0);

        gun.Shoot();
        shootPos = gun.bulletPosition.position;
        
        GameObject projObj = Instantiate(defaultProjectile);
        CProjectile proj = projObj.GetComponent<CProjectile>();

        projObj.transform.position = shootPos;
        proj.speed = 15f;
        proj.damage = attackDamage;
        // The flight direction is graphicModel's facing at the moment of firing, not the target's
        // live position, so a target that moves during attackTime can be missed.
        proj.direction = graphicModel.transform.forward;
        proj.damageSender = gameObject;

        yield return new WaitForSeconds(attackDelay);

        attackLock = false;
    }

    /// <summary>
    /// Takes the first qualifying collider on targetMask within range. A player becomes the target
    /// only while isAlarmedAgainstPlayer is set; a player who is merely seen in the narrow cone
    /// triggers a neutral line, and the scan moves on. A hostile-tagged NPC is taken when isAlarmed
    /// is set or it is seen in the wide cone, and only if it has a CAIBase with health above zero.
    /// When nothing qualifies, both alarms are cleared and the quest prompt is shown again, so
    /// losing sight of targets calms the NPC.
    /// </summary>
    bool FindNewTarget(float range)
    {
        Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position, range, targetMask);

        for (int i = 0; i < allOverlappingColliders.Length; i++)
        {
            if (allOverlappingColliders[i].tag == "Player")
            {
                if (isAlarmedAgainstPlayer || CheckIfObjectIsInViewCone(false, allOverlappingColliders[i].gameObject))
                {
                    if (!isAlarmedAgainstPlayer) //Если NPC не насторожен по отношению к игроку, но видит его, то сообщает о своей догадке на основе сложившейся у него информации о нем
                    {
                        if (!phrasesLock)
                        {
                            StartCoroutine(PhraseLock());
                            speechController.ShowText(neutralPhrasesToSay[Random.Range(0, neutralPhrasesToSay.Count)], false);
                        }
                        
                        continue;
                    }
                    
                    currentTarget = allOverlappingColliders[i].gameObject;
                    currentTargetVec = currentTarget.transform.position;
                    currentTargetAI = currentTarget.GetComponent<CAIBase>();
                    if (!phrasesLock)
                    {
                        StartCoroutine(PhraseLock());
                        speechController.ShowText(agressivePhrasesToSay[Random.Range(0, agressivePhrasesToSay.Count)], false);
                    }
                    return true;
                }
            }
            else if (allOverlappingColliders[i].tag == "AgressiveNPC")
            {
                if (isAlarmed || CheckIfObjectIsInViewCone(true, allOverlappingColliders[i].gameObject))
                {
                    currentTarget = allOverlappingColliders[i].gameObject;
                    currentTargetVec = currentTarget.transform.position;
                    currentTargetAI = currentTarget.GetComponent<CAIBase>();

                    if (currentTargetAI && currentTargetAI.parameters.health > 0f)
                    {
                        if (!phrasesLock)
                        {
                            StartCoroutine(PhraseLock());
                            speechController.ShowText(agressivePhrasesToSay[Random.Range(0, agressivePhrasesToSay.Count)], false);
                        }

                        // Hides the quest prompt during a fight; it reappears once no target
                        // remains.
                        if (questDialogueObject)
                        {
                            questDialogueObject.SetActive(false);
                        }
                        return true;
                    }

                    // Dead hostiles and hostiles without AI are dropped, and the scan continues
                    // with the next collider.
                    currentTarget = null;
                    currentTargetAI = null;
                } 
            }
        }

        currentTarget = null;
        currentTargetAI = null;
        isAlarmedAgainstPlayer = false;
        isAlarmed = false;
        if (questDialogueObject)
        {
            questDialogueObject.SetActive(true);
        }
        return false;
    }


    /// <summary>
    /// True when the object lies in the chosen triangle and a line between points one unit above
    /// each of them hits no Obstacle collider. Trigger colliders do not block the view.
    /// </summary>
    bool CheckIfObjectIsInViewCone(bool isWide, GameObject obj)
    {
        if (isWide)
        {
            if (PointInTriangle(obj.transform.position, transform.position,
                transform.position + transform.forward * viewDistance + transform.rotation * ViewConeWide, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeWide))
            {
                RaycastHit hit;
                if (Physics.Linecast(obj.transform.position + Vector3.up * 1f,
                    transform.position + Vector3.up * 1f, out hit, buildingLayerMask, QueryTriggerInteraction.Ignore))
                {
                    return false;
                }
                return true;
            }
        }
        else
        {
            if (PointInTriangle(obj.transform.position, transform.position,
                transform.position + transform.forward * viewDistance + transform.rotation * ViewConeSmall, transform.position + transform.forward * viewDistance - transform.rotation * ViewConeSmall))
            {
                RaycastHit hit;
                if (Physics.Linecast(obj.transform.position + Vector3.up * 1f,
                    transform.position + Vector3.up * 1f, out hit, buildingLayerMask, QueryTriggerInteraction.Ignore))
                {
                    return false;
                }
                return true;
            }
        }
        
        
        return false;
    }

    /// <summary>
    /// True when p1 and p2 lie on the same side of edge a-b, judged by whether the edge's cross
    /// products with each point face the same way. A point exactly on the edge counts as being on
    /// the same side.
    /// </summary>
    private bool TriangleSameSide(Vector3 p1, Vector3 p2, Vector3 a, Vector3 b)
    {
        Vector3 cp1 = Vector3.Cross(b - a, p1 - a);
        Vector3 cp2 = Vector3.Cross(b - a, p2 - a);
        if (Vector3.Dot(cp1, cp2) >= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A point is inside when, for each edge, it lies on the same side as the opposite corner, and
    /// edges count as inside. Only the part of each cross product along the triangle's normal
    /// affects the dot product, so a point above or below the triangle is judged by its projection
    /// onto it.
    /// </summary>
    private bool PointInTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
    {
        if (TriangleSameSide(p, a, b, c) && TriangleSameSide(p, b, a, c) && TriangleSameSide(p, c, a, b))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// First lets the player alarm lapse if the player is out of range. An attack then needs a
    /// target within attackDistance that is either a living CAIBase or, while alarmed against the
    /// player, anything at all. Sight is tested from currentTargetVec, the stored position rather
    /// than the live one. Any failure clears currentTarget and lowers the weapon pose, so callers
    /// must find a target again.
    /// </summary>
    bool CheckIfCanAttack()
    {
        CheckIfNeedToBecomeNeutralToPlayer();
        if (currentTarget && Vector3.Distance(currentTarget.transform.position, transform.position) < attackDistance)
        {
            if ((currentTargetAI && currentTargetAI.parameters.health > 0f) || isAlarmedAgainstPlayer)
            {
                
                RaycastHit hit;
                if (!Physics.Linecast(currentTargetVec + Vector3.up * 1f, transform.position + Vector3.up * 1f, out hit,
                    buildingLayerMask, QueryTriggerInteraction.Ignore))
                {
                    AnimationWeaponSwitch(true);
                    return true;
                }
            }
            
        }
        
        AnimationWeaponSwitch(false);
        currentTarget = null;
        return false;
    }

    /// <summary>
    /// The player alarm lasts only while the player stays within attackDistance. With the default
    /// of 1, stepping 1.2 units away clears it, drops the player as target and shows the quest
    /// prompt again.
    /// </summary>
    void CheckIfNeedToBecomeNeutralToPlayer()
    {
        if (isAlarmedAgainstPlayer)
        {
            if (Vector3.Distance(gameManager.playerObjectTransform.position, transform.position) > attackDistance)
            {
                if (currentTarget == gameManager.playerObject)
                {
                    currentTarget = null;
                }
                isAlarmedAgainstPlayer = false;
                if (questDialogueObject)
                {
                    questDialogueObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Halts the agent and the walk animation. While isSpeaking is set, idle, walk and attack all
    /// return idle without acting, and taking damage ends the dialogue.
    /// </summary>
    public override void InitiateSpeak(bool speak, CQuestDialogueDataBase baseD)
    {
        isSpeaking = speak;
        questDialogue = baseD;
        agent.isStopped = true;
        animController.SetBool("IsMoving",false);
        animController.SetFloat("MoveSpeed",0);
    }

    /// <summary>
    /// Sets at most one of the two weapon-pose flags; melee types and disarming clear both.
    /// </summary>
    void AnimationWeaponSwitch(bool armed)
    {
        if (armed)
        {
            if (weaponType == ZPlayerWeaponType.gunauto)
            {
                animController.SetBool("Weapon_AutoGun", true);
                animController.SetBool("Weapon_HandGun", false);
            }
            else if (weaponType == ZPlayerWeaponType.gunsimple)
            {
                animController.SetBool("Weapon_HandGun", true);
                animController.SetBool("Weapon_AutoGun", false);
            }
            else
            {
                animController.SetBool("Weapon_AutoGun", false);
                animController.SetBool("Weapon_HandGun", false);
            }
        }
        else
        {
            animController.SetBool("Weapon_AutoGun", false);
            animController.SetBool("Weapon_HandGun", false);
        }
    }

    /// <summary>
    /// Every caller starts this before showing a line, so at most one line appears per
    /// phrasesLockTimer window (5 s).
    /// </summary>
    IEnumerator PhraseLock()
    {
        phrasesLock = true;
        yield return new WaitForSeconds(phrasesLockTimer);
        phrasesLock = false;
    }

    /// <summary>
    /// Receives the TakeDamage message that melee hits such as ExecuteAttackMelee send. It
    /// subtracts health, shows the enemy bar when the player hit, ends any open dialogue and shows
    /// floating text. It then makes the attacker the target: a hostile NPC sets isAlarmed, and the
    /// player sets isAlarmedAgainstPlayer.
    /// </summary>
    void TakeDamage(CDamage damage)
    {
        // Hits after death are ignored.
        if(isDead)
            return;
        parameters.health -= damage.damage;
        if (damage.sender && damage.sender == player)
        {
            gameManager.enemyHealthBarShower.ShowEnemy(enemyName, parameters.health, defaultHealth);
        }
        
        if (isSpeaking)
        {
            isSpeaking = false;
            questDialogue.CloseDialogue();
        }

        // A floating-text failure is only logged, so the targeting and alarm steps below still
        // run.
        try
        {
            FloatingTextController.CreateFloatingText("- " + damage.damage + " hp", graphicModel.transform, floatingTextShift, floatingTextColorHealth);
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        if (damage.sender.tag == "AgressiveNPC") //Если нанес урон npc, то агит 
        {
            isAlarmed = true;
            currentTarget = damage.sender;
            currentTargetVec = currentTarget.transform.position;
            currentTargetAI = currentTarget.GetComponent<CAIBase>();
        }
        else if(damage.sender == player) //Если игрок, то реагирует по иному
        {
            isAlarmedAgainstPlayer = true;
            currentTarget = damage.sender;
            currentTargetVec = currentTarget.transform.position;
            currentTargetAI = currentTarget.GetComponent<CAIBase>();
        }
        if (questDialogueObject)
        {
            questDialogueObject.SetActive(false);
        }
        StartCoroutine(DamageColorBlink());
    }

    /// <summary>
    /// Removes the mesh texture for 0.1 s as hit feedback, then restores the texture cached in
    /// AfterAwake.
    /// </summary>
    IEnumerator DamageColorBlink()
    {
        graphicMesh.GetComponent<Renderer>().material.mainTexture = null;
        yield return new WaitForSeconds(0.1f);
        graphicMesh.GetComponent<Renderer>().material.mainTexture = modelTex;
    }
    
    /// <summary>
    /// Runs the base OnEnable first, then re-captures the roam anchor on the very first enable
    /// only, replacing the AfterAwake value with the position at that moment.
    /// </summary>
    void OnEnable()
    {
        base.OnEnable();
        if (firstEnable)
        {
            firstEnable = false;
            onEnablePosition = transform.position;
        }

    }
}
