/*
 * Drives rain visuals and sound. StartRain plays the rain particles with emission scaled by
 * density and starts the weather sound event; StopAll stops both and zeroes the sound's
 * parameters.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;

public class CWeather : MonoBehaviour
{
    public GameObject rainObject;

    public ParticleSystem rainParticleSystem;

    [EventRef]
    public string FMODEvent_weather;

    EventInstance FMODEventInstance_weather;

    // Use this for initialization
    private void Awake()
    {
        // The sound instance is created only when an event path is set; StartRain checks isValid
        // before using it.
        if (FMODEvent_weather.Length > 0)
        {
            FMODEventInstance_weather = RuntimeManager.CreateInstance(FMODEvent_weather);
        }
    }

    public void StartRain(int density)
    {
        rainParticleSystem.Play();
        ParticleSystem.EmissionModule emission = rainParticleSystem.emission;
        // Example: density 4 gives 60 particles per second and a wt_RAIN value of 0.
        emission.rateOverTime = 15 * density;

        if (FMODEventInstance_weather.isValid())
        {
            FMODEventInstance_weather.setParameterValue("wt_RAIN", density-4);
            FMODEventInstance_weather.start();
        }
    }

    public void StopAll()
    {
        rainParticleSystem.Stop();
        FMODEventInstance_weather.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        FMODEventInstance_weather.setParameterValue("wt_WIND", 0);
        FMODEventInstance_weather.setParameterValue("wt_RAIN", 0);
    }
}
