// Stand-in for Unity's object lifetime (UnityEngine): registry of live objects, Awake/OnEnable/OnDisable/OnDestroy in Unity's order, held messages while a scene is built, destroys, Invoke timers.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        static readonly List<(Object obj, double time)> s_ToDestroy = new List<(Object, double)>();
        static readonly List<(MonoBehaviour owner, string method, double time)> s_Invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<List<GameObject>> s_Holds = new List<List<GameObject>>();
        static bool s_Removed;

        internal static SceneData BuildingScene;

        public static void Register(GameObject go)
        {
            Objects.Add(go);
            go.m_Scene = BuildingScene ?? SceneManager.ActiveOrDefault();
            if (s_Holds.Count > 0)
            {
                go.m_Held = true;
                s_Holds[s_Holds.Count - 1].Add(go);
            }
        }

        public static void Added(Component c)
        {
            if (c is not Behaviour b) return;
            Behaviours.Add(b);
            RefreshOne(b);
        }

        public static IEnumerable<GameObject> Subtree(GameObject root)
        {
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.m_GameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        static bool CanAwake(Behaviour b) =>
            !b.m_Destroyed && !b.m_GameObject.m_Prefab && !b.m_GameObject.m_Held && b.m_GameObject.activeInHierarchy;

        // After a change of activation under root: OnDisable for those that stop being live (their coroutines stop when the object went inactive),
        // then Awake for those active for the first time, then OnEnable for those that became live.
        public static void Refresh(GameObject root)
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in Subtree(root))
                foreach (Component c in go.m_Components)
                    if (c is Behaviour b) list.Add(b);
            Apply(list);
        }

        public static void RefreshOne(Behaviour b) => Apply(new List<Behaviour> { b });

        static void Apply(List<Behaviour> list)
        {
            foreach (Behaviour b in list)
            {
                if (b.m_Live && !b.ShouldBeLive)
                {
                    b.m_Live = false;
                    b.EngineDisable();
                }
                if (b is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Coroutines.Count > 0 && !mb.m_GameObject.activeInHierarchy)
                    Coroutines.StopAll(mb);
            }
            foreach (Behaviour b in list)
            {
                if (b is MonoBehaviour mb && !mb.m_Awakened && CanAwake(mb))
                {
                    mb.m_Awakened = true;
                    mb.EngineAwake();
                }
            }
            foreach (Behaviour b in list)
            {
                if (!b.m_Live && b.ShouldBeLive)
                {
                    b.m_Live = true;
                    b.EngineEnable();
                }
            }
        }

        // Messages of objects created until EndHold are held, then all get Awake, then OnEnable (as when Unity loads a scene).
        public static void BeginHold() => s_Holds.Add(new List<GameObject>());

        public static void EndHold()
        {
            List<GameObject> batch = s_Holds[s_Holds.Count - 1];
            s_Holds.RemoveAt(s_Holds.Count - 1);
            var list = new List<Behaviour>();
            foreach (GameObject go in batch)
            {
                go.m_Held = false;
                if (go.m_Destroyed || go.m_Prefab) continue;
                foreach (Component c in go.m_Components)
                    if (c is Behaviour b) list.Add(b);
            }
            Apply(list);
        }

        public static void DestroyLater(Object obj, float delay)
        {
            s_ToDestroy.Add((obj, delay > 0f ? Time.s_Time + delay : double.NegativeInfinity));
        }

        // The end-of-frame destroys: those asked this frame and the delayed ones that are due.
        public static void RunDestroys()
        {
            if (s_ToDestroy.Count == 0) return;
            var due = new List<Object>();
            s_ToDestroy.RemoveAll(d =>
            {
                if (d.time > Time.s_Time + 1e-5) return false;
                due.Add(d.obj);
                return true;
            });
            foreach (Object o in due) DestroyNow(o);
        }

        public static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead (" + t.name + ")"); break;
                case Component c: DestroyComponent(c); break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var gos = new List<GameObject>(Subtree(root));
            var list = new List<Behaviour>();
            foreach (GameObject go in gos)
                foreach (Component c in go.m_Components)
                    if (c is Behaviour b) list.Add(b);
            foreach (Behaviour b in list)
                if (b.m_Live) { b.m_Live = false; b.EngineDisable(); }
            foreach (Behaviour b in list)
                if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
            foreach (Behaviour b in list)
                if (b is not MonoBehaviour mb || mb.m_Awakened) b.EngineDestroy();
            root.transform.m_Parent?.m_Children.Remove(root.transform);
            root.transform.m_Parent = null;
            foreach (GameObject go in gos)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Removed = true;
        }

        /// <summary>
        /// A component that another on the same object names in [RequireComponent] is destroyed
        /// here anyway, unlike Unity, which refuses and logs an error.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.m_Live) { b.m_Live = false; b.EngineDisable(); }
                if (b is MonoBehaviour mb) Coroutines.StopAll(mb);
                if (b is not MonoBehaviour mb2 || mb2.m_Awakened) b.EngineDestroy();
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
            s_Removed = true;
        }

        public static void AddInvoke(MonoBehaviour owner, string method, float delay) =>
            s_Invokes.Add((owner, method, Time.s_Time + Math.Max(0f, delay)));

        public static void RunInvokes()
        {
            if (s_Invokes.Count == 0) return;
            var due = new List<(MonoBehaviour owner, string method, double time)>();
            s_Invokes.RemoveAll(i =>
            {
                if (i.owner.m_Destroyed) return true;
                if (i.time > Time.s_Time + 1e-5) return false;
                due.Add(i);
                return true;
            });
            foreach (var i in due)
                if (!i.owner.m_Destroyed && !Messages.Send(i.owner, i.method, null))
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
        }

        public static void Compact()
        {
            if (!s_Removed) return;
            Objects.RemoveAll(o => o.m_Destroyed);
            Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Removed = false;
        }

        // For Engine.Reset: every object is destroyed (with its messages), then all pending work is dropped.
        public static void DestroyAll()
        {
            // OnDestroy handlers may make new objects (a tween runner...): those are destroyed too, a few rounds at most.
            for (int round = 0; round < 5 && Objects.Exists(o => !o.m_Destroyed); round++)
                foreach (GameObject go in Objects.ToArray())
                    if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
            Objects.Clear();
            Behaviours.Clear();
            s_ToDestroy.Clear();
            s_Invokes.Clear();
            s_Holds.Clear();
            BuildingScene = null;
            Coroutines.Clear();
            s_Removed = false;
        }
    }
}
