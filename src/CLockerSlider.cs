/*
 * Animates a single lock slider. Once CLocker sets slideUP, it eases toward slideTo, then falls
 * back to slideFrom at a rate set by slideSpeed, scaling zipObject alongside. TryLock succeeds if
 * the slider is within lockDistance of slideToSucessfull at that moment; it then snaps both
 * objects to their success pose and freezes until Reset. A tick sound starts at the top and stops
 * on landing or on any try.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CLockerSlider : MonoBehaviour
{

    public Text debugText1;
    public GameObject sliderObject;
    public GameObject zipObject;
    public Vector3 slideFrom;
    public Vector3 slideTo;
    public Vector3 slideToSucessfull;
    public Vector3 ZipScaleFrom;
    public Vector3 ZipScaleTo;
    public Vector3 ZipScaleToSucessfull;

    public float slideSpeed;

    /// <summary>
    /// slideUP and slideDown are exclusive phases. CLocker reads both to block pick steps while the
    /// slider moves.
    /// </summary>
    public bool slideUP = false;
    public bool slideDown = false;
    /// <summary>
    /// Interpolation factor of the current phase, zeroed at each phase change and by Reset.
    /// </summary>
    private float lerpTimer;

    public float lockDistance = 0.1f;   

    public bool locked = false;

    [FMODUnity.EventRef]
    public string FMODEvent_tick;
    private FMOD.Studio.EventInstance FMODEventInstance_tick;

    void Awake()
    {
        // Only y comes from the inspector values; x and z come from the slider's current position,
        // and from its scale for the zip. Example: slider at (1, 0, 2) with slideTo (9, 0.5, 9)
        // gives (1, 0.5, 2).
        Vector3 newPosition = sliderObject.transform.localPosition;
        newPosition.y = slideFrom.y;
        slideFrom = newPosition;
        newPosition.y = slideTo.y;
        slideTo = newPosition;
        newPosition.y = slideToSucessfull.y;
        slideToSucessfull = newPosition;

        newPosition = zipObject.transform.localScale;
        newPosition.y = ZipScaleFrom.y;
        ZipScaleFrom = newPosition;
        newPosition.y = ZipScaleTo.y;
        ZipScaleTo = newPosition;
        newPosition.y = ZipScaleToSucessfull.y;
        ZipScaleToSucessfull = newPosition;

        FMODEventInstance_tick = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_tick);
    }

    void Update()
    {
        // A locked slider stays at its success pose.
        if (!locked)
            SliderMove();
    }

    void SliderMove()
    {
        if (slideUP)
        {
            // On the way up, the factor grows by deltaTime. Within 0.01 of the top, the phase
            // switches to down and the tick starts.
            if (Vector3.Distance(slideTo, sliderObject.transform.localPosition) < 0.01f)
            {                
                slideUP = false;
                slideDown = true;
                lerpTimer = 0;

                if (FMODEventInstance_tick.isValid())
                    FMODEventInstance_tick.start();
            }
            else
            {                
                lerpTimer += Time.deltaTime;
                sliderObject.transform.localPosition = Vector3.Lerp(sliderObject.transform.localPosition, slideTo, lerpTimer);
                zipObject.transform.localScale = Vector3.Lerp(zipObject.transform.localScale, ZipScaleTo, lerpTimer);
            }
        }
        else
        if (slideDown)
        {
            if (Vector3.Distance(slideFrom, sliderObject.transform.localPosition) < 0.01f)
            {
                slideUP = false;
                slideDown = false;
                lerpTimer = 0;

                if (FMODEventInstance_tick.isValid())
                    FMODEventInstance_tick.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            else
            {                
                // On the way down, the factor grows by deltaTime*slideSpeed and is smoothed. At
                // the default 0.05 it reaches 1 after 20 s, so a lower slideSpeed means a slower
                // fall and a longer window to hit the success point.
                lerpTimer += Time.deltaTime * slideSpeed;
                sliderObject.transform.localPosition = Vector3.Lerp(sliderObject.transform.localPosition, slideFrom, Mathf.SmoothStep(0f, 1f, lerpTimer));
                zipObject.transform.localScale = Vector3.Lerp(zipObject.transform.localScale, ZipScaleFrom, Mathf.SmoothStep(0f, 1f, lerpTimer));
            }
        }
    }

    public bool TryLock()
    {
        // A slider that is already locked counts as a success without changing anything.
        if (locked)
            return true;

        if (Vector3.Distance(slideToSucessfull, sliderObject.transform.localPosition) < lockDistance)
        {
            locked = true;
            slideUP = false;
            slideDown = false;
            sliderObject.transform.localPosition = slideToSucessfull;
            zipObject.transform.localScale = ZipScaleToSucessfull;

            if (FMODEventInstance_tick.isValid())
                FMODEventInstance_tick.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

            return true;
        }
        else
        {
            if (FMODEventInstance_tick.isValid())
                FMODEventInstance_tick.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

            return false;
        }
    }

    public void Reset()
    {
        locked = false;
        slideUP = false;
        slideDown = false;
        sliderObject.transform.localPosition = slideFrom;
        zipObject.transform.localScale = ZipScaleFrom;
        lerpTimer = 0;
    }

    /// <summary>
    /// Restarts the tick every (1 - slideSpeed)/5 seconds while slideDown holds. For example,
    /// slideSpeed 0.05 gives 0.19 s.
    /// </summary>
    IEnumerator TickSound()
    {
        if (FMODEventInstance_tick.isValid())
            FMODEventInstance_tick.start();
        yield return new WaitForSeconds((1 - slideSpeed) /5);
        if (slideDown)
            StartCoroutine(TickSound());
    }
}
