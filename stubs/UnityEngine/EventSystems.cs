// Stand-in for Unity's UnityEngine.EventSystems: EventSystem, event data, handler interfaces, EventTrigger, ExecuteEvents.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentValue;

        // Set by the start: true while it delivers a UI command, false for a tap on the world.
        public bool pointerOverUI;

        // The last enabled EventSystem; if that one is gone, any active one.
        public static EventSystem current
        {
            get
            {
                if (currentValue && currentValue.isActiveAndEnabled)
                {
                    return currentValue;
                }
                foreach (Behaviour b in EngineHost.behaviours)
                {
                    if (b is EventSystem es && es && es.isActiveAndEnabled)
                    {
                        currentValue = es;
                        return es;
                    }
                }
                return null;
            }
            set
            {
                currentValue = value;
            }
        }

        /// <summary>
        /// Unity answers this with a raycast through the current input module and also accepts a
        /// pointer id; this stub takes no id and only returns pointerOverUI.
        /// </summary>
        public bool IsPointerOverGameObject()
        {
            return pointerOverUI;
        }

        protected void OnEnable()
        {
            currentValue = this;
        }

        protected void OnDisable()
        {
            if (ReferenceEquals(currentValue, this))
            {
                currentValue = null;
            }
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// Unity's BaseEventData exposes currentInputModule, selectedObject and Use() through the
        /// event system it holds; this stub keeps the reference but exposes nothing from it.
        /// </summary>
        readonly EventSystem eventSystemValue;

        public BaseEventData(EventSystem eventSystem)
        {
            eventSystemValue = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            /// <summary>
            /// Unity also defines Right = 1 and Middle = 2; this stub has only Left, so no other
            /// button can be named.
            /// </summary>
            Left = 0
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        // Screen pixels.
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        // Null: the canvases are screen-space overlay.
        public Camera pressEventCamera { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    // Unity's order.
    public enum EventTriggerType
    {
        /// <summary>
        /// Unity's enum also has PointerEnter = 0, PointerExit = 1 and the scroll, selection, move,
        /// submit and cancel types; only these seven exist in this stub, and EventTrigger fires
        /// only these.
        /// </summary>
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Drop = 6,
        BeginDrag = 13,
        EndDrag = 14
    }

    // Calls the entries whose event type matches the event it receives.
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get
            {
                if (m_Delegates == null)
                {
                    m_Delegates = new List<Entry>();
                }
                return m_Delegates;
            }
            set { m_Delegates = value; }
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry != null && entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerDown, eventData);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerUp, eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Execute(EventTriggerType.PointerClick, eventData);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            Execute(EventTriggerType.BeginDrag, eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Execute(EventTriggerType.Drag, eventData);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            Execute(EventTriggerType.EndDrag, eventData);
        }

        public virtual void OnDrop(PointerEventData eventData)
        {
            Execute(EventTriggerType.Drop, eventData);
        }
    }

    // Delivers an event to the handler components of an object, as the input module does.
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static readonly EventFunction<IPointerDownHandler> pointerDown = (h, d) => h.OnPointerDown((PointerEventData)d);
        static readonly EventFunction<IPointerUpHandler> pointerUp = (h, d) => h.OnPointerUp((PointerEventData)d);
        static readonly EventFunction<IPointerClickHandler> pointerClick = (h, d) => h.OnPointerClick((PointerEventData)d);
        static readonly EventFunction<IBeginDragHandler> beginDrag = (h, d) => h.OnBeginDrag((PointerEventData)d);
        static readonly EventFunction<IDragHandler> drag = (h, d) => h.OnDrag((PointerEventData)d);
        static readonly EventFunction<IEndDragHandler> endDrag = (h, d) => h.OnEndDrag((PointerEventData)d);
        static readonly EventFunction<IDropHandler> drop = (h, d) => h.OnDrop((PointerEventData)d);

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return pointerDown; }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return pointerUp; }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return pointerClick; }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return beginDrag; }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return drag; }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return endDrag; }
        }

        public static EventFunction<IDropHandler> dropHandler
        {
            get { return drop; }
        }

        // Calls functor on each active, enabled component of target implementing T; true if there was one.
        // As in Unity, an exception in a handler is logged and the others still run.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> found = new List<T>();
            if (!go || !go.activeInHierarchy)
            {
                return found;
            }
            foreach (T handler in go.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled)
                {
                    continue;
                }
                found.Add(handler);
            }
            return found;
        }
    }
}
