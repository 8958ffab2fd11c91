// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and the UnityEvent the UI fires.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners live in a serialized list, so a cloned prefab keeps its wiring (re-pointed at the clone).
    [Serializable]
    public class UnityEvent
    {
        [SerializeField]
        private List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            Calls().Add(call);
        }

        public void Invoke()
        {
            // A copy, so a listener may add or remove listeners while the event runs.
            foreach (UnityAction call in Calls().ToArray())
            {
                if (call != null)
                {
                    call();
                }
            }
        }

        List<UnityAction> Calls()
        {
            if (m_Calls == null)
            {
                m_Calls = new List<UnityAction>();
            }
            return m_Calls;
        }
    }

    // Abstract in Unity; concrete here so it can be used directly as well as subclassed.
    [Serializable]
    public class UnityEvent<T0>
    {
        // Holds UnityAction<T0> and UnityAction (a call that ignores the argument).
        [SerializeField]
        private List<Delegate> m_Calls = new List<Delegate>();

        // Stands in for an inspector-wired method without parameters (as the scene wires BIUICell.BeginDrag).
        public void AddListener(UnityAction call)
        {
            Calls().Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls().ToArray())
            {
                if (call is UnityAction<T0> withArg)
                {
                    withArg(arg0);
                }
                else if (call is UnityAction plain)
                {
                    plain();
                }
            }
        }

        List<Delegate> Calls()
        {
            if (m_Calls == null)
            {
                m_Calls = new List<Delegate>();
            }
            return m_Calls;
        }
    }
}
