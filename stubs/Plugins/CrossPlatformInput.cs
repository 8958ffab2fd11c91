// Stand-in for Standard Assets' CrossPlatformInputManager: a small working registry of virtual axes and buttons, as its mobile input.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        private static readonly Dictionary<string, int> releasedFrames = new Dictionary<string, int>();

        /// <summary>
        /// A named axis whose value is whatever was last given to Update.
        /// </summary>
        public class VirtualAxis
        {
            private float value;

            public string name { get; private set; }

            public VirtualAxis(string name)
            {
                this.name = name;
            }

            public void Update(float value)
            {
                this.value = value;
            }

            public float GetValue
            {
                get { return value; }
            }
        }

        /// <summary>
        /// Registers the axis under its name, replacing any axis already there.
        /// </summary>
        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axis == null)
            {
                throw new ArgumentNullException(nameof(axis));
            }
            axes[axis.name] = axis;
        }

        public static void UnRegisterVirtualAxis(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            axes.Remove(name);
        }

        public static float GetAxisRaw(string name)
        {
            return Axis(name).GetValue;
        }

        // A button released in one frame reads as up during the next frame only.
        public static bool GetButtonUp(string name)
        {
            return releasedFrames.TryGetValue(name, out int frame) && frame == Time.frameCount - 1;
        }

        public static void SetButtonUp(string name)
        {
            releasedFrames[name] = Time.frameCount;
        }

        /// <summary>
        /// Not part of Standard Assets: forgets every axis and button release, for the engine's reset
        /// between tests.
        /// </summary>
        public static void ResetAll()
        {
            axes.Clear();
            releasedFrames.Clear();
        }

        // Unknown axes are created on first use, as the mobile input does.
        private static VirtualAxis Axis(string name)
        {
            if (!axes.TryGetValue(name, out VirtualAxis axis))
            {
                axis = new VirtualAxis(name);
                axes.Add(name, axis);
            }
            return axis;
        }
    }
}
