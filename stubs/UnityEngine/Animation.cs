// Stand-in for the Unity engine: Animator as a state holder.
// It records what it is told (states played, parameters, triggers); nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { UnscaledTime = 2 }

    public class RuntimeAnimatorController : Object
    {
        // Not in Unity: the state names the controller holds (HasState answers from it; empty = any state exists).
        // The first is the base layer's entry state.
        public List<string> states = new List<string>();

        // Not in Unity: the base layer's transitions, run as the frame loop advances the animator: from a state (null =
        // any state) to another on a trigger, or with no trigger after exitTime seconds in the state at speed 1.
        public class Transition { public string from, to, trigger; public float exitTime; }
        public List<Transition> transitions = new List<Transition>();
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        public int fullPathHash => Animator.StringToHash(m_Name ?? string.Empty);
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public AnimatorUpdateMode updateMode;

        // Recorded state (not in Unity's API, readable by tests).
        [NonSerialized] public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] public readonly HashSet<string> triggers = new HashSet<string>();       // set and not yet reset
        [NonSerialized] public readonly List<string> triggerHistory = new List<string>();        // every SetTrigger, in order
        [NonSerialized] public readonly List<string> playHistory = new List<string>();           // every Play/CrossFade state, in order
        [NonSerialized] readonly Dictionary<int, string> m_LayerState = new Dictionary<int, string>();
        [NonSerialized] float m_StateTime;
        internal static readonly HashSet<Animator> s_Active = new HashSet<Animator>();

        internal override void EngineEnable() => s_Active.Add(this);
        internal override void EngineDisable() => s_Active.Remove(this);

        string State(int layer) => m_LayerState.TryGetValue(layer, out string s) ? s : layer == 0 && runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0 ? runtimeAnimatorController.states[0] : null;

        // Called by the frame loop after Update: the base layer follows the controller's transitions.
        internal static void AdvanceAll()
        {
            foreach (Animator a in s_Active.ToArray())
            {
                var ts = a.runtimeAnimatorController?.transitions;
                if (ts == null || ts.Count == 0) continue;
                string s = a.State(0);
                a.m_StateTime += (a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * a.speed;
                foreach (RuntimeAnimatorController.Transition t in ts)
                    if ((t.from == null || t.from == s) && t.to != s && (t.trigger != null ? a.triggers.Remove(t.trigger) : a.m_StateTime >= t.exitTime))
                    {
                        a.Play(t.to, 0);
                        break;
                    }
            }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? string.Empty) h = (h ^ c) * 16777619;
                lock (s_Names) s_Names[h] = name;
                return h;
            }
        }

        public string currentState => State(0);   // not in Unity

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_LayerState[Math.Max(0, layer)] = stateName;
            if (layer <= 0) m_StateTime = 0;
            playHistory.Add(stateName);
        }

        public bool HasState(int layerIndex, int stateID)
        {
            var states = runtimeAnimatorController?.states;
            return states == null || states.Count == 0 || states.Any(s => StringToHash(s) == stateID);
        }

        public void SetTrigger(string name) { triggers.Add(name); triggerHistory.Add(name); }
        public void SetBool(string name, bool value) => bools[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { m_Name = State(layerIndex) ?? string.Empty };
    }
}
