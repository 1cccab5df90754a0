// Stand-in for the Unity engine: the headless host (settings and the frame loop that plays the game).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Headless
    {
        // ---- settings (environment variables UNITY_DATA_FOLDER, UNITY_PLATFORM, UNITY_RESOURCES_FOLDER at first use) ----
        public static RuntimePlatform Platform = ParsePlatform(Environment.GetEnvironmentVariable("UNITY_PLATFORM"));
        public static string DataFolder = Env("UNITY_DATA_FOLDER") ?? Path.Combine(Directory.GetCurrentDirectory(), "data");
        public static string ResourcesFolder = Env("UNITY_RESOURCES_FOLDER") ?? Path.Combine(Directory.GetCurrentDirectory(), "Resources");
        public static string StreamingAssetsFolder = Env("UNITY_STREAMING_ASSETS_FOLDER") ?? Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        public static float FrameTime = 1f / 30f;
        public static string DeviceId = "0123456789abcdef0123456789abcdef";
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int ScreenWidth = 1280, ScreenHeight = 720;
        public static float NetworkTimeout = 30f;     // wall-clock seconds a frame waits for a pending WWW
        public static bool EchoLog = true;            // Debug.Log also goes to the console

        // ---- host-facing state ----
        public static readonly Dictionary<string, Action> SceneLoaders = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Object> ResourceObjects = new Dictionary<string, Object>(); // Resources.Load by path, checked first
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitCalled;
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Touch> Touches = new List<Touch>();
        public static Vector3 MousePosition;

        // ---- engine registries ----
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<(Object obj, double at)> s_PendingDestroy = new List<(Object, double)>();
        static bool s_InFrame, s_QuitHandled;

        static string Env(string name) { string v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }
        static RuntimePlatform ParsePlatform(string v) =>
            v != null && Enum.TryParse(v, true, out RuntimePlatform p) ? p : RuntimePlatform.Android;

        public static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("Headless.Frame called from inside a frame");
            s_InFrame = true;
            try
            {
                Time.BeginFrame();
                Input.BeginFrame();
                WWW.PublishFinished();

                // Start for behaviours that are enabled and have not started (objects made during Start too).
                for (int guard = 0; guard < 100; guard++)
                {
                    bool any = false;
                    foreach (MonoBehaviour b in s_Behaviours.ToArray())
                    {
                        if (b.m_Destroyed || !b.m_OnState || b.m_Started) continue;
                        b.m_Started = true;
                        any = true;
                        object r = Lifecycle.Call(b, Lifecycle.For(b.GetType()).Start);
                        if (r is System.Collections.IEnumerator e && b && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
                    }
                    if (!any) break;
                }

                // FixedUpdate runs exactly once per frame here, just before Update, whatever
                // FrameTime is, while Unity calls it zero or more times per frame to keep pace
                // with its fixed timestep.
                CallAll(m => m.FixedUpdate);
                CallAll(m => m.Update);
                Scheduler.Resume(false);
                Scheduler.RunInvokes();
                Animator.AdvanceAll();
                CallAll(m => m.LateUpdate);
                AudioSource.AdvanceAll(FrameTime);
                Scheduler.Resume(true);

                ProcessDestroys();
                if (SceneManagement.SceneManager.ProcessPending()) ProcessDestroys();   // objects a new scene destroyed in Awake
                if (QuitCalled && !s_QuitHandled) { s_QuitHandled = true; SendToAll("OnApplicationQuit", null); PlayerPrefs.Flush(); }
            }
            finally
            {
                Input.EndFrame();
                Time.EndFrame();
                s_InFrame = false;
            }
        }

        static void CallAll(Func<Lifecycle.Messages, System.Reflection.MethodInfo> pick)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Destroyed || !b.m_OnState || !b.m_Started) continue;
                System.Reflection.MethodInfo m = pick(Lifecycle.For(b.GetType()));
                if (m != null) Lifecycle.Call(b, m);
            }
        }

        // Calls a message (no or one argument) on every enabled behaviour, e.g. OnApplicationPause(true).
        public static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Destroyed || !b.m_OnState) continue;
                System.Reflection.MethodInfo m = Lifecycle.Find(b.GetType(), message, arg == null ? 0 : 1);
                if (m != null) Lifecycle.Call(b, m, arg == null ? null : new[] { arg });
            }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Time.s_UnscaledTime + maxSeconds - 1e-6;
            while (!condition())
            {
                if (Time.s_UnscaledTime >= end) return condition();
                Frame();
            }
            return true;
        }

        public static void PressKey(KeyCode key) => Input.Press(key);

        // Builds objects the way a loaded scene holds them: Awake/OnEnable run for all of them after build returns,
        // so fields set in build are seen by Awake. (Outside it, AddComponent on an active object awakes at once.)
        // A scene loader may wrap its body in it.
        public static void BuildScene(Action build) => Lifecycle.Deferred(build);

        public static void LoadScene(string name)
        {
            SceneManagement.SceneManager.LoadNow(name, SceneManagement.LoadSceneMode.Single);
            ProcessDestroys();
        }

        // A prefab stand-in: an object outside the scene (never awake, not found by Find*, kept across loads).
        // Instantiate it to get a live copy. Add children to it before adding their components.
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            go.m_IsAsset = true;
            return go;
        }

        public static void MarkAsPrefab(GameObject go)
        {
            bool was = go.activeInHierarchy;
            go.transform.root.gameObject.m_IsAsset = true;
            Lifecycle.ActiveChanged(go, was);
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            foreach (ScriptableObject so in s_ScriptableObjects) so.m_Destroyed = true;
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_ScriptableObjects.Clear();
            SceneLoaders.Clear();
            s_PendingDestroy.Clear();
            Scheduler.Clear();
            Lifecycle.ClearDeferred();
            Resources.ClearCache();
            AudioSource.s_Playing.Clear();
            Animator.s_Active.Clear();
            WWW.s_Pending.Clear();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Flush();
            PlayerPrefs.Unload();
            Social.Active = null;
            OpenedUrls.Clear();
            QuitCalled = false;
            s_QuitHandled = false;
            Exceptions.Clear();
            lock (Logs) Logs.Clear();
            Touches.Clear();
            MousePosition = Vector3.zero;
            Application.targetFrameRate = -1;
        }

        // ---- internals ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_PendingDestroy.Add((obj, Time.s_Time + Math.Max(0, t)));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_PendingDestroy.FindAll(p => p.at <= Time.s_Time + 1e-6);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => p.at <= Time.s_Time + 1e-6);
                foreach (var p in due) Lifecycle.DestroyNow(p.obj);
            }
        }

        internal static void ReportException(Exception e)
        {
            lock (Exceptions) Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static string Ensure(string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
