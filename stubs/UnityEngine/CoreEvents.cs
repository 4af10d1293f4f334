// Stand-in for Unity's events (UnityEngine.Events.UnityEvent, UnityAction): the scene's calls (with their arguments) and the listeners called in order, skipping those whose target object was destroyed (as Unity does).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> m_Listeners = new List<Delegate>();
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        // Host API: what the event calls, each with the argument the scene gives it (none for a listener
        // added in code); the Player finds a button by its handler.
        public IEnumerable<(Delegate Call, object Argument)> Calls
        {
            get
            {
                foreach (PersistentCall p in m_PersistentCalls) yield return (p.Call, p.Argument);
                foreach (Delegate d in m_Listeners) yield return (d, null);
            }
        }

        protected void Add(Delegate d)
        {
            if (d != null) m_Listeners.Add(d);
        }

        protected void Remove(Delegate d)
        {
            int i = m_Listeners.FindIndex(x => x.Equals(d));
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        protected IEnumerable<T> Live<T>() where T : Delegate
        {
            foreach (Delegate d in m_Listeners.ToArray())
                if (!(d.Target is Object o && o == null)) yield return (T)d;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        // Host API: a call as a scene file wires it, with a fixed argument (Unity's persistent call).
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) => m_PersistentCalls.Add(new PersistentCall<T>(call, argument));

        // The scene's calls first, then those added in code, as Unity does.
        public void Invoke()
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
                if (!(p.Call.Target is Object o && o == null)) p.Invoke();
            foreach (UnityAction a in Live<UnityAction>()) a();
        }
    }

    abstract class PersistentCall
    {
        public abstract Delegate Call { get; }
        public abstract object Argument { get; }
        public abstract void Invoke();
    }

    [Serializable]
    sealed class PersistentCall<T> : PersistentCall
    {
        UnityAction<T> m_Call;
        T m_Argument;

        public PersistentCall(UnityAction<T> call, T argument) { m_Call = call; m_Argument = argument; }

        public override Delegate Call => m_Call;
        public override object Argument => m_Argument;
        public override void Invoke() => m_Call(m_Argument);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in Live<UnityAction<T0>>()) a(arg0);
        }
    }
}
