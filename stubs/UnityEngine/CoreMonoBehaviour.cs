// Stand-in for Unity's MonoBehaviour (UnityEngine): message methods found by name (cached per type), coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines can be started only from an IEnumerator and stopped only by their Coroutine
    /// handle, and Invoke is the only timer call; Unity's MonoBehaviour also has string-named
    /// coroutines, StopAllCoroutines, CancelInvoke and InvokeRepeating.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awakened;
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        Messages m_Messages;

        internal Messages Msg => m_Messages ??= Messages.For(GetType());

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this) Coroutines.Stop(routine);
        }

        public void Invoke(string methodName, float time) => Lifecycle.AddInvoke(this, methodName, time);

        internal override void EngineAwake() => Messages.Call(this, Msg.Awake);
        internal override void EngineEnable() => Messages.Call(this, Msg.OnEnable);
        internal override void EngineDisable() => Messages.Call(this, Msg.OnDisable);
        internal override void EngineDestroy() => Messages.Call(this, Msg.OnDestroy);
    }

    // The message methods of one MonoBehaviour type, compiled once to open delegates.
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public Func<MonoBehaviour, object> Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
        readonly Type m_Type;
        readonly Dictionary<string, MethodInfo> m_ByName = new Dictionary<string, MethodInfo>();

        Messages(Type type)
        {
            m_Type = type;
            Awake = Compile("Awake");
            OnEnable = Compile("OnEnable");
            Start = Compile("Start");
            Update = Compile("Update");
            LateUpdate = Compile("LateUpdate");
            OnDisable = Compile("OnDisable");
            OnDestroy = Compile("OnDestroy");
        }

        public static Messages For(Type type)
        {
            lock (s_Cache)
            {
                if (!s_Cache.TryGetValue(type, out Messages m)) s_Cache[type] = m = new Messages(type);
                return m;
            }
        }

        // A method of that name declared on the type or a base type below MonoBehaviour; with no parameter, or one when an argument is sent.
        MethodInfo Find(string name, bool withArg)
        {
            string key = withArg ? name + "/1" : name;
            if (m_ByName.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = m_Type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(Declared))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 || (withArg && n == 1)) { found = mi; if (n == (withArg ? 1 : 0)) break; }
                }
                if (found != null) break;
            }
            m_ByName[key] = found;
            return found;
        }

        Func<MonoBehaviour, object> Compile(string name)
        {
            MethodInfo mi = Find(name, false);
            if (mi == null) return null;
            ParameterExpression p = Expression.Parameter(typeof(MonoBehaviour), "b");
            Expression call = Expression.Call(Expression.Convert(p, mi.DeclaringType), mi);
            Expression body = mi.ReturnType == typeof(void)
                ? Expression.Block(call, Expression.Constant(null))
                : Expression.Convert(call, typeof(object));
            return Expression.Lambda<Func<MonoBehaviour, object>>(body, p).Compile();
        }

        // Runs a message; an exception is logged and does not stop the caller, as in Unity.
        public static void Call(MonoBehaviour b, Func<MonoBehaviour, object> message)
        {
            if (message == null) return;
            try { message(b); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static void CallStart(MonoBehaviour b)
        {
            Func<MonoBehaviour, object> start = b.Msg.Start;
            if (start == null) return;
            try
            {
                if (start(b) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static bool Send(MonoBehaviour b, string name, object value)
        {
            MethodInfo mi = b.Msg.Find(name, value != null);
            if (mi == null) return false;
            object[] args = mi.GetParameters().Length == 1 ? new[] { value } : null;
            try
            {
                if (mi.Invoke(b, args) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }
    }
}
