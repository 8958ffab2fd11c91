/*
 * Rideable raft. When a collider tagged PlayerWatch enters its trigger, the raft places the game
 * manager's shared use button over itself and records itself as nearestRaft. ClickReporter then
 * boards the player, locks actions and turns off gravity. While boarded, FixedUpdate moves the
 * raft's rigidbody from input, keeps the player 0.9 units above it, and switches the FMOD idle and
 * move sounds depending on whether there is input. playerMovement, written by PlayerMove, also
 * drives turning and the repeating wake particle effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class CRaftBase : CWorldObjectBase {

    public Vector3 shiftButtonsPos;
    public string useCommand;
    public bool isOnRaft;
    float h;
    float hR;
    float hA;
    float v;
    float vR;
    float vA;
    Vector3 playerMovement;
    Rigidbody raftRigidBody;
    float rotY;
    public float moveSpeed = 2f;
    
    public float RaftEffectDelay = 2f;
    public GameObject raftEffectObject;
    public ParticleSystem raftEffectSystem;
    Vector3 pos;
    Vector3 newPos;

    [FMODUnity.EventRef]
    public string FMODEvent_raft_move_sound;
    FMOD.Studio.EventInstance FMODEventInstance_raft_move_sound;
    [FMODUnity.EventRef]
    public string FMODEvent_raft_idle_sound;
    FMOD.Studio.EventInstance FMODEventInstance_raft_idle_sound;

    public override void AfterAwake()
    {
        // An instance is created only for a non-empty event path; later, the move sound's isValid
        // check guards the whole sound switch.
        if (FMODEvent_raft_move_sound.Length > 0)
        {
            FMODEventInstance_raft_move_sound = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_raft_move_sound);
        }
        if (FMODEvent_raft_idle_sound.Length > 0)
        {
            FMODEventInstance_raft_idle_sound = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_raft_idle_sound);
        }
        raftRigidBody = GetComponent<Rigidbody>();
        // Starts the wake-effect loop, which reschedules itself for the life of the component.
        StartCoroutine(RaftEffect(RaftEffectDelay));
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerWatch" && !isOnRaft)
        {
            gameManager.useReporterButton.gameObject.transform.position = transform.position + shiftButtonsPos;
            gameManager.useReporterButton.gameObject.SetActive(true);
            gameManager.useReporterButton.name = useCommand;
            gameManager.useReporterButton.reportTo = gameObject;
            gameManager.nearestRaft = this;
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Checking nearestRaft stops a raft the player walks away from hiding a button that
        // another raft has just claimed.
        if (other.gameObject.tag == "PlayerWatch" && gameManager.nearestRaft == this)
        {
            gameManager.useReporterButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Snaps the player onto the raft and turns gravity off, so physics does not fight the per-step
    /// repositioning, then starts the idle sound.
    /// </summary>
    public void ClickReporter(string name)
    {
        gameManager.playerInteraction.raftLock = true;
        gameManager.playerInteraction.LockActions(true);
        gameManager.playerObject.transform.position = transform.position;
        gameManager.useReporterButton.gameObject.SetActive(false);
        isOnRaft = true;
        gameManager.uiRaftLeaveButton.SetActive(true);
        gameManager.playerObject.GetComponent<Rigidbody>().useGravity = false;
        gameManager.playerInteraction.animationController.SetBool("Rafting", true);
        FMODEventInstance_raft_idle_sound.start();
        gameManager.playerInventory.veslo.SetActive(true);
    }

    public void LeaveRaft()
    {
        bool cellFind = false;
        // If no cell is found, nothing changes and the player stays aboard with the leave button
        // still shown.
        Vector3 newPos = gameManager.world.FindColorCellAround(transform.position, 0, true, 4, out cellFind);
        
        if (cellFind)
        {
            gameManager.playerInventory.veslo.SetActive(false);
            gameManager.playerInteraction.animationController.SetBool("Rafting", false);
            gameManager.uiRaftLeaveButton.SetActive(false);
            isOnRaft = false;
            gameManager.playerInteraction.raftLock = false;
            gameManager.playerInteraction.LockActions(false);
            gameManager.playerObject.transform.position = newPos;
            gameManager.playerObject.GetComponent<Rigidbody>().useGravity = true;
            FMODEventInstance_raft_move_sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            FMODEventInstance_raft_idle_sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    }

    void FixedUpdate()
    {
        if (!isOnRaft)
            return;
        h = CrossPlatformInputManager.GetAxisRaw("Horizontal");
        v = CrossPlatformInputManager.GetAxisRaw("Vertical");
        hR = CrossPlatformInputManager.GetAxisRaw("HorizontalView");
        vR = CrossPlatformInputManager.GetAxisRaw("VerticalView");
        // Turning runs before moving, so it uses the movement vector from the previous physics
        // step.
        PlayerTurn(hR, vR);
        PlayerMove(h, v);
    }

    void PlayerMove(float h, float v)
    {
        if (isOnRaft)
        {
            playerMovement.Set(h, 0f, v);
            playerMovement = Quaternion.Euler(0f, rotY, 0f) * playerMovement;

            // Normalizing keeps diagonal input from being faster: h=1 and v=1 give (0.707, 0,
            // 0.707), and with moveSpeed 2 and a 0.02 s step the raft moves 0.04 units.
            playerMovement = playerMovement.normalized * moveSpeed * Time.deltaTime;

            raftRigidBody.MovePosition(transform.position + playerMovement);

            gameManager.playerObject.transform.position = transform.position + Vector3.up * 0.9f;
            FMOD.Studio.PLAYBACK_STATE moveState;
            FMOD.Studio.PLAYBACK_STATE idleState;
            if (FMODEventInstance_raft_move_sound.isValid())
            {
                FMODEventInstance_raft_move_sound.getPlaybackState(out moveState);
                FMODEventInstance_raft_idle_sound.getPlaybackState(out idleState);
                if (h != 0 || v != 0)
                {
                    // The sound starts only when it is not already playing, starting or
                    // sustaining, so held input does not restart it every step.
                    if (moveState != FMOD.Studio.PLAYBACK_STATE.PLAYING && moveState != FMOD.Studio.PLAYBACK_STATE.STARTING && moveState != FMOD.Studio.PLAYBACK_STATE.SUSTAINING)
                    {
                        FMODEventInstance_raft_move_sound.start();
                        FMODEventInstance_raft_idle_sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    }
                }
                else
                {
                    // With no input, the wake particles stop and the idle sound takes over.
                    raftEffectSystem.Stop();
                    FMODEventInstance_raft_move_sound.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    if (idleState != FMOD.Studio.PLAYBACK_STATE.PLAYING && idleState != FMOD.Studio.PLAYBACK_STATE.STARTING && idleState != FMOD.Studio.PLAYBACK_STATE.SUSTAINING)
                    {
                        FMODEventInstance_raft_idle_sound.start();
                    }
                }
            }
        }
    }

    void PlayerTurn(float h, float v)
    {
        if (isOnRaft)
        {
            // Zero movement keeps the last facing, since LookRotation needs a non-zero direction.
            if (playerMovement.normalized.magnitude > 0)
            {
                gameManager.playerInteraction.graphicModel.transform.rotation = Quaternion.LookRotation(playerMovement.normalized);
                raftEffectObject.transform.rotation = Quaternion.LookRotation(-playerMovement.normalized);
            }
        }
    }

    IEnumerator RaftEffect(float timer)
    {
        yield return new WaitForSeconds(timer);
        // With int arguments, Random.Range(0,2) returns 0 or 1, so a moving raft plays the effect
        // with a one-in-two chance every period (2 seconds by default).
        if (playerMovement.normalized.magnitude > 0 && Random.Range(0,2) == 0)
        {
            raftEffectSystem.Play();
        }
        StartCoroutine(RaftEffect(timer));
    }
}
