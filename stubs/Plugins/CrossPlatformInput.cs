// Stand-in for Standard Assets' CrossPlatformInputManager: a small working registry of virtual axes and buttons, as its mobile input.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        private static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();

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
        /// A named button: down and up each read true during the frame after they were set.
        /// </summary>
        private class VirtualButton
        {
            private const int Never = int.MinValue;

            private bool pressed;
            private int pressedFrame = Never;
            private int releasedFrame = Never;

            public void Pressed()
            {
                if (pressed)
                {
                    return;
                }
                pressed = true;
                pressedFrame = Time.frameCount;
            }

            public void Released()
            {
                pressed = false;
                releasedFrame = Time.frameCount;
            }

            public bool GetButton
            {
                get { return pressed; }
            }

            public bool GetButtonDown
            {
                get { return pressedFrame == Time.frameCount - 1; }
            }

            public bool GetButtonUp
            {
                get { return releasedFrame == Time.frameCount - 1; }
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

        public static float GetAxis(string name)
        {
            return Axis(name).GetValue;
        }

        public static float GetAxisRaw(string name)
        {
            return Axis(name).GetValue;
        }

        public static bool GetButton(string name)
        {
            return Button(name).GetButton;
        }

        public static bool GetButtonDown(string name)
        {
            return Button(name).GetButtonDown;
        }

        public static bool GetButtonUp(string name)
        {
            return Button(name).GetButtonUp;
        }

        public static void SetButtonDown(string name)
        {
            Button(name).Pressed();
        }

        public static void SetButtonUp(string name)
        {
            Button(name).Released();
        }

        /// <summary>
        /// Not part of Standard Assets: forgets every axis and button, for the engine's reset
        /// between tests.
        /// </summary>
        public static void ResetAll()
        {
            axes.Clear();
            buttons.Clear();
        }

        // Unknown axes and buttons are created on first use, as the mobile input does.
        private static VirtualAxis Axis(string name)
        {
            if (!axes.TryGetValue(name, out VirtualAxis axis))
            {
                axis = new VirtualAxis(name);
                axes.Add(name, axis);
            }
            return axis;
        }

        private static VirtualButton Button(string name)
        {
            if (!buttons.TryGetValue(name, out VirtualButton button))
            {
                button = new VirtualButton();
                buttons.Add(name, button);
            }
            return button;
        }
    }
}
