/*
 * Runs a lockpicking minigame over four slider positions. The horizontal axis moves a pick between
 * positions, the vertical axes push the slider under it, and releasing an attack button tries to
 * set that slider. Each CLockerSlider animates itself, while this component starts its rise, reads
 * its slideUP, slideDown and locked flags, and calls TryLock or Reset. A failed try resets every
 * slider, returns the pick to position 0 and takes a lockpick item from the backpack. When every
 * slider reports locked, the locker model moves to its open position and the game manager is told
 * one second later. Input is ignored while interactionLocked is set by the LockInteraction
 * coroutine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.AI;
using System.Collections;

public class CLocker : MonoBehaviour
{

    public Text lockpicksCounterText;
    public Animator cameraAnimator;
    public Animator lockpickAnimator;
    public GameObject lockpickObject;
    /// <summary>
    /// Index into both positions and sliders. LockPickMove keeps it between 0 and 3, so both lists
    /// need at least four entries.
    /// </summary>
    public int lockpickPosition = 0;
    /// <summary>
    /// Pick positions, one per slider. Awake overwrites each entry's x and y with the pick's
    /// starting local position, so only each entry's z matters.
    /// </summary>
    public List<Vector3> positions;
    public List<CLockerSlider> sliders;
    private float positionShift = 1f;
    public GameObject lockerObject;
    public Vector3 lockerClosedPosition;
    public Vector3 lockerOpenedPosition;

    /// <summary>
    /// Target that LockPickMove lerps the pick toward. It is set to positions[lockpickPosition]
    /// whenever the index changes or the lock resets.
    /// </summary>
    private Vector3 lockpickDestination;
    /// <summary>
    /// True from the moment a step starts until the stick is back near centre and the pick is
    /// within 0.01 units of its destination. Holding the stick therefore gives one step per push.
    /// </summary>
    private bool lockpickMoveLock = false;

    /// <summary>
    /// Interpolation factor for a pick step. It grows by deltaTime*10, so it reaches 1 after about
    /// 0.1 s and the pick lands exactly.
    /// </summary>
    private float lerpTimer;

    /// <summary>
    /// Raw axis values read each Update. h steers the pick; vR or v above 0.5 pushes the current
    /// slider.
    /// </summary>
    private float h;
    private float hR;
    private float vR;
    private float v;
    private int tries = 0;

    [FMODUnity.EventRef]
    public string FMODEvent_sound_try;
    private FMOD.Studio.EventInstance FMODEventInstance_sound_try;

    [FMODUnity.EventRef]
    public string FMODEvent_sound_error;
    private FMOD.Studio.EventInstance FMODEventInstance_sound_error;

    [FMODUnity.EventRef]
    public string FMODEvent_sound_good;
    private FMOD.Studio.EventInstance FMODEventInstance_sound_good;

    [FMODUnity.EventRef]
    public string FMODEvent_sound_move;
    private FMOD.Studio.EventInstance FMODEventInstance_sound_move;

    [FMODUnity.EventRef]
    public string FMODEvent_sound_open;
    private FMOD.Studio.EventInstance FMODEventInstance_sound_open;

    [HideInInspector]
    public CGameManager gameManager;
    /// <summary>
    /// Id looked up in the objects collection in Awake to build lickpickItem, the item counted and
    /// withdrawn from the backpack.
    /// </summary>
    public int lickpickItemId;
    [HideInInspector]
    public BIItem lickpickItem;
    /// <summary>
    /// Cached backpack count, refreshed in OnEnable and after each failed try. Update stops all
    /// play while it is zero or less.
    /// </summary>
    private int availableLockpicks;

    private bool interactionLocked = false;

    private void Awake()
    {

        // Falls back to the object named GAMEMANAGER when none was assigned, since Awake needs it
        // at once to build the lockpick item.
        if (gameManager == null)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

        }
        // A single-unit copy of the item, used as the key for counting and taking lockpicks.
        lickpickItem = new BIItem(gameManager.objectsCollection.GetItemById(lickpickItemId));
        lickpickItem.count = 1;

        Vector3 originalPosition;

        originalPosition = lockpickObject.transform.localPosition;

        // Each position keeps its own z but takes x and y from the pick's start, so the pick
        // slides along one axis. Example: pick at (0.2, 0.1, 0) and entry (5, 5, 0.3) become (0.2,
        // 0.1, 0.3).
        for (int i = 0; i < positions.Count; i++)
        {
            originalPosition.z = positions[i].z;
            positions[i] = originalPosition;
        }

        // Instances are created once here and released in OnDestroy. Every start() below is
        // guarded by isValid().
        FMODEventInstance_sound_good = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_sound_good);
        FMODEventInstance_sound_error = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_sound_error);
        FMODEventInstance_sound_try = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_sound_try);
        FMODEventInstance_sound_open = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_sound_open);
        FMODEventInstance_sound_move = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_sound_move);

        lockerObject.transform.localPosition = lockerClosedPosition;
        cameraAnimator.SetTrigger("FlyIn");
    }

    /// <summary>
    /// Runs each time the minigame is shown: it blocks input for one second, restores the starting
    /// state and recounts lockpicks.
    /// </summary>
    private void OnEnable()
    {
        interactionLocked = false;
        StopCoroutine("LockInteraction");
        StartCoroutine(LockInteraction(1f));
        ResetLock();
        lockpickObject.SetActive(true);

        availableLockpicks = gameManager.playerInventory.inventoryBackpack.CountItems(lickpickItem);
        lockpicksCounterText.text = "Отмычки: " + availableLockpicks;
    }

    /// <summary>
    /// Sets per-slider fall speed and lock tolerance. Indexes 0 to 3 are used, so sliders must hold
    /// at least four entries.
    /// </summary>
    public void SetupLock(float speed_1, float speed_2, float speed_3, float speed_4, float distance_1, float distance_2, float distance_3, float distance_4)
    {
        sliders[0].slideSpeed = speed_1;
        sliders[0].lockDistance = distance_1;
        sliders[1].slideSpeed = speed_2;
        sliders[1].lockDistance = distance_2;
        sliders[2].slideSpeed = speed_3;
        sliders[2].lockDistance = distance_3;
        sliders[3].slideSpeed = speed_4;
        sliders[3].lockDistance = distance_4;
    }

    /// <summary>
    /// Feeds range_n into each slider's lockDistance, the largest distance from the success
    /// position that TryLock accepts.
    /// </summary>
    public void SetupLock(CLokerParameters parameters)
    {
        SetupLock(parameters.speed_1, parameters.speed_2, parameters.speed_3, parameters.speed_4, parameters.range_1, parameters.range_2, parameters.range_3, parameters.range_4);
    }

    private void Update()
    {
        // With no lockpicks left, the pick is hidden and the frame ends before any input is read.
        if (availableLockpicks <= 0)
        {
            lockpickObject.SetActive(false);
            return;
        }

        if (interactionLocked)
            return;

        h = CrossPlatformInputManager.GetAxisRaw("Horizontal");
        vR = CrossPlatformInputManager.GetAxisRaw("VerticalA");
        v = CrossPlatformInputManager.GetAxisRaw("Vertical");

        // LockPickMove refuses to step while the current slider is rising or falling. SliderMove
        // only pushes a slider that is idle and not yet locked.
        LockPickMove();

        SliderMove();


        // Fires when either attack button is released. TryLock on the slider under the pick
        // decides the outcome; a slider that is already locked returns true.
        if (CrossPlatformInputManager.GetButtonUp("AttackShort") || CrossPlatformInputManager.GetButtonUp("AttackShortL"))
        {

            if (!sliders[lockpickPosition].TryLock())
            {

                // A failed try resets every slider, including locked ones, so all progress on this
                // lock is lost.
                foreach(CLockerSlider slider in sliders)
                {
                    slider.Reset();
                }

                lockpickPosition = 0;
                lockpickObject.transform.localPosition = positions[lockpickPosition];
                lockpickDestination = positions[lockpickPosition];
                lockpickMoveLock = false;
                lerpTimer = 0;

                tries += 1;

                lockpickAnimator.SetTrigger("Break");

                if (FMODEventInstance_sound_error.isValid())
                    FMODEventInstance_sound_error.start();

                // Withdraws a lockpick. The key's count is set back to 1 before it is used again
                // to recount the backpack.
                gameManager.playerInventory.inventoryBackpack.TakeItem(lickpickItem, 0);
                lickpickItem.count = 1;
                availableLockpicks = gameManager.playerInventory.inventoryBackpack.CountItems(lickpickItem);
                lockpicksCounterText.text = "Отмычки: " + availableLockpicks;

                // The minigame closes once the last lockpick is used up.
                if (availableLockpicks<=0)
                {
                    StartCoroutine(FailedLockNoLockpicks());
                }                

            }
            else
            {
                // The lock opens only when every slider reports locked. Otherwise a success just
                // plays the good sound.
                bool isFinished = true;
                foreach(CLockerSlider lockSlider in sliders)
                {
                    if (!lockSlider.locked)
                    {
                        isFinished = false;
                        break;
                    }
                }

                if (FMODEventInstance_sound_good.isValid())
                    FMODEventInstance_sound_good.start();

                // A missing open sound leaves the lock to open silently.
                if (isFinished)
                {
                    if (FMODEventInstance_sound_open.isValid())
                        FMODEventInstance_sound_open.start();
                    // Moves the locker to its open pose and flies the camera out. LockIsOpened
                    // reports the unlock after one second.
                    lockerObject.transform.localPosition = lockerOpenedPosition;
                    cameraAnimator.SetTrigger("FlyOut");                    
                    StartCoroutine(LockIsOpened());
                }

            }

        }
    }

    /// <summary>
    /// Closes the minigame through the inventory one second after the last lockpick breaks.
    /// </summary>
    IEnumerator FailedLockNoLockpicks()
    {
        yield return new WaitForSeconds(1f);
        gameManager.playerInventory.CloseLockPick();
    }

    /// <summary>
    /// Restores the start state: sliders cleared, pick at position 0 with no pending step, tries
    /// zeroed, locker closed and camera fly-in triggered. OnEnable calls it.
    /// </summary>
    public void ResetLock()
    {
        foreach(CLockerSlider slider in sliders)
        {
            slider.Reset();
        }
        lockpickPosition = 0;
        lockpickObject.transform.localPosition = positions[lockpickPosition];
        lockpickDestination = positions[lockpickPosition];
        lockpickMoveLock = false;
        lerpTimer = 0;
        tries = 0;
        lockerObject.transform.localPosition = lockerClosedPosition;
        if (FMODEventInstance_sound_error.isValid())
            FMODEventInstance_sound_error.start();
        cameraAnimator.SetTrigger("FlyIn");
    }

    /// <summary>
    /// Works in three states. When idle over a still slider, |h| above 0.5 steps the pick by one
    /// within 0 to 3. Once the stick is back within ±0.1 and the pick has arrived, stepping is
    /// unlocked. Otherwise the pick keeps lerping. Example: h = 0.8 at position 1 moves the pick to
    /// 2 and locks stepping until h returns near 0.
    /// </summary>
    private void LockPickMove() {
        if (!lockpickMoveLock && !sliders[lockpickPosition].slideUP && !sliders[lockpickPosition].slideDown)
        {
            if (h > 0.5 && lockpickPosition < 3)
            {
                lerpTimer = 0;
                lockpickMoveLock = true;
                lockpickPosition += 1;
                lockpickDestination = positions[lockpickPosition];

                if (FMODEventInstance_sound_move.isValid())
                    FMODEventInstance_sound_move.start();
            }
            else
            if (h < -0.5 && lockpickPosition > 0)
            {
                lerpTimer = 0;
                lockpickMoveLock = true;
                lockpickPosition -= 1;
                lockpickDestination = positions[lockpickPosition];

                if (FMODEventInstance_sound_move.isValid())
                    FMODEventInstance_sound_move.start();
            }  
        }
        else
        if (h < 0.1 && h > -0.1 && Vector3.Distance(lockpickDestination, lockpickObject.transform.localPosition) < 0.01f)
        {
            lockpickMoveLock = false;
        }
        else
        {            
            lerpTimer += Time.deltaTime * 10;
            // Lerps from the current position with a growing factor, so the motion eases out and
            // lands when the factor reaches 1.
            lockpickObject.transform.localPosition = Vector3.Lerp(lockpickObject.transform.localPosition, lockpickDestination, lerpTimer);
        }
    }

    /// <summary>
    /// Starts the current slider's rise when either vertical axis passes 0.5. The slider then
    /// animates itself. Input stays blocked for 0.5 s, so a try can only follow after that.
    /// </summary>
    private void SliderMove() {

        if (!sliders[lockpickPosition].slideUP && !sliders[lockpickPosition].slideDown && !sliders[lockpickPosition].locked)
        {
            if (vR > 0.5 || v > 0.5)
            {               

                sliders[lockpickPosition].slideUP = true;
                lockpickAnimator.SetTrigger("Jump");

                if (FMODEventInstance_sound_try.isValid())
                    FMODEventInstance_sound_try.start();

                StartCoroutine(LockInteraction(0.5f));

            }
        }       
    }

    IEnumerator LockIsOpened()
    {
        yield return new WaitForSeconds(1f);
        gameManager.playerInventory.LockUnlocked();
    }

    /// <summary>
    /// Sets interactionLocked for timer seconds, then clears it.
    /// </summary>
    IEnumerator LockInteraction(float timer)
    {
        interactionLocked = true;
        yield return new WaitForSeconds(timer);
        interactionLocked = false;
    }

    /// <summary>
    /// Releases the five event instances created in Awake.
    /// </summary>
    private void OnDestroy()
    {
        FMODEventInstance_sound_good.release();
        FMODEventInstance_sound_error.release();
        FMODEventInstance_sound_try.release();
        FMODEventInstance_sound_open.release();
        FMODEventInstance_sound_move.release();
    }
}

/// <summary>
/// Serializable tuning for SetupLock. speed_n goes to slideSpeed and range_n to lockDistance of
/// slider n-1, with defaults of 0.05 and 0.25.
/// </summary>
[Serializable]
public class CLokerParameters
{
    public float speed_1 = 0.05f;
    public float speed_2 = 0.05f;
    public float speed_3 = 0.05f;
    public float speed_4 = 0.05f;
    public float range_1 = 0.25f;
    public float range_2 = 0.25f;
    public float range_3 = 0.25f;
    public float range_4 = 0.25f;
}
