/*
 * Drives a Rigidbody player. Each FixedUpdate picks a speed from movementType, turns the body by
 * the view axis, moves it relative to the accumulated yaw, and feeds the animator. Update locks
 * the cursor and, unless actions are locked, starts item pickup or an attack. Pickup flies nearby
 * items toward a point above the player, shrinks them, then adds them to the inventory and
 * notifies the quest base. An attack picks a living target in range, plays an animation and
 * applies damage by coroutine 0.6 s later. attackLock blocks a second attack until that coroutine
 * ends, and noiseLevel adds attack noise to movement speed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;

public class CPlayerMovement : MonoBehaviour
{
    public bool mouseControls = false;
    public float croachSpeed = 2;
    public float walkSpeed = 4;
    public float runSpeed = 8;
    /// <summary>
    /// Overwritten every FixedUpdate from croachSpeed, walkSpeed or runSpeed by movementType, so
    /// the initial 2 only matters until the first physics step.
    /// </summary>
    private float moveSpeed = 2;
    /// <summary>
    /// Set in Animating to input magnitude times moveSpeed. The input is normalized, so any
    /// non-zero stick or key input gives the full speed, e.g. 4 while walking.
    /// </summary>
    [HideInInspector] public float moveSpeedCurrent = 0;
    public float jumpHeight = 5;
    public float mouseSensitivity = 100;
    private bool mouseLock = true;
    public float itemPickRadius = 3;
    /// <summary>
    /// Recomputed every FixedUpdate as attackNoiseLevel plus moveSpeedCurrent, e.g. running (8)
    /// during a zombie attack (100) gives 108. The value set in Awake is replaced on the first
    /// physics step.
    /// </summary>
    public float noiseLevel = 0;
    /// <summary>
    /// Set to 10 by each attack, then raised to 15 for a gatherable target or 100 for a zombie.
    /// DelayedNoise clears it 2 s later.
    /// </summary>
    private float attackNoiseLevel = 0;
    private int noiseResets = 0;

    private Vector3 playerMovement;
    private Rigidbody playerRigidBody;

    private int floorMask;
    private bool isGrounded;
    /// <summary>
    /// Yaw in degrees, seeded from the starting rotation and accumulated by PlayerTurn without
    /// wrapping. Quaternion.Euler handles values past 360.
    /// </summary>
    private float rotY;
    /// <summary>
    /// Half the collider's world-space height, used as the base length of the ground ray.
    /// </summary>
    private float distToGround;
    public CPlayerMovementType movementType;
    public Text uiCroachText;
    public Animator animController;
    public GameObject graphicModel;

    /// <summary>
    /// While true, pickup, attack and movement are skipped, but turning and animator updates still
    /// run.
    /// </summary>
    private bool actionsLock = false;
    private bool needStopAttack = false;
    public float attackLength = 0;

    public AudioSource soundJump;

    private CQuestDataBase questDataBase;

    /// <summary>
    /// Set by PlayerAttack and cleared only by DelayedAttack or DelayedAirAttack once their delay
    /// ends.
    /// </summary>
    private bool attackLock = false;

    public void LockActions(bool b)
    {
        actionsLock = b;
    }

    public void LockMouse(bool b)
    {
        mouseLock = b;
    }

    private CPlayerInventory c_inventory;
    public float gatherRadius = 3;
    private CPlayerStats c_stats;

    /// <summary>
    /// Recomputed every frame of an item's flight, so the target follows the player as they move.
    /// </summary>
    private Vector3 collectItemsPoint;

    private void Awake()
    {
        // An exception from any lookup here, such as a missing QUEST_BASE object, is swallowed and
        // skips every assignment after it.
        try
        {
            rotY = transform.localRotation.eulerAngles.y;

            distToGround = GetComponent<Collider>().bounds.extents.y;
            // Only colliders on the Navigation layer count as ground for IsGroundedCheck.
            floorMask = LayerMask.GetMask("Navigation");

            playerRigidBody = GetComponent<Rigidbody>();
            c_inventory = GetComponent<CPlayerInventory>();
            c_stats = GetComponent<CPlayerStats>();
            questDataBase = GameObject.Find("QUEST_BASE").GetComponent<CQuestDataBase>();
            noiseLevel = 1;
        }
        catch (System.Exception)
        {
        }
    }

    private Vector2 moveSpeedVec;

    private void Update()
    {
        if (mouseControls)
        {
            if (mouseLock)
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
            }
        }

        if (!actionsLock)
        {
            if (Input.GetButtonDown("PickItems"))
            {
                PlayerCollectItems();
            }
            // Attack fires on release of Fire1 through the cross-platform manager, while pickup
            // uses the standard Input press event.
            if (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonUp("Fire1"))
            {
                PlayerAttack();
            }
        }
    }

    private void FixedUpdate()
    {
        // Only these three types change moveSpeed, so any other value keeps the previous step's
        // speed.
        if (movementType == CPlayerMovementType.croach)
        {
            moveSpeed = croachSpeed;
        }

        if (movementType == CPlayerMovementType.run)
        {
            moveSpeed = runSpeed;
        }

        if (movementType == CPlayerMovementType.walk)
        {
            moveSpeed = walkSpeed;
        }

        float h = CrossPlatformInputManager.GetAxisRaw("Horizontal");
        float v = CrossPlatformInputManager.GetAxisRaw("Vertical");
        float hv = CrossPlatformInputManager.GetAxisRaw("HorizontalView");
        float vv = CrossPlatformInputManager.GetAxisRaw("VerticalView");

        // Turning runs before PlayerMove, so movement uses this step's yaw. The model still faces
        // the previous step's movement vector.
        PlayerTurn(hv, vv);

        isGrounded = IsGroundedCheck();

        if (!actionsLock)
        {
            // Movement is suppressed while base layer 0 is in the MeleeAttack state, so the player
            // roots in place during the swing.
            if (!animController.GetCurrentAnimatorStateInfo(0).IsName("MeleeAttack"))
            {
                PlayerMove(h, v);
            }
        }

        // Animating still runs when movement is locked or suppressed, so held input keeps counting
        // toward moveSpeedCurrent and noise.
        Animating(h, v);
        noiseLevel = attackNoiseLevel + moveSpeedCurrent;
    }

    private void PlayerMove(float h, float v)
    {
        // Input is rotated by the yaw and normalized, so diagonals are no faster and partial input
        // moves at full speed. Walking at 4 with a 0.02 s fixed step moves 0.08 units per step.
        playerMovement.Set(h, 0f, v);
        playerMovement = Quaternion.Euler(0f, rotY, 0f) * playerMovement;
        playerMovement = playerMovement.normalized * moveSpeed * Time.deltaTime;
        playerRigidBody.MovePosition(transform.position + playerMovement);
    }

    /// <summary>
    /// Mouse variant: turns by horizontal mouse movement and sets the body to rotY with no offset.
    /// </summary>
    private void PlayerTurn()
    {
        float h = Input.GetAxis("Mouse X");
        float v = -Input.GetAxis("Mouse Y");
        rotY += h * mouseSensitivity * Time.deltaTime;
        Quaternion rot = Quaternion.Euler(0f, rotY, 0f);

        if (playerMovement.normalized.magnitude > 0)
        {
            graphicModel.transform.rotation = Quaternion.LookRotation(playerMovement.normalized);
        }

        transform.rotation = rot;
    }

    private void PlayerTurn(float h, float v)
    {
        // Yaw changes by axis times sensitivity per second. A full axis at sensitivity 100 turns
        // 100 degrees per second.
        rotY += h * mouseSensitivity * Time.deltaTime;
        // The body's transform is set to rotY minus 45 degrees, while PlayerMove rotates input by
        // rotY alone, so the two differ by 45 degrees.
        Quaternion camRot = Quaternion.Euler(0f, rotY - 45, 0f);

        // The visual model turns to face the last movement direction only when there was movement.
        // When input stops, it keeps its previous heading.
        if (playerMovement.normalized.magnitude > 0)
        {
            graphicModel.transform.rotation = Quaternion.LookRotation(playerMovement.normalized);
        }

        transform.rotation = camRot;
    }

    private void Animating(float h, float v)
    {
        moveSpeedVec.x = h;
        moveSpeedVec.y = v;
        // The normalized magnitude is 1 for any input and 0 for none, so MoveSpeed is either 0 or
        // the current moveSpeed.
        moveSpeedCurrent = moveSpeedVec.normalized.magnitude * moveSpeed;
        animController.SetFloat("MoveSpeed", moveSpeedVec.normalized.magnitude * moveSpeed);
        if (isGrounded)
        {
            animController.SetBool("IsJumping", false);
            if (h != 0 || v != 0)
            {
                animController.SetBool("IsMoving", true);
            }
            else
            {
                animController.SetBool("IsMoving", false);
            }
        }
        else
        {
            // In the air, flags change only when vertical speed exceeds 0.2, so small bumps keep
            // whatever flags were set before.
            if (Mathf.Abs(playerRigidBody.velocity.y) > 0.2f)
            {
                animController.SetBool("IsMoving", true);
                animController.SetBool("IsJumping", true);
            }
        }
    }

    /// <summary>
    /// Steps croach to walk to run and back to croach, one step per call, updating the label to
    /// match. Each branch returns so only one transition happens.
    /// </summary>
    public void CycleMoveSpeed()
    {
        if (movementType == CPlayerMovementType.croach)
        {
            uiCroachText.text = "walk";
            movementType = CPlayerMovementType.walk;
            return;
        }

        if (movementType == CPlayerMovementType.walk)
        {
            uiCroachText.text = "run";
            movementType = CPlayerMovementType.run;
            return;
        }

        if (movementType == CPlayerMovementType.run)
        {
            uiCroachText.text = "croach";
            movementType = CPlayerMovementType.croach;
            return;
        }
    }

    private void PlayerJump()
    {
        if (Input.GetButtonDown("Jump") && isGrounded)
        {
            // Impulse force, so the resulting jump height also depends on the Rigidbody's mass.
            playerRigidBody.AddForce(Vector3.up * jumpHeight, ForceMode.Impulse);
            soundJump.Play();
        }
    }

    private bool IsGroundedCheck()
    {
        // The ray starts at the transform position and reaches 0.6 past the collider's
        // half-height, only against the Navigation layer.
        return Physics.Raycast(transform.position, -Vector3.up, distToGround + 0.6f, floorMask);
    }

    public void PlayerCollectItems()
    {
        // Scans every collider within itemPickRadius. Only objects tagged PickableItem that also
        // carry CPickableItem are collected.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, itemPickRadius);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject.tag == "PickableItem")
            {
                CPickableItem item = hitColliders[i].gameObject.GetComponent<CPickableItem>();

                if (item != null)
                {
                    if (!item.collected)
                    {
                        // Marking collected before the coroutine starts keeps a second press
                        // during the one-second flight from starting a duplicate collection.
                        item.collected = true;
                        StartCoroutine(CollectItem(item, item.transform.position, 1.0f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Single-item entry point with the same duplicate guard as the radius scan.
    /// </summary>
    public void PlayerCollectItem(CPickableItem pickableItem)
    {
        if (pickableItem != null)
        {
            if (!pickableItem.collected)
            {
                pickableItem.collected = true;
                StartCoroutine(CollectItem(pickableItem, pickableItem.transform.position, 1.0f));
            }
        }
    }

    public IEnumerator CollectItem(CPickableItem item, Vector3 startpos, float time)
    {
        // Items flagged isDisabled stop here. The caller has already marked them collected, so
        // later scans skip them as well.
        if (!item.isDisabled)
        {
            animController.SetTrigger("PickItem");
            float elapsedTime = 0;
            // Showcase rotation is switched off so it does not rotate the item during the flight.
            ItemShowcaseRotation isr = item.GetComponent<ItemShowcaseRotation>();
            if (isr != null)
            {
                isr.enabled = false;
            }

            Vector3 scaleTo = new Vector3(0, 0, 0);

            // Position moves linearly over time seconds toward 6 units above the player's current
            // position. Scale lerps from its already-shrunk value, so shrinking speeds up. The
            // loop ends once elapsed time reaches the limit, so the last frame's t is just under
            // 1.
            while (elapsedTime < time)
            {
                collectItemsPoint = this.transform.position;
                collectItemsPoint.y = collectItemsPoint.y + 6;
                item.transform.position = Vector3.Lerp(startpos, collectItemsPoint, (elapsedTime / time));
                item.transform.localScale = Vector3.Lerp(item.transform.localScale, scaleTo, (elapsedTime / time));
                elapsedTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // The inventory gets the item only after the flight. The quest base is told
            // afterwards, so quest checks see the updated inventory.
            BIItem itemFromObject = item.GetItem();

            c_inventory.Additem(itemFromObject);
            item.Collected(this.gameObject);
            
            questDataBase.PlayerInventoryUpdated();
        }
        else
        {
            yield return null;
        }
    }

    public void PlayerAttack()
    {
        // Attacks start only from a base-layer state tagged idle, and not while a previous attack
        // still holds attackLock.
        if (!animController.GetCurrentAnimatorStateInfo(0).IsTag("idle"))
        {
            return;
        }
        if (attackLock)
        {
            return;
        }

        attackLock = true;

        BIItem curItem = c_inventory.GetItemFromHands();
       
        GameObject obj = this.gameObject;
        Collider objCollider = null;
        CGatherableObject gObj = null;
        CGatherableObject gOtmp = null;
        CAIZombie aiObj = null;
        CAIZombie aIobjtmp =null;
        CBuildableItem bItem = null;
        CBuildableItem bItemtmp =null;

        // Search radius is gatherRadius scaled by the held item, e.g. 3 × 1.5 gives 4.5.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, gatherRadius* curItem.attackDistanceMultiplyer);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            aIobjtmp = hitColliders[i].GetComponent<CAIZombie>();
            gOtmp = hitColliders[i].GetComponent<CGatherableObject>();
            bItemtmp = hitColliders[i].GetComponent<CBuildableItem>();

            // A candidate is skipped if it is not closer than the current choice, measured by its
            // bounds centre against the chosen object's pivot. A living zombie found before any
            // zombie is chosen bypasses this test, so it beats any nearer gatherable or buildable
            // object.
            if (aiObj != null || aIobjtmp == null)
            {
                if (obj != this.gameObject && (Vector3.Distance(hitColliders[i].bounds.center, transform.position) >= Vector3.Distance(obj.transform.position, transform.position)))
                {
                    continue;
                }
            }

            // Checks run in order zombie, gatherable, buildable, and only living ones are taken. A
            // dead or unrelated collider leaves the current choice unchanged.
            if (aIobjtmp && aIobjtmp.parameters.health > 0)
            {
                aiObj = aIobjtmp;
                obj = hitColliders[i].gameObject;
                objCollider = hitColliders[i];
            }
            else if (gOtmp && gOtmp.parameters.health > 0)
            {
                gObj = gOtmp;
                obj = hitColliders[i].gameObject;
                objCollider = hitColliders[i];
            }
            else if (bItemtmp && bItemtmp.parameters.health > 0)
            {
                bItem = bItemtmp;
                obj = hitColliders[i].gameObject;
                objCollider = hitColliders[i];
            }
        }

        // Maps the held item's animation type to AttackType 1 to 3. Other types set no trigger.
        if (curItem.itemAttackAnimation == EBIItemAttackAnimationType.HighRightHandSwing)
        {
            animController.SetTrigger("Attack");
            animController.SetInteger("AttackType", 1);
        }
        else if (curItem.itemAttackAnimation == EBIItemAttackAnimationType.LowRightHandSwing)
        {
            animController.SetTrigger("Attack");
            animController.SetInteger("AttackType", 2);
        }
        else if (curItem.itemAttackAnimation == EBIItemAttackAnimationType.RightHandPuncture)
        {
            animController.SetTrigger("Attack");
            animController.SetInteger("AttackType", 3);
        }

        attackNoiseLevel = 10;

        // Once a living zombie is found, aiObj is never cleared. Because these branches test it
        // first, a zombie in range is the one struck.
        if (obj != this.gameObject)
        {
            if (curItem.backstabAllowed && aiObj != null)
            {
                if (!aiObj.isAlarmed)
                {
                    // AttackType 4 overrides the item's type when the zombie is not yet alarmed.
                    animController.SetInteger("AttackType", 4);
                }

                Vector3 o = aiObj.GetComponent<Collider>().bounds.center;
                o.y = graphicModel.transform.position.y;
                graphicModel.transform.LookAt(o);
                attackNoiseLevel = 100;

                // Alarm state is read now, not when the hit lands. The backstab multiplier applies
                // only to an unalarmed zombie and an item that allows it.
                StartCoroutine(DelayedAttack(0.6f, aiObj.gameObject, true, !aiObj.isAlarmed, curItem.backstabMultiplyer));
            }
            else if(aiObj != null)
            {
                if (!aiObj.isAlarmed)
                {
                    animController.SetInteger("AttackType", 4);
                }

                Vector3 o = aiObj.GetComponent<Collider>().bounds.center;
                o.y = graphicModel.transform.position.y;
                graphicModel.transform.LookAt(o);
                attackNoiseLevel = 100;

                StartCoroutine(DelayedAttack(0.6f, aiObj.gameObject, true, false));
            }
            else if (gObj != null && gObj.gameObject == obj)
            {
                Vector3 o = gObj.GetComponent<Collider>().bounds.center;
                o.y = graphicModel.transform.position.y;
                graphicModel.transform.LookAt(o);
                attackNoiseLevel = 15;

                // fight is false, so the hit uses the item's gathering damage.
                StartCoroutine(DelayedAttack(0.6f, obj, false));
            }
            else
            {
                Vector3 tri = obj.GetComponent<Collider>().bounds.center;
                tri.y = graphicModel.transform.position.y;
                graphicModel.transform.LookAt(tri);

                // Remaining targets, such as buildables, take fight damage at full value, and
                // noise stays at the base 10.
                StartCoroutine(DelayedAttack(0.6f, obj));
            }
        }

        StartCoroutine(DelayedNoise(2.0f));

        if (obj == null || obj == this.gameObject)
        {
            // With no target, only the lock release runs after the same 0.6 s wind-up.
            StartCoroutine(DelayedAirAttack(0.6f));
        }
    }

    private IEnumerator DelayedGathering(float timeDelay, CGatherableObject gObj)
    {
        yield return new WaitForSeconds(timeDelay);

        float dmg = 1.0f;
        // The held item is read again after the delay, so switching items during the wind-up uses
        // the new item.
        BIItem item = c_inventory.GetItemFromHands();
        if (item != null)
        {
            dmg = item.damageGathering;
        }

        if (item != null)
        {
            item.durabilityCurrent -= 10.0f;
            c_inventory.inventoryQuickbar.UpdateUI();
            c_inventory.SelectionChanged(c_inventory.inventoryQuickbar.uiContainer);
        }

        gObj.TakeDamage(new CDamage(dmg));
    }

    private IEnumerator DelayedAttack(float timeDelay, CAIZombie aiObj)
    {
        yield return new WaitForSeconds(timeDelay);

        float dmg = 1.0f;
        BIItem item = c_inventory.GetItemFromHands();
        if (item != null)
        {
            dmg = item.damageFight;
        }

        if (item != null)
        {
            item.durabilityCurrent -= 10.0f;
            c_inventory.inventoryQuickbar.UpdateUI();
            c_inventory.SelectionChanged(c_inventory.inventoryQuickbar.uiContainer);
        }

        aiObj.TakeDamage(new CDamage(dmg));

        attackLock = false;
    }


    /// <summary>
    /// Same flow as the zombie variant, but the target takes half the fight damage.
    /// </summary>
    private IEnumerator DelayedAttack(float timeDelay, CBuildableItem buildableObj)
    {
        yield return new WaitForSeconds(timeDelay);

        float dmg = 1.0f;
        BIItem item = c_inventory.GetItemFromHands();
        if (item != null)
        {
            dmg = item.damageFight;
        }

        if (item != null)
        {
            item.durabilityCurrent -= 10.0f;
            c_inventory.inventoryQuickbar.UpdateUI();
            c_inventory.SelectionChanged(c_inventory.inventoryQuickbar.uiContainer);
        }

        buildableObj.TakeDamage(new CDamage(dmg/2));
        attackLock = false;
    }

    /// <summary>
    /// Damage starts at 1 when nothing is held, otherwise fight or gathering damage. A backstab
    /// multiplies it, e.g. 20 × 3 = 60. Each hit costs the held item 10 durability and refreshes
    /// the quickbar.
    /// </summary>
    private IEnumerator DelayedAttack(float timeDelay, GameObject obj, bool fight = true, bool backstab = false, float multiplier = 1.0f)
    {
        yield return new WaitForSeconds(timeDelay);

        float dmg = 1.0f;
        BIItem item = c_inventory.GetItemFromHands();
        if (item != null)
        {
            if (fight)
            {
                dmg = item.damageFight;
            }
            else
            {
                dmg = item.damageGathering;
            }
        }

        if (backstab)
        {
            dmg = dmg * multiplier;
        }

        if (item != null)
        {
            item.durabilityCurrent -= 10.0f;
            c_inventory.inventoryQuickbar.UpdateUI();
            c_inventory.SelectionChanged(c_inventory.inventoryQuickbar.uiContainer);
        }

        // A zero result is raised to 1, so every hit that reaches the target deals some damage.
        if (dmg == 0)
        {
            dmg = 1.0f;
        }
        // The sender goes with the damage. CPlayerStats.TakeDamage ignores hits whose sender is
        // gameManager.playerObject. A target destroyed during the delay gets nothing.
        if (obj)
        {
            obj.SendMessage("TakeDamage", new CDamage(dmg, this.gameObject));
        }
        attackLock = false;
    }

    private IEnumerator DelayedAirAttack(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        attackLock = false;
    }

    private IEnumerator DelayedNoise(float timeDelay)
    {
        // Only the reset of the latest attack clears the noise.
        int reset = ++noiseResets;
        yield return new WaitForSeconds(timeDelay);
        // Example: attacks at 0 s and 1 s raise the counter to 2. The first reset at 2 s sees a
        // mismatch and does nothing, and the second clears the noise at 3 s.
        if (reset == noiseResets)
        {
            attackNoiseLevel = 0;
        }
    }
}
