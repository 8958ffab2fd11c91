// Builds UI objects in code as the scenes' canvases hold them; art is blank.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class Ui
    {
        public static GameObject Canvas(string name)
        {
            GameObject canvas = new GameObject(name, typeof(RectTransform), typeof(Canvas));
            canvas.layer = LayerMask.NameToLayer("UI");
            // GameObject.Find sees only active objects, so one EventSystem is made the first time
            // and later canvases reuse it.
            if (!GameObject.Find("EventSystem"))
            {
                new GameObject("EventSystem", typeof(EventSystem));
            }
            return canvas;
        }

        /// <summary>
        /// Parenting with worldPositionStays false keeps the local layout, and the layer is copied
        /// from the parent, so everything under a canvas stays on UI; passing active false builds
        /// the object hidden.
        /// </summary>
        public static GameObject Panel(Transform parent, string name, bool active = true)
        {
            GameObject panel = new GameObject(name, typeof(RectTransform));
            panel.transform.SetParent(parent, false);
            panel.layer = parent.gameObject.layer;
            panel.SetActive(active);
            return panel;
        }

        public static Text Text(Transform parent, string name, string text = "")
        {
            Text t = Panel(parent, name).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(Transform parent, string name)
        {
            return Panel(parent, name).AddComponent<Image>();
        }

        public static Button Button(Transform parent, string name, UnityAction onClick, string label = null)
        {
            GameObject go = Panel(parent, name);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            // The label becomes a child Text named after the button, e.g. "Play" gives "PlayText";
            // a null onClick adds no listener.
            if (label != null)
            {
                Text(go.transform, name + "Text", label);
            }
            return button;
        }

        public static Slider Slider(Transform parent, string name, float min, float max, float value)
        {
            Slider slider = Panel(parent, name).AddComponent<Slider>();
            // The range is set before the value so the value is clamped to it and rounded: min 0,
            // max 10, value 3.6 gives 4.
            slider.minValue = min;
            slider.maxValue = max;
            slider.wholeNumbers = true;
            slider.value = value;
            return slider;
        }

        public static Toggle Toggle(Transform parent, string name, bool isOn)
        {
            Toggle toggle = Panel(parent, name).AddComponent<Toggle>();
            toggle.isOn = isOn;
            return toggle;
        }
    }
}
