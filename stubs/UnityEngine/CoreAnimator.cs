// Stand-in for Unity's Animator (UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController): parameters, triggers, named states of fixed length whose time advances with the frames; transitions and state-end events as the host sets them up.
using System.Collections.Generic;

namespace UnityEngine
{
    // The host's description of a controller: states (length, looping, next state), transitions on a trigger or bool, events sent when a state ends.
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            public string next;
            public float length;
            public bool loop;
            public readonly List<string> endMessages = new List<string>();
        }

        internal readonly Dictionary<string, State> m_States = new Dictionary<string, State>();
        internal readonly List<(string param, bool value, string state)> m_Transitions = new List<(string, bool, string)>();
        internal string m_Default;

        internal State Get(string name)
        {
            if (!m_States.TryGetValue(name, out State s))
                m_States[name] = s = new State { length = Animator.DefaultStateLength };
            return s;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime { get; internal set; }

        public bool IsName(string name) =>
            m_Name != null && (name == m_Name || (name.EndsWith("." + m_Name) && name.Length > m_Name.Length + 1));
    }

    public sealed class Animator : Behaviour
    {
        public static float DefaultStateLength = 0.5f;

        RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        readonly HashSet<string> m_ChangedBools = new HashSet<string>();
        string m_State;
        float m_Time;

        public float speed { get; set; } = 1f;

        RuntimeAnimatorController Controller => m_Controller ??= new RuntimeAnimatorController();

        // Host API: describe the controller (shared with the copies that Instantiate makes).
        public void AddState(string state, float length = -1f, bool loop = false, string next = null)
        {
            RuntimeAnimatorController.State s = Controller.Get(state);
            if (length > 0f) s.length = length;
            s.loop = loop;
            s.next = next;
            if (Controller.m_Default == null) SetDefaultState(state);
        }

        public void SetDefaultState(string state)
        {
            Controller.Get(state);
            Controller.m_Default = state;
            if (m_State == null) m_State = state;
        }

        // parameter "Name": a trigger set, or a bool changed to true; "!Name": a bool changed to false.
        public void AddTransition(string parameter, string state)
        {
            bool value = !parameter.StartsWith("!");
            Controller.Get(state);
            Controller.m_Transitions.Add((value ? parameter : parameter.Substring(1), value, state));
        }

        public void AddStateEndEvent(string state, string messageName) => Controller.Get(state).endMessages.Add(messageName);

        public void SetTrigger(string name) => m_Triggers.Add(name);
        public void ResetTrigger(string name) => m_Triggers.Remove(name);
        public void SetBool(string name, bool value)
        {
            if (GetBool(name) != value) m_ChangedBools.Add(name);
            m_Bools[name] = value;
        }

        public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool v) && v;
        public void SetInteger(string name, int value) => m_Ints[name] = value;
        public void SetFloat(string name, float value) => m_Floats[name] = value;

        // Without a time the state starts over unless it is already playing.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            RuntimeAnimatorController.State s = Controller.Get(stateName);
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (m_State == stateName) return;
                normalizedTime = 0f;
            }
            m_State = stateName;
            m_Time = normalizedTime * s.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null) return default;
            RuntimeAnimatorController.State s = Controller.Get(m_State);
            return new AnimatorStateInfo { m_Name = m_State, normalizedTime = s.length > 0f ? m_Time / s.length : 1f };
        }

        // As in Unity, an Animator that is disabled (or whose object goes inactive) starts again from its default state and parameters.
        internal override void EngineEnable() => Rebind();

        void Rebind()
        {
            m_Floats.Clear();
            m_Ints.Clear();
            m_Bools.Clear();
            m_Triggers.Clear();
            m_ChangedBools.Clear();
            m_State = m_Controller?.m_Default;
            m_Time = 0f;
        }

        // Once a frame, after Update: transitions, then time; a state that ends sends its events and moves to its next state.
        internal void Advance(float dt)
        {
            if (m_Controller == null) return;
            foreach ((string param, bool value, string state) in m_Controller.m_Transitions)
            {
                bool fire = m_ChangedBools.Contains(param) ? GetBool(param) == value : value && m_Triggers.Remove(param);
                if (!fire) continue;
                m_ChangedBools.Remove(param);
                m_State = state;
                m_Time = 0f;
                return;
            }
            m_ChangedBools.Clear();
            if (m_State == null) return;
            RuntimeAnimatorController.State s = m_Controller.Get(m_State);
            float before = m_Time;
            m_Time += dt * speed;
            if (s.length <= 0f) return;
            int cyclesBefore = (int)(before / s.length + 1e-4), cyclesAfter = (int)(m_Time / s.length + 1e-4);
            if (cyclesAfter <= cyclesBefore || (!s.loop && cyclesBefore >= 1)) return;
            if (!s.loop) m_Time = System.Math.Max(m_Time, s.length);
            if (!s.loop && s.next != null)
            {
                m_State = s.next;
                m_Time = 0f;
            }
            foreach (string message in s.endMessages)
                if (!m_Destroyed) gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
