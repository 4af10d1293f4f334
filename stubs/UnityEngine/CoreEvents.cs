// Stand-in for Unity's events (UnityEngine.Events.UnityEvent, UnityAction): listeners called in order, skipping those whose target object was destroyed (as Unity does).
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

        // Host API: what the event calls (the Player finds a button by its handler).
        public IEnumerable<Delegate> Listeners => m_Listeners;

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

        public void Invoke()
        {
            foreach (UnityAction a in Live<UnityAction>()) a();
        }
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
