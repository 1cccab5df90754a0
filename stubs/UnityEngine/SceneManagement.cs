// Stand-in for the Unity engine: SceneManager and Scene.
// Scenes are known by name. A load happens at the end of the frame: objects not kept are destroyed, the active
// scene changes, Headless.SceneLoaders[name] builds the scene's objects, then sceneLoaded fires.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene : IEquatable<Scene>
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }

        public string name => m_Name ?? string.Empty;
        public bool IsValid() => !string.IsNullOrEmpty(m_Name);

        public bool Equals(Scene o) => name == o.name;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => name.GetHashCode();
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene(string.Empty);
        sealed class Pending { public string Name; public LoadSceneMode Mode; public AsyncOperation Op; }
        static readonly List<Pending> s_Pending = new List<Pending>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => s_Active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName, LoadSceneMode.Single);

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { Name = name, Mode = mode, Op = op });
            return op;
        }

        // End of frame: loads whose activation is allowed happen, in the order asked.
        internal static bool ProcessPending()
        {
            bool any = false;
            while (true)
            {
                Pending p = s_Pending.FirstOrDefault(x => x.Op.allowSceneActivation);
                if (p == null) return any;
                any = true;
                s_Pending.Remove(p);
                LoadNow(p.Name, p.Mode);
                p.Op.Complete();
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            Scene old = s_Active;
            // A name with no entry in SceneLoaders still destroys the old objects and becomes the
            // active scene here, unlike Unity, which logs an error and loads nothing for a scene
            // missing from the build.
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Headless.s_Objects.ToArray())
                    if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.m_IsAsset)
                        Lifecycle.DestroyNow(go);
                if (old.IsValid()) sceneUnloaded?.Invoke(old);
                s_Active = new Scene(name);
                Time.s_LevelLoadTime = Time.s_Time;
                activeSceneChanged?.Invoke(old, s_Active);
            }
            Scene loaded = mode == LoadSceneMode.Single ? s_Active : new Scene(name);
            if (Headless.SceneLoaders.TryGetValue(name, out Action build) && build != null)
            {
                try { build(); }
                catch (Exception e) { Headless.ReportException(e); }
            }
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                {
                    try { h(loaded, mode); }
                    catch (Exception e) { Headless.ReportException(e); }
                }
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_Active = new Scene(string.Empty);
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }
    }
}
