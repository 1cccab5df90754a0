// Stand-in for the Unity engine: Animator as a state holder.
// It records what it is told (states played, parameters, triggers); nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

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
        internal float m_NormalizedTime, m_Length, m_Speed;
        public bool IsName(string name) => name == m_Name || (m_Name != null && m_Name.EndsWith("." + name)) || Animator.StringToHash(name) == Animator.StringToHash(m_Name ?? "");
        public bool IsTag(string tag) => false;
        public int fullPathHash => Animator.StringToHash(m_Name ?? string.Empty);
        public int shortNameHash => Animator.StringToHash(m_Name ?? string.Empty);
        public int nameHash => fullPathHash;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1;
        public bool loop => false;
        public int tagHash => 0;
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public bool applyRootMotion;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;
        public bool keepAnimatorControllerStateOnDisable;
        public bool logWarnings = true;

        // Recorded state (not in Unity's API, readable by tests).
        [NonSerialized] public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] public readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        [NonSerialized] public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] public readonly HashSet<string> triggers = new HashSet<string>();       // set and not yet reset
        [NonSerialized] public readonly List<string> triggerHistory = new List<string>();        // every SetTrigger, in order
        [NonSerialized] public readonly List<string> playHistory = new List<string>();           // every Play/CrossFade state, in order
        [NonSerialized] readonly Dictionary<int, string> m_LayerState = new Dictionary<int, string>();
        [NonSerialized] readonly Dictionary<int, float> m_LayerWeight = new Dictionary<int, float>();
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
        static string Name(int hash) { lock (s_Names) return s_Names.TryGetValue(hash, out string n) ? n : "#" + hash; }

        public string currentState => State(0);   // not in Unity
        public bool isInitialized => runtimeAnimatorController != null;
        public bool hasBoundPlayables => isInitialized;
        public int layerCount => Math.Max(1, m_LayerWeight.Count);

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_LayerState[Math.Max(0, layer)] = stateName;
            if (layer <= 0) m_StateTime = 0;
            playHistory.Add(stateName);
        }
        public void Play(int stateNameHash) => Play(Name(stateNameHash), -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(Name(stateNameHash), layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(Name(stateNameHash), layer, normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateName, layer);
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float transitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) => Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateHashName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTime);
        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1) => Play(stateName, layer);

        public bool HasState(int layerIndex, int stateID)
        {
            var states = runtimeAnimatorController?.states;
            return states == null || states.Count == 0 || states.Any(s => StringToHash(s) == stateID);
        }

        public void SetTrigger(string name) { triggers.Add(name); triggerHistory.Add(name); }
        public void SetTrigger(int id) => SetTrigger(Name(id));
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void ResetTrigger(int id) => ResetTrigger(Name(id));
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetBool(int id, bool value) => SetBool(Name(id), value);
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public bool GetBool(int id) => GetBool(Name(id));
        public void SetInteger(string name, int value) => integers[name] = value;
        public void SetInteger(int id, int value) => SetInteger(Name(id), value);
        public int GetInteger(string name) => integers.TryGetValue(name, out int v) ? v : 0;
        public int GetInteger(int id) => GetInteger(Name(id));
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => floats[name] = value;
        public void SetFloat(int id, float value) => SetFloat(Name(id), value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(Name(id), value);
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public float GetFloat(int id) => GetFloat(Name(id));

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { m_Name = State(layerIndex) ?? string.Empty, m_Length = 1, m_Speed = speed, m_NormalizedTime = 0 };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public float GetLayerWeight(int layerIndex) => m_LayerWeight.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1 : 0;
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeight[layerIndex] = weight;
        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public void Rebind() { m_LayerState.Clear(); triggers.Clear(); }
        public void Update(float deltaTime) { }
        public void StopPlayback() { }
        public void StartPlayback() { }
    }
}
