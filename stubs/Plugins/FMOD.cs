// Stand-in for the FMOD Studio audio API: plain, plays nothing.
using System;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK
    }

    public struct ATTRIBUTES_3D
    {
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING
    }

    /// <summary>
    /// A handle to a sound event. The default value is an invalid handle, as in FMOD; only
    /// RuntimeManager.CreateInstance gives a valid one. Nothing is ever played.
    /// </summary>
    public struct EventInstance
    {
        private readonly bool valid;

        internal EventInstance(bool valid)
        {
            this.valid = valid;
        }

        public bool isValid()
        {
            return valid;
        }

        public RESULT start()
        {
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            return RESULT.OK;
        }

        public RESULT release()
        {
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    public static class RuntimeManager
    {
        /// <summary>
        /// A valid instance for an event path, an invalid one when no path is set.
        /// </summary>
        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return default;
            }
            return new FMOD.Studio.EventInstance(true);
        }

        /// <summary>
        /// Plays an event once: an instance that is started and released at once.
        /// </summary>
        public static void PlayOneShot(string path)
        {
            FMOD.Studio.EventInstance instance = CreateInstance(path);
            instance.start();
            instance.release();
        }
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody rigidbody = null)
        {
            return default;
        }
    }

    /// <summary>
    /// Marks a string field as holding an FMOD event path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }
}
