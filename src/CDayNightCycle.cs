/*
 * Runs game time, lighting, ambience audio and weather through coroutines that Start launches and
 * that each restart themselves. A 0.1-second tick advances currentDayTime, turns the directional
 * light and updates the clock text and the DayTime parameter of two FMOD events. When time crosses
 * into the day or night window, the tick starts parallel fades of ambient colors, light intensity
 * and vignette. A three-second check around the player sets the night vignette lighter or darker,
 * and a weather loop rolls rain or normal weather and re-tints the sky. EnemySpotted and
 * EnemyDespotted ramp the shared spottedEnemies value fed to both FMOD events, and OnDestroy stops
 * the loops and releases the audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Random = UnityEngine.Random;

public class CDayNightCycle : MonoBehaviour
{
    /// <summary>
    /// Incremented on each switch from night state to day state, not when time wraps past
    /// dayTimeMax; shown under the clock text.
    /// </summary>
    public int currentDay = 1;
    public float currentDayTime = 10.5f;
    /// <summary>
    /// Game hours per real second: each 0.1 s tick adds dayTimeSpeed * 0.1, so the default 0.5 runs
    /// a 24-hour day in about 48 seconds.
    /// </summary>
    public float dayTimeSpeed = 0.5f;
    public float dayTimeMax = 24.0f;
    /// <summary>
    /// The day state needs nightEndsAt &lt; time &lt; nightStartsAt - 2, so with defaults it lasts
    /// from 6 to 18. IsNight stays false until after 20, so between 18 and 20 the state is night
    /// while IsNight returns false.
    /// </summary>
    public float nightStartsAt = 20.0f;
    public float nightEndsAt = 6.0f;
    public float nightToDayLerpTime = 4.0f;
    public float dayToNightLerpTime = 4.0f;

    public float lightIntensityDay = 0.7f;
    public float lightIntensityNight = 0.1f;
    public Color dayAmbientSkyColor;
    public Color dayAmbientEquatorColor;
    public Color nightAmbientSkyColor;
    public Color nightAmbientEquatorColor;
    public Light directionalLight;
    public Text text;

    public float vignetteLightIntensity = 0.3f;
    public float vignetteDarkIntensity = 0.6f;
    /// <summary>
    /// Last value written by the vignette fade, used as the start of the next proximity fade so it
    /// continues from the current level.
    /// </summary>
    private float vignetteCurrentIntensity;

    /// <summary>
    /// True while the last check found a Light-layer collider within 5 units of the player;
    /// CEnemySpawner spawns nothing at night while it is set.
    /// </summary>
    public bool lightNearby;
    private int lightsLayerMask;

    public Renderer waterRenderer;
    public Renderer uderwaterRenderer;

    /// <summary>
    /// Forces the next proximity check to reapply the vignette even if lightNearby has not flipped;
    /// that check clears it.
    /// </summary>
    [HideInInspector] public bool lightChanged;

    [HideInInspector] public VignetteAndChromaticAberration vignetteEffect;

    public EdgeDetection edetectionEffect;

    /// <summary>
    /// Day or night as last decided by the time window; comparing against it makes the fades start
    /// once per change.
    /// </summary>
    private EDayNightCycleStates currentState;
    private float lightLerper;
    private bool lerped;

    [EventRef] public string FMODEvent_emb_main;

    private FMOD.Studio.EventInstance FMODEventInstance_emb_main;

    [EventRef] public string FMODEvent_music_main;

    private FMOD.Studio.EventInstance FMODEventInstance_music_main;

    /// <summary>
    /// Seconds between EnemyCount ramp steps; WaitForSeconds resumes no sooner than the next frame,
    /// so each step is usually one frame.
    /// </summary>
    private float EnemySpottedUpdateTickRate = 0.01f;
    public float EnemySpottedUpdateSpeed = 3.0f;
    private float alreadyWaitingForEnemyySpottedSound;
    /// <summary>
    /// Smoothed count sent as the EnemyCount FMOD parameter; each ramp moves it by up to 1, and a
    /// despot ramp stops it at 0.
    /// </summary>
    public float spottedEnemies;


    private UnityStandardAssets.ImageEffects.Bloom bloomEffect;

    private CGameManager gameManager;

    private int smallPartOfTime;
    /// <summary>
    /// Euler angles of the light at Start; the tick keeps x and z and adds 15 degrees of yaw per
    /// game hour, a full turn per 24 hours.
    /// </summary>
    private Vector3 lightLocalRotation;

    public EWeatherStates weatherCurrent;
    public float weatherPeriod;

    // Use this for initialization
    void Start()
    {
        // A missing key reads as 0, which leaves edge detection off; any nonzero value turns it
        // on.
        int edgeDetectionStatus = PlayerPrefs.GetInt("EdgeDetection", 0);
        if (edetectionEffect)
        {
            if (edgeDetectionStatus == 0)
            {
                edetectionEffect.enabled = false;
            }
            else
            {
                edetectionEffect.enabled = true;
            }
        }

        lightLocalRotation = directionalLight.transform.rotation.eulerAngles;
        vignetteEffect = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
        bloomEffect = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Bloom>();
        lightsLayerMask = LayerMask.GetMask("Light");
        // Both events get the current time and enemy count right away, so their parameters match
        // the state before the first tick.
        FMODEventInstance_emb_main = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_emb_main);
        FMODEventInstance_emb_main.start();
        FMODEventInstance_emb_main.setParameterValue("DayTime", currentDayTime);
        FMODEventInstance_emb_main.setParameterValue("EnemyCount", spottedEnemies);

        FMODEventInstance_music_main = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_music_main);
        FMODEventInstance_music_main.start();
        FMODEventInstance_music_main.setParameterValue("DayTime", currentDayTime);
        FMODEventInstance_music_main.setParameterValue("EnemyCount", spottedEnemies);
        // Found by object name; the clock, save, weather and player calls below all go through
        // gameManager.
        GameObject gameManagerObject = GameObject.Find("GAMEMANAGER");
        if (gameManagerObject)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }

        // The first light check happens 3 seconds after Start, then every 3 seconds.
        StartCoroutine(IsThereAnyLightAroundPlayer(3.0f));

        StartCoroutine(CorutinedUpdate());
        StartCoroutine(WeatherChanger());
        List<int> nightHours = new List<int>();
        nightHours.Add(11);
        nightHours.Add(0);

        List<int> dayHours = new List<int>();
        dayHours.Add(1);
        dayHours.Add(2);
        dayHours.Add(3);
        dayHours.Add(4);
        dayHours.Add(5);
        dayHours.Add(6);
        dayHours.Add(7);
        dayHours.Add(8);
        dayHours.Add(9);

        if (gameManager.clock)
        {
            gameManager.clock.SetNightHours(nightHours);
        }

        if (gameManager.clock)
        {
            gameManager.clock.SetDayHours(dayHours);
        }

        if (gameManager.clock)
        {
            gameManager.clock.SetTime(Mathf.RoundToInt(currentDayTime));
        }

        // Uses the same window as the tick, so the first tick sees no transition; the default 10.5
        // starts in day, and currentDay is not incremented for it.
        if (currentDayTime > nightEndsAt && currentDayTime < nightStartsAt - 2.0f)
        {
            currentState = EDayNightCycleStates.day;
            StartCoroutine(LerpAmbientSkyColor(nightAmbientSkyColor, dayAmbientSkyColor, nightToDayLerpTime));
            StartCoroutine(LerpAmbientEquatorColor(nightAmbientEquatorColor, dayAmbientEquatorColor,
                nightToDayLerpTime));
            StartCoroutine(LerpLightIntesity(lightIntensityNight, lightIntensityDay, nightToDayLerpTime));
            // Only the day start fades the vignette; the night start leaves it to the proximity
            // check through lightChanged.
            StartCoroutine(LerpVingetteIntesity(vignetteDarkIntensity, 0.0f, dayToNightLerpTime));
        }
        else
        {
            currentState = EDayNightCycleStates.night;
            StartCoroutine(LerpAmbientSkyColor(dayAmbientSkyColor, nightAmbientSkyColor, dayToNightLerpTime));
            StartCoroutine(LerpAmbientEquatorColor(dayAmbientEquatorColor, nightAmbientEquatorColor,
                dayToNightLerpTime));
            StartCoroutine(LerpLightIntesity(lightIntensityDay, lightIntensityNight, dayToNightLerpTime));
            lightChanged = true;
        }

        WeatherChanged();
    }

    private void OnDestroy()
    {
        // Stops the self-restarting loops first, so none of them sets FMOD parameters after the
        // instances are released.
        StopAllCoroutines();
        // IMMEDIATE cuts the sound without a fade-out; release then frees each stopped instance.
        FMODEventInstance_emb_main.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        FMODEventInstance_music_main.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        FMODEventInstance_emb_main.release();
        FMODEventInstance_music_main.release();
    }

    public bool IsNight()
    {
        // Both bounds are exclusive, so exactly 20.0 and 6.0 count as day.
        if (currentDayTime > nightStartsAt || currentDayTime < nightEndsAt)
        {
            return true;
        }

        return false;
    }

    IEnumerator CorutinedUpdate()
    {
        yield return new WaitForSeconds(0.1f);
        // Yaw is 15 degrees per game hour from the Start rotation; at 10.5 hours it adds 157.5
        // degrees. This uses the time before this tick's advance.
        directionalLight.transform.rotation = Quaternion.Euler(lightLocalRotation.x, lightLocalRotation.y + 15.0f * currentDayTime, lightLocalRotation.z);
        if (gameManager.clock)
        {
            gameManager.clock.SetTime(currentDayTime);
        }

        // Each tick adds the 0.1 second wait's worth of time.
        currentDayTime += dayTimeSpeed * 0.1f;
        // Whole minutes of the fractional hour; for example 10.25 gives 15, which is shown as 10:15.
        smallPartOfTime = (int)((currentDayTime % 1) * 60);
        if (smallPartOfTime < 10)
        {
            text.text = Mathf.Floor(currentDayTime) + ":0" + smallPartOfTime;
        }
        else
        {
            text.text = Mathf.Floor(currentDayTime) + ":" + smallPartOfTime;
        }

        text.text = text.text + " \n День " + currentDay;

        FMODEventInstance_emb_main.setParameterValue("DayTime", currentDayTime);
        FMODEventInstance_music_main.setParameterValue("DayTime", currentDayTime);

        // This runs after the text and FMOD updates, so one tick can show a time just past
        // dayTimeMax before it resets to 0.
        if (currentDayTime > dayTimeMax)
        {
            currentDayTime = 0.0f;
        }

        if (currentDayTime > nightEndsAt && currentDayTime < nightStartsAt - 2.0f)
        {
            if (currentState != EDayNightCycleStates.day)
            {
                // Counts mornings: this runs once per night-to-day switch, and it also shows the
                // saving message and quicksaves.
                currentDay++;

                gameManager.uiSavingMessage.SetActive(true);
                gameManager.world.QuickSave();
                currentState = EDayNightCycleStates.day;
                // WeatherSkyColor keeps the rain darkening across the switch; the equator color
                // and light intensity get no weather change.
                StartCoroutine(LerpAmbientSkyColor(nightAmbientSkyColor, WeatherSkyColor(dayAmbientSkyColor), nightToDayLerpTime));
                StartCoroutine(LerpAmbientEquatorColor(nightAmbientEquatorColor, dayAmbientEquatorColor,
                    nightToDayLerpTime));
                StartCoroutine(LerpLightIntesity(lightIntensityNight, lightIntensityDay, nightToDayLerpTime));
                StartCoroutine(LerpVingetteIntesity(vignetteDarkIntensity, 0f, dayToNightLerpTime));
            }
        }
        else
        {
            // This branch covers from nightStartsAt - 2 onward and after midnight up to
            // nightEndsAt, but the fades start only on the switch.
            if (currentState != EDayNightCycleStates.night)
            {
                currentState = EDayNightCycleStates.night;
                StartCoroutine(LerpAmbientSkyColor(dayAmbientSkyColor, WeatherSkyColor(nightAmbientSkyColor), dayToNightLerpTime));
                StartCoroutine(LerpAmbientEquatorColor(dayAmbientEquatorColor, nightAmbientEquatorColor,
                    dayToNightLerpTime));
                StartCoroutine(LerpLightIntesity(lightIntensityDay, lightIntensityNight, dayToNightLerpTime));

                lightChanged = true;
            }
        }

        // Each tick starts the next and then ends, so a single chain runs until the coroutines are
        // stopped.
        StartCoroutine(CorutinedUpdate());
    }

    /// <summary>
    /// Advances the blend by deltaTime / t each frame, so the fade takes about t seconds, and
    /// copies each value to the water tints. With t of 0, 1 / t is infinity, so one frame writes
    /// from and the loop ends.
    /// </summary>
    private IEnumerator LerpAmbientSkyColor(Color from, Color to, float t)
    {
        float lerper = 0.0f;
        while (lerper < 1)
        {
            RenderSettings.ambientSkyColor = Color.Lerp(from, to, lerper);
            if (waterRenderer)
            {
                // Renderer.material gives this renderer its own material instance, so the tint
                // leaves the shared material unchanged.
                waterRenderer.material.SetColor("_TintColor", RenderSettings.ambientSkyColor);
            }

            if (uderwaterRenderer)
            {
                uderwaterRenderer.material.SetColor("_TintColor", RenderSettings.ambientSkyColor);
            }

            lerper += (1 / t) * Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator LerpAmbientEquatorColor(Color from, Color to, float t)
    {
        float lerper = 0.0f;
        while (lerper < 1)
        {
            RenderSettings.ambientEquatorColor = Color.Lerp(from, to, lerper);
            lerper += (1 / t) * Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator LerpLightIntesity(float from, float to, float t)
    {
        float lerper = 0.0f;
        while (lerper < 1)
        {
            directionalLight.intensity =
                Mathf.Lerp(from, to, lerper);
            lerper += (1 / t) * Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator LerpVingetteIntesity(float from, float to, float t)
    {
        float lerper = 0.0f;
        while (lerper < 1)
        {
            vignetteEffect.intensity = Mathf.Lerp(from, to, lerper);
            // Mirrors the value so the next proximity fade can start from it.
            vignetteCurrentIntensity = vignetteEffect.intensity;
            lerper += (1 / t) * Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Random.Range(0, 3) returns 0, 1 or 2, so rain comes with a one-in-three chance every
    /// weatherPeriod seconds; the result is applied even when unchanged.
    /// </summary>
    private IEnumerator WeatherChanger()
    {
        yield return new WaitForSeconds(weatherPeriod);
        if (Random.Range(0, 3) == 1)
        {
            weatherCurrent = EWeatherStates.rain;
        }
        else
        {
            weatherCurrent = EWeatherStates.normal;
        }

        WeatherChanged();

        StartCoroutine(WeatherChanger());
    }

    /// <summary>
    /// The sky colour under the current weather: rain keeps it darkened, as WeatherChanged darkens it.
    /// </summary>
    Color WeatherSkyColor(Color sky)
    {
        if (weatherCurrent == EWeatherStates.rain)
            sky = new Color(sky.r - 0.5f, sky.g - 0.5f, sky.b - 0.5f, sky.a);
        return sky;
    }

    public void WeatherChanged()
    {
        if (weatherCurrent == EWeatherStates.rain)
        {
            if (gameManager.weather)
            {
                // The int overload excludes the upper bound, so the value passed is 1 to 9.
                gameManager.weather.StartRain(UnityEngine.Random.Range(1, 10));
            }

            Color NewAmbientSkyColor = nightAmbientSkyColor;
            if (currentState == EDayNightCycleStates.day)
            {
                NewAmbientSkyColor = dayAmbientSkyColor;
            }

            // For example, a day sky of (0.8, 0.7, 0.6) becomes (0.3, 0.2, 0.1).
            NewAmbientSkyColor.r -= 0.5f;
            NewAmbientSkyColor.g -= 0.5f;
            NewAmbientSkyColor.b -= 0.5f;

            StartCoroutine(LerpAmbientSkyColor(RenderSettings.ambientSkyColor, NewAmbientSkyColor,
                nightToDayLerpTime));
        }
        else
        {
            // Any state other than rain becomes normal here.
            weatherCurrent = EWeatherStates.normal;
            if (gameManager.weather)
            {
                gameManager.weather.StopAll();
            }

            if (currentState == EDayNightCycleStates.day)
            {
                StartCoroutine(LerpAmbientSkyColor(RenderSettings.ambientSkyColor, dayAmbientSkyColor,
                    nightToDayLerpTime));
            }
            else
            {
                StartCoroutine(LerpAmbientSkyColor(RenderSettings.ambientSkyColor, nightAmbientSkyColor,
                    nightToDayLerpTime));
            }
        }
    }

    /// <summary>
    /// Each call starts its own ramp, so overlapping spots stack, each adding up to 1.
    /// </summary>
    public void EnemySpotted()
    {
        StartCoroutine(EnemySpottedSoundStarter(true));
    }

    public void EnemyDespotted()
    {
        Debug.Log("ENEMY DESPOTTED:" + spottedEnemies);
        StartCoroutine(EnemySpottedSoundStarter(false));
    }

    /// <summary>
    /// Moves spottedEnemies by deltaTime / EnemySpottedUpdateSpeed per step until a total of 1 is
    /// applied. A despot from 0.4 with the default 3 reaches 0 after about 1.2 seconds.
    /// </summary>
    IEnumerator EnemySpottedSoundStarter(bool spotted)
    {
        float adding = 0.0f;
        while (adding < 1.0f)
        {
            adding += Time.deltaTime / EnemySpottedUpdateSpeed;
            if (spotted)
            {
                spottedEnemies += Time.deltaTime / EnemySpottedUpdateSpeed;
            }
            else
            {
                spottedEnemies -= Time.deltaTime / EnemySpottedUpdateSpeed;
            }

            if (spottedEnemies <= 0.0f)
            {
                // Clamps at 0 and pushes adding past 1, so the loop ends after this step.
                adding = 5f;
                spottedEnemies = 0.0f;
            }

            FMODEventInstance_music_main.setParameterValue("EnemyCount", spottedEnemies);
            FMODEventInstance_emb_main.setParameterValue("EnemyCount", spottedEnemies);
            yield return new WaitForSeconds(EnemySpottedUpdateTickRate);
        }
    }

    /// <summary>
    /// When the lit state flips or lightChanged is set, updates lightNearby and, at night only,
    /// fades the vignette over 1 second toward the light or dark level.
    /// </summary>
    IEnumerator IsThereAnyLightAroundPlayer(float timer)
    {
        yield return new WaitForSeconds(timer);
        Collider[] allOverlappingColliders =
            Physics.OverlapSphere(gameManager.playerObject.transform.position, 5.0f, lightsLayerMask);
        if (allOverlappingColliders.Length > 0)
        {
            if (!lightNearby | lightChanged)
            {
                if (currentState == EDayNightCycleStates.night)
                {
                    StartCoroutine(LerpVingetteIntesity(vignetteCurrentIntensity, vignetteLightIntensity, 1.0f));
                }
                lightChanged = false;
                lightNearby = true;
            }
        }
        else
        {
            if (lightNearby || lightChanged)
            {
                if (currentState == EDayNightCycleStates.night)
                {
                    StartCoroutine(LerpVingetteIntesity(vignetteCurrentIntensity, vignetteDarkIntensity, 1.0f));
                }

                lightChanged = false;
                lightNearby = false;
            }
        }

        // Restarts itself with the same interval.
        StartCoroutine(IsThereAnyLightAroundPlayer(timer));
    }
}
