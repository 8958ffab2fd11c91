// Stand-in for Unity's UnityEngine.Object: names, fake null after Destroy, Instantiate and Destroy.
using System;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;
        readonly int instanceId = nextInstanceId++;
        string objectName = "";

        // Set when the engine has really destroyed the object; it then compares equal to null.
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineHost.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A child object here marks the root of its whole hierarchy to be kept, while Unity's
            // DontDestroyOnLoad works only on root objects and logs a warning for any other.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }
    }
}
