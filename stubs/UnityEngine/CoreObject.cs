// Stand-in for Unity's Object (UnityEngine.Object): destroyed objects compare equal to null; Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal bool m_Destroyed;
        readonly int m_Id = ++s_NextId;
        string m_Name = string.Empty;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? string.Empty;
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a)) return IsNull(b);
            return !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => m_Id;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Clone(original, (position, rotation), null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Cloner.Clone(original, null, parent, false);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Lifecycle.DestroyLater(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// allowDestroyingAssets is ignored, so a registered prefab is destroyed like any other
        /// object; Unity refuses to destroy an asset with DestroyImmediate unless that flag is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.m_Prefab) return;
            go.SetScene(SceneManager.DontDestroyOnLoadScene);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Lifecycle.Objects)
            {
                if (go.m_Destroyed || go.m_Prefab || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) return c;
                if (type.IsInstanceOfType(go)) return go;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Lifecycle.Objects)
            {
                if (go.m_Destroyed || go.m_Prefab || !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.m_Components)
                    if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
    }
}
