/*
 * Moves and animates the player from cross-platform input axes, and turns a second stick into
 * attacks. FixedUpdate picks a speed from movementType, moves the rigidbody relative to rotY
 * unless actions are locked or MeleeAttack is playing, and feeds the animator. Update reads the
 * attack stick. Pushing it past 0.6 arms an attack, steering shows the arrow, and letting it fall
 * below 0.2 fires the attack, as does releasing AttackShort. An attack asked for during an
 * attack-tagged animation waits in delayedAttackState until that animation ends, unless the player
 * moves first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// CycleMoveSpeed steps through these in the order croach, walk, run.
/// </summary>
public enum CPlayerMovementType {
    walk,
    run,
    croach
}

public class ZPlayerMovement : MonoBehaviour {

    //speed
    public float croachSpeed = 2.0f;
    public float walkSpeed = 4.0f;
    public float runSpeed = 8.0f;
    /// <summary>
    /// Reset at the start of every FixedUpdate from movementType and the matching speed field.
    /// </summary>
    float moveSpeed = 2.0f;

    public GameObject graphicModel;
    public Animator animationController;

    public CPlayerMovementType movementType;

    private bool attackStarted;
    /// <summary>
    /// Displacement from the last move. PlayerTurn reads it before PlayerMove runs, and it keeps
    /// its last value in steps where moving is skipped.
    /// </summary>
    Vector3 playerMovement;
    Rigidbody playerRigidBody;
    /// <summary>
    /// Yaw read once in Awake. Movement input is rotated by it.
    /// </summary>
    float rotY;
    bool actionsLock; //lock movement and attacks when inventory etc opened
    Vector2 moveSpeedVec;

    [HideInInspector]
    public float moveSpeedCurrent;

    //attacking
    float h, hR, hA;
    float v, vR, vA;

    /// <summary>
    /// Holds the attack stick with its axes swapped: x takes vA and y takes hA.
    /// </summary>
    Vector2 attackDir2D;
    public ArrowGrower AttackArrowObject;
    public ZPlayerWeaponType currentWeaponType;

    [HideInInspector]
    bool delayedAttackState; 

	// Use this for initialization
    void Awake () {
        try {
            this.rotY = transform.localRotation.eulerAngles.y;
            playerRigidBody = GetComponent<Rigidbody>();
        }
        catch (System.Exception ex) { }
    }

    void Update() {

        // Buttons are read here, once per rendered frame, because GetButtonUp is true only in the
        // frame of release.
        if (!actionsLock)
        {
            PlayerAttack();
        }

        // Fires a waiting attack on the first frame that the layer-0 state is no longer tagged
        // attack.
        if (delayedAttackState)
        {
            if (!animationController.GetCurrentAnimatorStateInfo(0).IsTag("attack"))
            {
                delayedAttackState = false;
                AnimateAttack();
                ExecuteAttack();
            }
        }
    }

    
    void FixedUpdate()
    {
        if (movementType == CPlayerMovementType.croach)
        {
            moveSpeed = croachSpeed;
        }
        else if (movementType == CPlayerMovementType.run)
        {
            moveSpeed = runSpeed;
        }
        else if (movementType == CPlayerMovementType.walk)
        {
            moveSpeed = walkSpeed;
        }

        h = CrossPlatformInputManager.GetAxisRaw("Horizontal");
        v = CrossPlatformInputManager.GetAxisRaw("Vertical");

        hR = CrossPlatformInputManager.GetAxisRaw("HorizontalView");
        vR = CrossPlatformInputManager.GetAxisRaw("VerticalView");

        // Turning runs before moving, so it uses the displacement from the previous physics step.
        PlayerTurn(hR, vR);
        if (!actionsLock)
        {
            // Movement stops while MeleeAttack plays on layer 0, but Animating still runs.
            if (!animationController.GetCurrentAnimatorStateInfo(0).IsName("MeleeAttack"))
            {
                PlayerMove(h, v);
            }
        }
        Animating(h, v);
    }

    void PlayerMove(float h, float v)
    {
        playerMovement.Set(h, 0, v);
        // Makes input relative to the starting yaw. With rotY at 45, stick up (0,0,1) becomes
        // about (0.71,0,0.71).
        playerMovement = Quaternion.Euler(0, rotY, 0) * playerMovement;
        // Normalizing ignores how far the stick is pushed. At walkSpeed 4 and a 0.02 s step, any
        // nonzero input moves 0.08 units.
        playerMovement = playerMovement.normalized * moveSpeed * Time.deltaTime;
        // This is 1 for any nonzero vector and 0 otherwise, so it only tests whether the player
        // moved.
        if (playerMovement.normalized.magnitude > 0)
        {
            delayedAttackState = false;
        }
        playerRigidBody.MovePosition(transform.position + playerMovement);
    }

    void PlayerTurn(float h, float v)
    {
        // While moving, the model faces the displacement and the root turns to rotY minus 45
        // degrees. With no movement, neither rotation changes.
        Quaternion newRotation = Quaternion.Euler(0f, rotY - 45, 0);        
        if (playerMovement.normalized.magnitude > 0)
        {
            graphicModel.transform.rotation = Quaternion.LookRotation(playerMovement.normalized);
            transform.rotation = newRotation;
        }
    }

    /// <summary>
    /// The new speed takes effect at the next FixedUpdate.
    /// </summary>
    public void CycleMoveSpeed()
    {
        if (movementType == CPlayerMovementType.croach)
        {
            movementType = CPlayerMovementType.walk;
        }
        else if (movementType == CPlayerMovementType.walk)
        {
            movementType = CPlayerMovementType.run;
        }
        else if (movementType == CPlayerMovementType.run)
        {
            movementType = CPlayerMovementType.croach;
        }
    }

    void Animating(float h, float v)
    {
        moveSpeedVec.x = h;
        moveSpeedVec.y = v;
        // Depends only on direction: any nonzero input reports the full moveSpeed, for example 8
        // when running, even when MeleeAttack blocks the move.
        moveSpeedCurrent = moveSpeedVec.normalized.magnitude * moveSpeed;
        animationController.SetFloat("MoveSpeed", moveSpeedVec.normalized.magnitude * moveSpeed);
        animationController.SetBool("IsJumping", false);
        if (h != 0 || v != 0)
        {
            animationController.SetBool("IsMoving", true);
        }
        else
        {
            animationController.SetBool("IsMoving", false);
        }
    }

    void AnimateAttack()
    {
        // Only melee sets the trigger. Other weapon types start no animation.
        if (currentWeaponType == ZPlayerWeaponType.melee)
        {
            animationController.SetTrigger("Attack");
            animationController.SetInteger("AttackType", (int)EBIItemAttackAnimationType.TwoHandsHighSwing);
        }
    }

    void PlayerAttack()
    {
        hA = CrossPlatformInputManager.GetAxisRaw("HorizontalA");
        vA = CrossPlatformInputManager.GetAxisRaw("VerticalA");

        // Releasing AttackShort takes priority and cancels any aimed attack in progress.
        if (CrossPlatformInputManager.GetButtonUp("AttackShort"))
        {
            AttackArrowObject.gameObject.SetActive(false);
            attackStarted = false;
            Debug.Log("attack short");
            // A running attack animation is not restarted. The new attack waits for Update
            // instead.
            if (!animationController.GetCurrentAnimatorStateInfo(0).IsTag("attack"))
            {
                AnimateAttack();
                ExecuteAttack();
            }
            else
            {
                delayedAttackState = true;
            }

        }
        else if (attackStarted)
        {
            // The 0.2 release threshold sits below the 0.6 arming threshold, so stick values
            // between the two keep aiming.
            if (Mathf.Abs(vA) < 0.2f && Mathf.Abs(hA) < 0.2f)
            {
                attackStarted = false;

                AttackArrowObject.gameObject.SetActive(false);

                Debug.Log("Make attack! " + attackDir2D.x + " " + attackDir2D.y);

                if (!animationController.GetCurrentAnimatorStateInfo(0).IsTag("attack"))
                {
                    AnimateAttack();
                    ExecuteAttack();
                }
                else
                {
                    delayedAttackState = true;
                }
            }
            else
            {
                // LookAt uses (-x, 0, y): with hA at 1 and vA at 0 the model looks along +z, then
                // turns by 135 degrees.
                attackDir2D.x = vA;
                attackDir2D.y = hA;
                // The model turns to aim only in an idle-tagged state.
                if (animationController.GetCurrentAnimatorStateInfo(0).IsTag("idle"))
                {
                    graphicModel.transform.LookAt(transform.position + new Vector3(-attackDir2D.x, 0, attackDir2D.y));
                    graphicModel.transform.RotateAround(graphicModel.transform.position, Vector3.up, 135.0f);
                }
                AttackArrowObject.gameObject.SetActive(true);
            }
        }
        else if (!attackStarted)
        {
            // Arming needs a push past 0.6 on either axis. The arrow appears from the next frame.
            if (Mathf.Abs(vA) > 0.6f || Mathf.Abs(hA) > 0.6f)
            {
                attackDir2D.x = vA;
                attackDir2D.y = hA;
                attackStarted = true;
            }
        }
    }

    void ExecuteAttack()
    {
    }


}
