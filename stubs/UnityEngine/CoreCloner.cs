// Stand-in for Unity's Instantiate (UnityEngine): copies a GameObject hierarchy with its components and their fields; references into the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // With a parent, the copy keeps the original's local values (or, worldSpace, its world placement or the one given).
        public static Object Clone(Object original, (Vector3 position, Quaternion rotation)? placement, Transform parent, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CopyFields(original, Activator.CreateInstance(original.GetType(), true),
                    new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            // Copy the hierarchy and its components first, so every reference can then be pointed at its copy.
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CopyObject(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
                if (from is not Transform) CopyFields(from, to, map);

            Transform rt = root.transform;
            if (parent != null)
            {
                (Vector3 position, Quaternion rotation) world = placement ?? (source.transform.position, source.transform.rotation);
                Vector3 scale = source.transform.lossyScale, ps = parent.lossyScale;
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
                foreach (GameObject go in Lifecycle.Subtree(root))
                {
                    go.m_Scene = parent.m_GameObject.m_Scene;
                    go.m_Prefab = parent.m_GameObject.m_Prefab;
                }
                if (worldSpace)
                {
                    rt.position = world.position;
                    rt.rotation = world.rotation;
                    rt.m_LocalScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
                }
            }
            else if (placement.HasValue)
            {
                rt.m_LocalPosition = placement.Value.position;
                rt.m_LocalRotation = placement.Value.rotation;
            }
            Lifecycle.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CopyObject(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = src.tag,
                layer = src.layer,
            };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && t is RectTransform r) r.m_SizeDelta = sr.m_SizeDelta;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (copy is Behaviour b) b.m_Enabled = ((Behaviour)c).m_Enabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.m_Children)
                CopyObject(child.m_GameObject, t, map, pairs);
            foreach (Component c in go.m_Components)
                if (c is Behaviour b) Lifecycle.Behaviours.Add(b);
            return go;
        }

        // All instance fields of the type and its bases, up to the engine's own Object/Component/Behaviour/MonoBehaviour.
        static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                     && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        list.Add(f);
                return s_Fields[type] = list.ToArray();
            }
        }

        static object CopyFields(object from, object to, Dictionary<object, object> map)
        {
            // Every instance field is copied here, private and non-serialized ones included, while
            // Unity's Instantiate copies only serialized fields and leaves the others as a newly
            // made instance has them.
            foreach (FieldInfo f in FieldsOf(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            return to;
        }

        // Engine objects are remapped (or kept); arrays, lists, dictionaries, sets and [Serializable] classes are copied; delegates are rebound to the copies of their targets.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            Type type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (value is Object o) return map.TryGetValue(o, out object copy) ? copy : o;
            if (map.TryGetValue(value, out object done)) return done;
            switch (value)
            {
                // Unity does not serialize delegates, so its copy keeps a new instance's delegate
                // fields; this stub copies them and points each target inside the hierarchy at its
                // copy.
                case Delegate d:
                    return Rebind(d, map);
                case Array a:
                {
                    var arr = (Array)a.Clone();
                    map[value] = arr;
                    if (a.Rank == 1 && !type.GetElementType().IsValueType)
                        for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                }
                case IList list when IsGenericCollection(type):
                {
                    var copy = (IList)Activator.CreateInstance(type);
                    map[value] = copy;
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
                }
                // Dictionaries, sets and other generic collections are copied here as well, though
                // Unity does not serialize them and leaves such fields as a new instance has them.
                case IDictionary dict when IsGenericCollection(type):
                {
                    var copy = (IDictionary)Activator.CreateInstance(type);
                    map[value] = copy;
                    foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                    return copy;
                }
            }
            if (IsGenericCollection(type) && value is IEnumerable items && type.GetConstructor(Type.EmptyTypes) != null)
            {
                MethodInfo add = type.GetMethod("Add");
                if (add != null && add.GetParameters().Length == 1)
                {
                    object copy = Activator.CreateInstance(type);
                    map[value] = copy;
                    foreach (object item in items) add.Invoke(copy, new[] { CopyValue(item, map) });
                    return copy;
                }
            }
            if (IsSerializableClass(type))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                return CopyFields(value, copy, map);
            }
            // A class that is neither a collection nor [Serializable] is shared by original and
            // copy in this stub, whereas Unity leaves such a field as a new instance has it.
            return value;
        }

        static bool IsGenericCollection(Type type) => type.IsGenericType && type.Namespace == "System.Collections.Generic";

        static bool IsSerializableClass(Type type)
        {
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                if (t.IsDefined(typeof(SerializableAttribute), false)) return true;
            return false;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate one = part;
                if (part.Target != null && map.TryGetValue(part.Target, out object target) && target != part.Target)
                    one = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, one);
            }
            return result;
        }
    }
}
