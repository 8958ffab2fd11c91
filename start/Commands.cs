// The typed commands: each turns into the input a player's touch would give, then runs frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Each public command method returns the line to print; the private helpers find objects,
    /// compute pointer points and step frames through EngineHost.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Pointer data of each stick pressed by Stick, keyed by the name exactly as typed, so
        /// Release must use the same string; a second Stick on the same name overwrites the entry.
        /// </summary>
        static readonly Dictionary<string, PointerEventData> heldSticks = new Dictionary<string, PointerEventData>();

        /// <summary>
        /// The first word picks the command and later words are positional; a missing word throws
        /// IndexOutOfRangeException and a bad number FormatException, neither caught here, so they
        /// reach the caller.
        /// </summary>
        public static string Run(string line)
        {
            string[] p = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0)
            {
                return "";
            }
            // Taken before the command runs so that any scene change caused by its frames can be
            // reported afterwards.
            string scene = EngineHost.ActiveScene;
            string result;
            switch (p[0])
            {
                // With four or more words, "tap Tree 1 -2" taps the Tree nearest the player at its
                // point moved by (1, 0, -2) in the world; with three words the third is ignored.
                case "tap": result = p.Length > 3 ? TapWorld(NearestToPlayer(Find(p[1])), new Vector3(Number(p[2]), 0, Number(p[3]))) : Tap(p[1]); break;
                case "set": result = Set(p[1], p[2]); break;
                case "drag": result = Drag(p[1], p[2]); break;
                case "stick": result = Stick(p[1], Number(p[2]), Number(p[3])); break;
                case "release": result = Release(p[1]); break;
                case "key": result = Key(p[1]); break;
                case "wait": result = Wait(Number(p[1])); break;
                case "show": result = Show(p.Length > 1 ? p[1] : null); break;
                // With no radius given, the search radius is 10.
                case "near": result = Near(p.Length > 1 ? Number(p[1]) : 10f); break;
                // Unknown commands return at once, without the scene and quit checks below.
                default: return "unknown command: " + p[0];
            }
            if (EngineHost.ActiveScene != scene)
            {
                result += "\nscene " + EngineHost.ActiveScene;
            }
            if (EngineHost.QuitRequested)
            {
                result += "\napplication quit";
            }
            return result;
        }

        /// <summary>
        /// Invariant culture makes "0.5" parse the same on every locale; "0,5" throws
        /// FormatException.
        /// </summary>
        static float Number(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // NAME, or NAME/N for the Nth active child of NAME from 0 (a grid's cells share one name).
        static GameObject Find(string name)
        {
            // "Grid/2" takes the third active child of Grid, and "Grid/1/0" recurses through two
            // levels. If the part after the last slash is not an integer, the whole string goes to
            // GameObject.Find, which accepts paths. Requiring slash > 0 keeps a leading slash out
            // of this branch.
            int slash = name.LastIndexOf('/');
            if (slash > 0 && int.TryParse(name.Substring(slash + 1), out int index))
            {
                GameObject child = Find(name.Substring(0, slash)).transform.Cast<Transform>()
                    .Select(t => t.gameObject).Where(g => g.activeInHierarchy).ElementAtOrDefault(index);
                // Only active children are counted, and ElementAtOrDefault returns null past the
                // end, which becomes the exception.
                return child ? child : throw new ArgumentException("no active child " + name);
            }
            // GameObject.Find returns only active objects, so inactive ones report as missing
            // here.
            GameObject go = GameObject.Find(name);
            if (!go)
            {
                throw new ArgumentException("no active object named " + name);
            }
            return go;
        }

        /// <summary>
        /// UI objects are told apart from world objects by having a RectTransform.
        /// </summary>
        static bool IsUi(GameObject go)
        {
            return go.transform is RectTransform;
        }

        // A world object's point: its collider's centre, else its position.
        static Vector3 WorldPoint(GameObject go)
        {
            // The search includes the object itself, so its own collider comes first; the bounds
            // centre is in world space.
            Collider collider = go.GetComponentInChildren<Collider>();
            return collider ? collider.bounds.center : go.transform.position;
        }

        // A UI object's own position; a world object's through the main camera.
        static Vector2 ScreenPoint(GameObject go)
        {
            // A UI object's transform position is used directly as screen coordinates; a world
            // point is projected through Camera.main.
            return IsUi(go) ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(WorldPoint(go));
        }

        static PointerEventData Pointer(GameObject go)
        {
            Vector2 at = ScreenPoint(go);
            // The press position is set equal to the position so that Stick can offset the drag
            // from it.
            return new PointerEventData(EventSystem.current) { position = at, pressPosition = at };
        }

        /// <summary>
        /// World objects go through the mouse path in TapWorld, and UI objects receive events
        /// directly; a UI object with no Selectable always gets them.
        /// </summary>
        public static string Tap(string name)
        {
            GameObject go = Find(name);
            if (!IsUi(go))
            {
                return TapWorld(NearestToPlayer(go));
            }
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable && !selectable.interactable)
            {
                // A disabled control returns a message rather than throwing, so a script can see
                // the refusal.
                return name + " is not interactable";
            }
            PointerEventData data = Pointer(go);
            // Down, up and click are all delivered before the single frame runs, with no raycast,
            // so only this object's handlers run.
            UiFrame(() =>
            {
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            });
            return "tapped " + name;
        }

        // World objects share names (clones): the one of that name nearest the player.
        static GameObject NearestToPlayer(GameObject go)
        {
            // With no object tagged Player, the found object itself is tapped.
            GameObject player = GameObject.FindWithTag("Player");
            if (!player)
            {
                return go;
            }
            Vector3 at = player.transform.position;
            // Distance is measured to each transform position, not to the collider centre. First
            // throws if no active non-UI object of that name is listed.
            return EngineHost.SceneObjects()
                .Where(g => g.name == go.name && g.activeInHierarchy && !IsUi(g))
                .OrderBy(g => Vector3.Distance(at, g.transform.position))
                .First();
        }

        // A world tap: the mouse goes to the object's screen point (its point moved by x, z in the
        // world, if given), down one frame, up the next.
        static string TapWorld(GameObject go, Vector3 offset = default)
        {
            Camera cam = Camera.main;
            if (!cam)
            {
                throw new ArgumentException("no main camera to tap " + go.name + " through");
            }
            // The screen point is taken once; the camera moving during the two frames does not
            // move the tap.
            Input.SetMousePosition(cam.WorldToScreenPoint(WorldPoint(go) + offset));
            // Cleared so that the press counts as off the UI.
            SetPointerOverUi(false);
            // The press is queued and then one frame runs, so the button is down for exactly that
            // frame before the release is queued and stepped.
            Input.PressMouseButtonNextFrame(0);
            EngineHost.Step();
            Input.ReleaseMouseButtonNextFrame(0);
            EngineHost.Step();
            return "tapped " + go.name;
        }

        static void SetPointerOverUi(bool over)
        {
            if (EventSystem.current)
            {
                EventSystem.current.pointerOverUI = over;
            }
        }

        // UI events arrive between frames with the pointer over the UI, then one frame runs.
        static void UiFrame(Action deliver)
        {
            SetPointerOverUi(true);
            deliver();
            EngineHost.Step();
            SetPointerOverUi(false);
        }

        /// <summary>
        /// A slider is checked before a toggle, so an object with both is set as a slider.
        /// </summary>
        public static string Set(string name, string value)
        {
            GameObject go = Find(name);
            Slider slider = go.GetComponent<Slider>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (slider)
            {
                UiFrame(() => slider.value = Number(value));
                // The value is read back after the frame, so it shows any clamping: "set Volume
                // 150" on a 0–100 slider prints 100.
                return name + " = " + slider.value.ToString(CultureInfo.InvariantCulture);
            }
            if (toggle)
            {
                // bool.Parse takes "true" or "false" in any case and throws on anything else.
                UiFrame(() => toggle.isOn = bool.Parse(value));
                return name + " = " + toggle.isOn;
            }
            throw new ArgumentException(name + " is neither a slider nor a toggle");
        }

        /// <summary>
        /// No pointer down or up is sent, only the drag sequence. The drop goes straight to the
        /// target without a raycast, and all four events fall in one frame.
        /// </summary>
        public static string Drag(string from, string to)
        {
            GameObject source = Find(from);
            GameObject target = Find(to);
            PointerEventData data = Pointer(source);
            UiFrame(() =>
            {
                ExecuteEvents.Execute(source, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
                data.position = ScreenPoint(target);
                // The mouse is moved too, so scripts that read the mouse position see the drop
                // point.
                Input.SetMousePosition(data.position);
                ExecuteEvents.Execute(source, data, ExecuteEvents.dragHandler);
                ExecuteEvents.Execute(target, data, ExecuteEvents.dropHandler);
                ExecuteEvents.Execute(source, data, ExecuteEvents.endDragHandler);
            });
            return "dragged " + from + " to " + to;
        }

        // Presses the on-screen stick and holds it pushed by x, y of its reach until release.
        public static string Stick(string name, float x, float y)
        {
            GameObject go = Find(name);
            IOStick stick = go.GetComponent<IOStick>();
            if (!stick)
            {
                throw new ArgumentException(name + " is not a stick");
            }
            // Reach is a quarter of the base's on-screen width: a base 200 wide at scale 1 gives
            // 50, so "stick Joy 1 0" moves the pointer 50 pixels right of the press.
            float reach = stick.stickBaseTransform.GetComponent<RectTransform>().sizeDelta.x * stick.stickBaseTransform.lossyScale.x / 4;
            PointerEventData data = Pointer(go);
            // Stored before the frame runs, so the stick stays held across later commands until
            // Release.
            heldSticks[name] = data;
            UiFrame(() =>
            {
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(go, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
                // The offset is from the press position, so repeating Stick on a name places the
                // pointer at the new point rather than adding to the old one.
                data.position = data.pressPosition + new Vector2(x, y) * reach;
                ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
            });
            return "holding " + name + " at " + x.ToString(CultureInfo.InvariantCulture) + ", " + y.ToString(CultureInfo.InvariantCulture);
        }

        public static string Release(string name)
        {
            // An unheld name throws. The entry is removed before Find, so it is gone even if Find
            // then throws.
            if (!heldSticks.TryGetValue(name, out PointerEventData data))
            {
                throw new ArgumentException(name + " is not held");
            }
            heldSticks.Remove(name);
            GameObject go = Find(name);
            // As Unity's input module: the pointer goes up, then the drag ends.
            UiFrame(() =>
            {
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(go, data, ExecuteEvents.endDragHandler);
            });
            return "released " + name;
        }

        public static string Key(string button)
        {
            // Only a press is queued, followed by one frame; no release is queued here.
            Input.PressButtonNextFrame(button);
            EngineHost.Step();
            return "pressed " + button;
        }

        public static string Wait(float seconds)
        {
            EngineHost.Run(seconds);
            return "waited " + seconds.ToString(CultureInfo.InvariantCulture) + " s";
        }

        // The active UI under name (or every canvas): names with their texts, sprites and values.
        public static string Show(string name)
        {
            StringBuilder sb = new StringBuilder();
            // A given name is resolved through Find and throws if missing; with no name, every
            // active canvas is listed, snapshotted with ToList.
            IEnumerable<GameObject> roots = name != null
                ? new[] { Find(name) }
                : EngineHost.SceneObjects().Where(g => g.GetComponent<Canvas>() && g.activeInHierarchy).ToList();
            foreach (GameObject root in roots)
            {
                Describe(root, 0, sb);
            }
            // With no name, also the labels the scripts' OnGUI draws over the canvases.
            if (name == null)
            {
                foreach (string label in EngineHost.GuiLabels)
                {
                    // Labels are quoted as they are, without escaping newlines or quotes.
                    sb.Append("OnGUI \"").Append(label).Append("\"\n");
                }
            }
            // The last newline is trimmed; with nothing found the result is an empty string.
            return sb.ToString().TrimEnd('\n');
        }

        /// <summary>
        /// Output is one line per object, indented two spaces per level. An inactive object returns
        /// before printing, and its children are skipped because they are inactive in the hierarchy
        /// too.
        /// </summary>
        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(go.name);
            Text text = go.GetComponent<Text>();
            Image image = go.GetComponent<Image>();
            Slider slider = go.GetComponent<Slider>();
            Toggle toggle = go.GetComponent<Toggle>();
            Selectable selectable = go.GetComponent<Selectable>();
            if (text)
            {
                // Newlines are escaped so that each object's text stays on its own line.
                sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }
            if (image && image.sprite)
            {
                sb.Append(" sprite=").Append(image.sprite.name);
            }
            if (image && image.fillAmount < 1f)
            {
                // Fill appears only below 1, rounded to two places: 0.456 prints as 0.46.
                sb.Append(" fill=").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
            }
            if (slider)
            {
                sb.Append(" value=").Append(slider.value.ToString(CultureInfo.InvariantCulture));
            }
            if (toggle)
            {
                sb.Append(" on=").Append(toggle.isOn);
            }
            if (selectable && !selectable.interactable)
            {
                sb.Append(" (not interactable)");
            }
            sb.Append('\n');
            foreach (Transform child in go.transform)
            {
                Describe(child.gameObject, depth + 1, sb);
            }
        }

        // The player's and the camera's positions, then each world object within the radius.
        public static string Near(float radius)
        {
            GameObject player = GameObject.FindWithTag("Player");
            if (!player)
            {
                return "no player in this scene";
            }
            Vector3 at = player.transform.position;
            StringBuilder sb = new StringBuilder("player at " + at + "\n");
            if (Camera.main)
            {
                sb.Append("camera at ").Append(Camera.main.transform.position).Append('\n');
            }
            // Snapshotted with ToList before filtering.
            foreach (GameObject go in EngineHost.SceneObjects().ToList())
            {
                // Skips inactive and UI objects, objects without their own Collider (a collider on
                // a child does not count), and objects whose root is the player, which covers the
                // player's hierarchy only when the player is itself a root.
                if (!go.activeInHierarchy || IsUi(go) || go.transform.root == player.transform || !go.GetComponent<Collider>())
                {
                    continue;
                }
                float distance = Vector3.Distance(at, go.transform.position);
                // The radius is inclusive and measured between transform positions.
                if (distance <= radius)
                {
                    sb.Append(go.name).Append(' ').Append(go.transform.position).Append(" tag=").Append(go.tag);
                    string health = Health(go);
                    if (health != null)
                    {
                        sb.Append(" health=").Append(health);
                    }
                    sb.Append('\n');
                }
            }
            return sb.ToString().TrimEnd('\n');
        }

        // A script's parameters' health (a building's health field is its full health), or its
        // health field, where it has one.
        static string Health(GameObject go)
        {
            // The first script with a value decides; a health of 0 still counts, because only a
            // missing field gives null.
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                // A script's parameters.health is tried before its own health field.
                object value = FieldValue(FieldValue(script, "parameters"), "health") ?? FieldValue(script, "health");
                if (value != null)
                {
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            return null;
        }

        static object FieldValue(object owner, string field)
        {
            // A null owner gives null. Only instance fields are found, public or not, and private
            // fields declared on base classes are not returned by GetField; properties never
            // match.
            FieldInfo f = owner?.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return f?.GetValue(owner);
        }
    }
}
