// Stand-in for Unity's Input: mouse, buttons and axes, set by the start and the tests frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Frame numbers; "next frame" is Time.frameCount + 1 (a step counts the frame up first).
        sealed class Press
        {
            public int down = -1;
            public int up = -1;
        }

        static Vector3 mouse;
        static readonly Dictionary<int, Press> mouseButtons = new Dictionary<int, Press>();
        static readonly Dictionary<string, Press> buttons = new Dictionary<string, Press>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseButtons.TryGetValue(button, out Press p) && p.down == Time.frameCount;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return mouseButtons.TryGetValue(button, out Press p) && p.up == Time.frameCount;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttons.TryGetValue(buttonName, out Press p) && p.down == Time.frameCount;
        }

        // The value last set; 0 for an axis never set.
        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        static Press Mouse(int button)
        {
            if (!mouseButtons.TryGetValue(button, out Press p))
            {
                p = new Press();
                mouseButtons[button] = p;
            }
            return p;
        }

        // The stand-in's own controls (not Unity's), for the start and the tests.

        public static void SetMousePosition(Vector3 position)
        {
            mouse = position;
        }

        // Down during the next frame, held from then until released.
        public static void PressMouseButtonNextFrame(int button)
        {
            Mouse(button).down = Time.frameCount + 1;
        }

        // Up during the next frame, and no longer held from then.
        public static void ReleaseMouseButtonNextFrame(int button)
        {
            Mouse(button).up = Time.frameCount + 1;
        }

        // Down and held during the next frame only, up the frame after.
        public static void PressButtonNextFrame(string name)
        {
            Press p = new Press();
            p.down = Time.frameCount + 1;
            p.up = Time.frameCount + 2;
            buttons[name] = p;
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            mouseButtons.Clear();
            buttons.Clear();
            axes.Clear();
        }
    }
}
