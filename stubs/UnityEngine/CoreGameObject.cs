// Stand-in for Unity's GameObject (UnityEngine): components by type, activation, tag, layer, scene membership, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Prefab;
        internal bool m_Held;
        internal SceneData m_Scene;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Lifecycle.Register(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This stub accepts any int as a layer, unlike Unity, which reports an error for a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public Scene scene => new Scene(m_Scene);

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // As in Unity, what a [RequireComponent] names is added first, and UI components get a RectTransform.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (type.Namespace == "UnityEngine.UI" && m_Transform is not RectTransform)
                ReplaceTransform(new RectTransform());
            if (type == typeof(RectTransform))
                return m_Transform as RectTransform ?? ReplaceTransform(new RectTransform());
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Lifecycle.Added(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        RectTransform ReplaceTransform(RectTransform r)
        {
            Transform old = m_Transform;
            r.m_GameObject = this;
            r.m_LocalPosition = old.m_LocalPosition;
            r.m_LocalRotation = old.m_LocalRotation;
            r.m_LocalScale = old.m_LocalScale;
            r.m_Parent = old.m_Parent;
            r.m_Children.AddRange(old.m_Children);
            foreach (Transform c in r.m_Children) c.m_Parent = r;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = r;
            m_Components[0] = r;
            m_Transform = r;
            old.m_Destroyed = true;
            return r;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t && !c.m_Destroyed) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject go in Lifecycle.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (c is T t && !c.m_Destroyed) return t;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (GameObject go in Lifecycle.Subtree(this))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                    if (c is T t && !c.m_Destroyed) found.Add(t);
            }
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Destroyed && Messages.Send(b, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        internal void SetScene(SceneData scene)
        {
            foreach (GameObject go in Lifecycle.Subtree(this)) go.m_Scene = scene;
        }
    }
}
