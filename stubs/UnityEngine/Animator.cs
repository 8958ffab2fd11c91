// Stand-in for Unity's Animator: stores parameters; the current state is always "Idle", nothing animates.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public struct AnimatorStateInfo
    {
        string stateName;
        string stateTag;
        float stateLength;
        float stateTime;

        internal AnimatorStateInfo(string name, string tag, float length, float normalizedTime)
        {
            stateName = name;
            stateTag = tag;
            stateLength = length;
            stateTime = normalizedTime;
        }

        public bool IsName(string name)
        {
            return name == stateName;
        }

        public bool IsTag(string tag)
        {
            return tag == stateTag;
        }
    }

    public struct AnimatorClipInfo
    {
        AnimationClip clipValue;
        float weightValue;

        internal AnimatorClipInfo(AnimationClip clip, float weight)
        {
            clipValue = clip;
            weightValue = weight;
        }

        public AnimationClip clip
        {
            get { return clipValue; }
        }
    }

    public class Animator : Behaviour
    {
        // Bools and triggers share one table, as in Unity (GetBool reads a trigger's state).
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        AnimationClip idleClip;

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out bool v) && v;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            ints[name] = value;
        }

        // Nothing consumes a trigger, so it stays set.
        public void SetTrigger(string name)
        {
            bools[name] = true;
        }

        // Every layer sits in a state named "Idle", tagged "idle", 1 s long, at its start.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo("Idle", "idle", 1f, 0f);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (idleClip == null)
            {
                idleClip = new AnimationClip();
                idleClip.name = "Idle";
            }
            return new[] { new AnimatorClipInfo(idleClip, 1f) };
        }
    }
}
