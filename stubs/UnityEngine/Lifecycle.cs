// Stand-in for Unity's script lifecycle: Awake, OnEnable, Start, Update, OnDisable, and messages by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static void ComponentAdded(Behaviour b)
        {
            if (!EngineHost.Building && b.gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Call(b, "Awake");
            }
            if (b.enabled && !b.enabledSent && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledSent = true;
                Messages.Call(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            b.enabledSent = false;
            Messages.Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (EngineHost.Building || b.gameObject == null || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (b.enabled)
            {
                Wake(b);
            }
            else if (b.enabledSent)
            {
                Disable(b);
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            if (EngineHost.Building)
            {
                return;
            }
            if (nowActive)
            {
                Activate(go, true);
            }
            else
            {
                Deactivate(go);
            }
        }

        // Awake and OnEnable for every active object in the hierarchy, parents first.
        internal static void Activate(GameObject go, bool children)
        {
            if (!go || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b && !b.destroyed)
                {
                    Wake(b);
                }
            }
            if (children)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    Activate(child.gameObject, true);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is Behaviour b)
                {
                    if (b.enabledSent)
                    {
                        Disable(b);
                    }
                    Coroutines.StopAll(b as MonoBehaviour);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void StartPending()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in EngineHost.behaviours.ToList())
                {
                    if (!b.started && b.awoken && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        any = true;
                        Messages.Call(b, "Start");
                    }
                }
            }
        }

        internal static void CallAll(string message, bool fixedStep)
        {
            foreach (Behaviour b in EngineHost.behaviours.ToList())
            {
                if (!b.started || !b.isActiveAndEnabled)
                {
                    continue;
                }
                if (!fixedStep)
                {
                    b.EngineUpdate();
                }
                if (b is MonoBehaviour && Messages.Has(b.GetType(), message))
                {
                    Messages.Call(b, message);
                }
            }
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();

        // The message methods of that name on the most-derived class that declares one, private included.
        static MethodInfo[] Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (!cache.TryGetValue(key, out MethodInfo[] found))
            {
                found = new MethodInfo[0];
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo[] here = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                    if (here.Length > 0)
                    {
                        found = here;
                        break;
                    }
                }
                cache[key] = found;
            }
            return found;
        }

        internal static bool Has(Type type, string name)
        {
            return Find(type, name).Length > 0;
        }

        internal static void Call(Behaviour b, string name)
        {
            Invoke(b, name, null, false);
        }

        // Returns false when the component has no such method.
        internal static bool Invoke(Component c, string name, object value, bool hasArg)
        {
            MethodInfo[] methods = Find(c.GetType(), name);
            MethodInfo method = null;
            if (hasArg)
            {
                method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, value));
            }
            method = method ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null)
            {
                if (methods.Length > 0)
                {
                    EngineHost.Error("Failed to call function " + name + " of class " + c.GetType().Name + ": the argument does not fit");
                    return true;
                }
                return false;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                object result = method.Invoke(c, args);
                if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        static bool Accepts(Type parameter, object value)
        {
            return value == null ? !parameter.IsValueType : parameter.IsInstanceOfType(value);
        }

        internal static void Send(GameObject go, string name, object value, bool hasArg, bool requireReceiver = true)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= Invoke(c, name, value, hasArg);
                }
            }
            if (!received && requireReceiver)
            {
                EngineHost.Error("SendMessage " + name + " has no receiver! (" + go.name + ")");
            }
        }
    }
}
