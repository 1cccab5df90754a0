// Stand-in for the Unity engine: MonoBehaviour and the lifecycle messages (found by reflection).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Lifecycle.FindMessage(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            Coroutine c = StartCoroutine(routine);
            if (c != null) c.m_MethodName = methodName;
            return c;
        }

        public void StopCoroutine(string methodName) => Scheduler.Stop(this, c => c.m_MethodName == methodName);
        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(this, c => c == routine);
        public void StopAllCoroutines() => Scheduler.Stop(this, c => true);

        // ---- invokes (scaled time) ----
        public void Invoke(string methodName, float time) => Scheduler.AddInvoke(this, methodName, time, -1);
        public void CancelInvoke(string methodName) => Scheduler.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => Scheduler.IsInvoking(this, methodName);
    }

    // Drives Awake/OnEnable/OnDisable/OnDestroy as objects are added, (de)activated and destroyed.
    internal static class Lifecycle
    {
        internal static int s_Suppress;    // while > 0 (building a clone) no callbacks run
        internal static int s_Defer;       // while > 0 (building a scene) callbacks wait until the scene is built
        static readonly List<Behaviour> s_Deferred = new List<Behaviour>();

        // Runs build with Awake/OnEnable held back, then gives them to every object made, in creation order,
        // as Unity does for the objects of a loaded scene (their fields are set before Awake).
        internal static void Deferred(Action build)
        {
            s_Defer++;
            try { build(); }
            finally
            {
                if (--s_Defer == 0)
                {
                    for (int i = 0; i < s_Deferred.Count; i++) Refresh(s_Deferred[i]);
                    s_Deferred.Clear();
                }
            }
        }
        internal static void ClearDeferred() { s_Defer = 0; s_Suppress = 0; s_Deferred.Clear(); }

        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
        }
        static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static Messages For(Type t)
        {
            if (s_Messages.TryGetValue(t, out Messages m)) return m;
            m = new Messages
            {
                Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
                Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0), FixedUpdate = Find(t, "FixedUpdate", 0),
                OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0),
            };
            s_Messages[t] = m;
            return m;
        }

        // Most derived declaration first; private methods of base classes count too.
        internal static MethodInfo Find(Type t, string name, int paramCount)
        {
            var key = (t, name, paramCount);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type c = t; c != null && c != typeof(MonoBehaviour) && c != typeof(ScriptableObject) && c != typeof(object); c = c.BaseType)
            {
                foreach (MethodInfo m in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        // For SendMessage/StartCoroutine(string): one parameter when a value is given, else none (either is accepted).
        internal static MethodInfo FindMessage(Type t, string name, object value)
        {
            MethodInfo m1 = Find(t, name, 1), m0 = Find(t, name, 0);
            if (value != null) return m1 ?? m0;
            return m0 ?? m1;
        }

        internal static object Call(Object target, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Headless.ReportException(e.InnerException ?? e); }
            catch (Exception e) { Headless.ReportException(e); }
            return null;
        }

        // Bring a behaviour's Awake/OnEnable/OnDisable state in line with its object's active state.
        internal static void Refresh(Behaviour b)
        {
            if (s_Suppress > 0 || b.m_Destroyed || b.m_GameObject == null) return;
            if (s_Defer > 0) { if (!s_Deferred.Contains(b)) s_Deferred.Add(b); return; }
            if (!b.m_Awoken && b.m_GameObject.activeInHierarchy)
            {
                b.m_Awoken = true;
                b.EngineAwake();
                if (b is MonoBehaviour mb) Call(mb, For(b.GetType()).Awake);
            }
            bool on = !b.m_Destroyed && b.enabled && b.m_GameObject.activeInHierarchy;
            if (on && !b.m_OnState)
            {
                b.m_OnState = true;
                b.EngineEnable();
                if (b is MonoBehaviour mb) Call(mb, For(b.GetType()).OnEnable);
            }
            else if (!on && b.m_OnState)
            {
                b.m_OnState = false;
                b.EngineDisable();
                if (b is MonoBehaviour mb) Call(mb, For(b.GetType()).OnDisable);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (s_Suppress > 0 || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is Behaviour b) Refresh(b);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray())
                RefreshTree(ch.m_GameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (s_Suppress > 0 || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (!now) StopCoroutinesIn(go);
            RefreshTree(go);
        }

        static void StopCoroutinesIn(GameObject go)
        {
            foreach (Component c in go.m_Components)
                if (c is MonoBehaviour mb) Scheduler.Stop(mb, x => true);
            foreach (Transform ch in go.m_Transform.m_Children) StopCoroutinesIn(ch.m_GameObject);
        }

        // ---- destruction ----
        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    so.m_Destroyed = true;
                    Call(so, Find(so.GetType(), "OnDisable", 0));
                    Call(so, Find(so.GetType(), "OnDestroy", 0));
                    Headless.s_ScriptableObjects.Remove(so);
                    break;
                default: o.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            // OnDisable for everything first, then OnDestroy, as a deactivation followed by destruction.
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is Behaviour b && b.m_OnState && !b.m_Destroyed)
                    {
                        b.m_OnState = false;
                        b.EngineDisable();
                        if (b is MonoBehaviour mb) Call(mb, For(mb.GetType()).OnDisable);
                    }
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        mb.m_Awoken = false;
                        Call(mb, For(mb.GetType()).OnDestroy);
                    }
            go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
            go.m_Transform.m_Parent = null;
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                g.m_Destroyed = true;
                Headless.s_Objects.Remove(g);
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            if (go.m_Destroyed) return;
            into.Add(go);
            foreach (Transform ch in go.m_Transform.m_Children.ToArray()) Collect(ch.m_GameObject, into);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.m_OnState)
                {
                    b.m_OnState = false;
                    b.EngineDisable();
                    if (b is MonoBehaviour mb0) Call(mb0, For(b.GetType()).OnDisable);
                }
                if (b is MonoBehaviour mb && mb.m_Awoken)
                {
                    mb.m_Awoken = false;
                    Call(mb, For(mb.GetType()).OnDestroy);
                }
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
            if (c is MonoBehaviour m) Forget(m);
        }

        static void Forget(MonoBehaviour mb)
        {
            Headless.s_Behaviours.Remove(mb);
            Scheduler.Stop(mb, x => true);
            Scheduler.CancelInvoke(mb, null);
        }
    }
}
