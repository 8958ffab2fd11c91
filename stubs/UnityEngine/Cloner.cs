// Stand-in for Unity's serialization as Instantiate and AddComponent use it: serialized fields, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Public and [SerializeField] instance fields, base classes first, as Unity serializes them.
        internal static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                if (type.BaseType != null && type.BaseType != typeof(object))
                {
                    list.AddRange(Fields(type.BaseType));
                }
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Auto-property backing fields are compiler-generated, so they are skipped
                    // even when marked [field: SerializeField], which Unity does serialize.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false))
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Unity leaves no serialized string, array, list or [Serializable] class null.
        internal static void FillNulls(object o, int depth = 0)
        {
            if (o == null || depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(o);
                if (v != null)
                {
                    if (IsSerializableClass(t))
                    {
                        FillNulls(v, depth + 1);
                    }
                    continue;
                }
                if (t == typeof(string))
                {
                    f.SetValue(o, "");
                }
                else if (t.IsArray && t.GetArrayRank() == 1)
                {
                    f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    f.SetValue(o, Activator.CreateInstance(t));
                }
                else if (IsSerializableClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object created = Activator.CreateInstance(t, true);
                    FillNulls(created, depth + 1);
                    f.SetValue(o, created);
                }
            }
        }
    }

    internal static class Cloner
    {
        static readonly object Skip = new object();

        // A position and rotation given are in place before the clone wakes, as in Unity.
        internal static Object Instantiate(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                foreach (FieldInfo f in Serialization.Fields(original.GetType()))
                {
                    // Each field is copied by plain assignment, so an array or list field ends up
                    // shared by the original and the copy, unlike Unity's Instantiate, which gives
                    // the copy its own serialized data.
                    f.SetValue(copy, f.GetValue(original));
                }
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject root = CloneObjects(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, map);
                    if (from is Behaviour b)
                    {
                        ((Behaviour)pair.Value).SetEnabledSilently(b.enabled);
                    }
                }
            }
            Transform rt = root.transform;
            // When a parent is given, any position and rotation passed are ignored and the clone
            // keeps the source's local values, unlike Unity, which places the clone at the given
            // world position and rotation under that parent.
            if (parent != null)
            {
                rt.parentValue = parent;
                parent.children.Add(rt);
            }
            else
            {
                rt.localPosition = position ?? source.transform.position;
                rt.localRotation = rotation ?? source.transform.rotation;
            }
            if (!EngineHost.Building && root.activeInHierarchy)
            {
                Lifecycle.Activate(root, true);
            }
            return map[original];
        }

        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            Type[] rect = source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            GameObject go = new GameObject(source.name, rect);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            Transform t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachTo(go);
                go.components.Add(copy);
                if (copy is Behaviour b)
                {
                    EngineHost.behaviours.Add(b);
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneObjects(child.gameObject, map);
                childCopy.transform.parentValue = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Serialization.Fields(from.GetType()))
            {
                object v = CopyValue(f.GetValue(from), f.FieldType, map);
                if (v != Skip)
                {
                    f.SetValue(to, v);
                }
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map)
        {
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            // Unity does not serialize delegate fields, so its clone keeps its own initial value;
            // here delegates are copied, and targets inside the cloned hierarchy are moved to
            // their clones.
            if (v is Delegate d)
            {
                return Rebind(d, map);
            }
            Type t = v.GetType();
            // A struct is returned as it is, so any list, array or class it holds stays shared
            // with the original, whereas Unity copies a serialized struct's contents.
            if (t.IsValueType || v is string)
            {
                return v;
            }
            if (v is Array a)
            {
                Type et = t.GetElementType();
                Array copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), et, map);
                    copy.SetValue(e == Skip ? a.GetValue(i) : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                Type et = t.GetGenericArguments()[0];
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, et, map);
                    list.Add(e == Skip ? item : e);
                }
                return list;
            }
            if (Serialization.IsSerializableClass(t))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(v, copy, map);
                return copy;
            }
            // Unity does not serialize other classes: the clone keeps its own initial value.
            return Skip;
        }

        static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate result = null;
            foreach (Delegate single in d.GetInvocationList())
            {
                Delegate part = single;
                if (single.Target is Object target && map.TryGetValue(target, out Object mapped))
                {
                    part = Delegate.CreateDelegate(single.GetType(), mapped, single.Method);
                }
                result = Delegate.Combine(result, part);
            }
            return result;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
