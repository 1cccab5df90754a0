// Stand-in for the Unity engine: yield instructions, coroutines and Invoke, run by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; m_WaitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_WaitUntil - 1e-5f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;            // what the coroutine waits for
        internal double m_ResumeAt;        // WaitForSeconds target (scaled time)
        internal int m_YieldFrame;         // frame of the last yield
        internal bool m_Done;
        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        public bool isDone => m_IsDone;
        /// <summary>
        /// The value is only stored here, and setting it false holds nothing back. Unity keeps a
        /// scene load from finishing while it is false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            completed?.Invoke(this);
        }
    }

    internal static class Scheduler
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        sealed class InvokeEntry { public MonoBehaviour Owner; public string Method; public double Time; public float Repeat; public bool Cancelled; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void Clear() { s_Running.Clear(); s_Invokes.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Running.ToArray())
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Running.Remove(c);
            // A coroutine waiting on this one goes on at once, as in Unity.
            foreach (Coroutine w in s_Running.ToArray())
                if (!w.m_Done && w.m_Wait == (object)c && !w.m_Owner.m_Destroyed && w.m_Owner.m_GameObject != null && w.m_Owner.m_GameObject.activeInHierarchy)
                    Step(w);
        }

        // Run the coroutine until it yields something that makes it wait.
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Finish(c);
                    Headless.ReportException(e);
                    return;
                }
                if (c.m_Done) return;   // the step stopped its own coroutine (deactivated or destroyed its object)
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                c.m_YieldFrame = Time.frameCount;
                c.m_Wait = y;
                switch (y)
                {
                    case CustomYieldInstruction cy:
                        if (!cy.keepWaiting) continue;
                        return;
                    case IEnumerator nested:
                        c.m_Wait = null;
                        c.m_Stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.m_ResumeAt = Time.s_Time + w.m_Seconds;
                        return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        return;
                    default:
                        return;   // null, WaitForEndOfFrame, WaitForFixedUpdate, anything else: wait a frame
                }
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.m_Wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.m_YieldFrame >= Time.frameCount) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.s_Time >= c.m_ResumeAt - 1e-6;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                MonoBehaviour o = c.m_Owner;
                if (o.m_Destroyed || o.m_GameObject == null || !o.m_GameObject.activeInHierarchy) { Finish(c); continue; }
                bool ready;
                try { ready = Ready(c, endOfFrame); }
                catch (Exception e) { Finish(c); Headless.ReportException(e); continue; }
                if (ready) Step(c);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.s_Time + Math.Max(0, time), Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Cancelled = true;
            s_Invokes.RemoveAll(e => e.Cancelled);
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_Invokes.Exists(e => !e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method));

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled || Time.s_Time < e.Time - 1e-6) continue;
                if (e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                if (e.Repeat > 0) e.Time += e.Repeat;
                else if (e.Repeat == 0) e.Time = Time.s_Time + 1e-9;
                else e.Cancelled = true;
                System.Reflection.MethodInfo m = Lifecycle.Find(e.Owner.GetType(), e.Method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called."); continue; }
                Lifecycle.Call(e.Owner, m);
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }
    }
}
