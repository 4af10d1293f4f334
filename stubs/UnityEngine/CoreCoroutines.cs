// Stand-in for Unity's coroutines (UnityEngine.Coroutine and the yield instructions): run to the first yield at once, then resumed by the frame loop per their yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Routine, Operation }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal Wait m_Wait;
        internal int m_ReadyFrame;
        internal double m_Until;
        internal Coroutine m_Awaited;
        internal Coroutine m_Child;
        internal AsyncOperation m_Operation;
        internal bool m_Done;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static bool s_AnyDone;

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            owner.m_Coroutines.Add(co);
            s_Running.Add(co);
            Resume(co);
            return co;
        }

        public static void Stop(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            s_AnyDone = true;
            co.m_Owner.m_Coroutines.Remove(co);
            if (co.m_Child != null) Stop(co.m_Child);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            if (owner.m_Coroutines.Count == 0) return;
            foreach (Coroutine c in owner.m_Coroutines.ToArray()) Stop(c);
        }

        public static void Clear() => s_Running.Clear();

        static void Resume(Coroutine co)
        {
            co.m_Child = null;
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.m_Done) return;
            if (!more) { Finish(co); return; }
            Yielded(co, co.m_Routine.Current);
        }

        static void Yielded(Coroutine co, object y)
        {
            co.m_ReadyFrame = Engine.NextFrameNumber;
            switch (y)
            {
                case WaitForSeconds w:
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_Until = Time.s_Time + w.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.m_Wait = Coroutine.Wait.EndOfFrame;
                    co.m_ReadyFrame = Engine.EndOfFrameNumber;
                    break;
                case WaitForFixedUpdate _:
                    // Resumed once per frame, in the FixedUpdate phase that Engine.Step runs
                    // before Start and Update. Unity instead resumes it after each fixed
                    // timestep's FixedUpdate calls, which can happen zero or several times in one
                    // frame.
                    co.m_Wait = Coroutine.Wait.FixedUpdate;
                    break;
                case Coroutine other:
                    WaitFor(co, other);
                    break;
                case AsyncOperation op:
                    co.m_Wait = Coroutine.Wait.Operation;
                    co.m_Operation = op;
                    break;
                case IEnumerator nested:
                    Coroutine child = Start(co.m_Owner, nested);
                    co.m_Child = child;
                    WaitFor(co, child);
                    break;
                default:
                    co.m_Wait = Coroutine.Wait.NextFrame;
                    break;
            }
        }

        static void WaitFor(Coroutine co, Coroutine other)
        {
            if (other.m_Done)
            {
                co.m_Wait = Coroutine.Wait.NextFrame;
                return;
            }
            co.m_Wait = Coroutine.Wait.Routine;
            co.m_Awaited = other;
            (other.m_Waiters ??= new List<Coroutine>()).Add(co);
        }

        // A finished coroutine resumes, in the same frame, those that were waiting for it.
        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_AnyDone = true;
            co.m_Owner.m_Coroutines.Remove(co);
            if (co.m_Waiters == null) return;
            foreach (Coroutine w in co.m_Waiters)
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Routine && w.m_Awaited == co && Alive(w)) Resume(w);
        }

        /// <summary>
        /// A coroutine whose object has become inactive in the hierarchy is stopped only when Run
        /// next reaches it, so reactivating the object before then lets it go on. Unity stops an
        /// object's coroutines as soon as the object is deactivated.
        /// </summary>
        static bool Alive(Coroutine co) => !co.m_Owner.m_Destroyed && co.m_Owner.m_GameObject.activeInHierarchy;

        // Resumes the coroutines whose wait ends in this phase of the frame (in the order they were started).
        public static void Run(Coroutine.Wait phase)
        {
            int frame = Time.frameCount;
            int n = s_Running.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine co = s_Running[i];
                if (co.m_Done || co.m_ReadyFrame > frame) continue;
                if (!Alive(co)) { Stop(co); continue; }
                bool ready;
                switch (co.m_Wait)
                {
                    case Coroutine.Wait.NextFrame: ready = phase == Coroutine.Wait.NextFrame; break;
                    case Coroutine.Wait.Seconds: ready = phase == Coroutine.Wait.NextFrame && Time.s_Time >= co.m_Until - 1e-5; break;
                    case Coroutine.Wait.Operation: ready = phase == Coroutine.Wait.NextFrame && co.m_Operation.isDone; break;
                    case Coroutine.Wait.Routine: ready = phase == Coroutine.Wait.NextFrame && co.m_Awaited.m_Done; break;
                    default: ready = co.m_Wait == phase; break;
                }
                if (ready) Resume(co);
            }
        }

        public static void Compact()
        {
            if (!s_AnyDone) return;
            s_Running.RemoveAll(c => c.m_Done);
            s_AnyDone = false;
        }
    }
}
