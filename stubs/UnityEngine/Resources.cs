// Stand-in for the Unity engine: Resources.Load from Headless.ResourcesFolder, TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [NonSerialized] byte[] m_Bytes;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes ?? new byte[0]; this.name = name; }
        public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Register(so);
            return so;
        }

        // Awake and OnEnable run when the instance is made, as in Unity.
        internal static void Register(ScriptableObject so)
        {
            Headless.s_ScriptableObjects.Add(so);
            Lifecycle.Call(so, Lifecycle.Find(so.GetType(), "Awake", 0));
            Lifecycle.Call(so, Lifecycle.Find(so.GetType(), "OnEnable", 0));
        }
    }

    public static class Resources
    {
        static readonly string[] TextExt = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg" };
        static readonly string[] AudioExt = { ".wav", ".mp3", ".ogg" };

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // Loaded assets stay the same objects for the session, as in Unity (cleared by Headless.Reset).
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        internal static void ClearCache() => s_Cache.Clear();

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (Headless.ResourceObjects.TryGetValue(path, out Object registered) && registered && type.IsInstanceOfType(registered))
                return registered;
            if (s_Cache.TryGetValue((path, type), out Object cached) && cached) return cached;
            Object loaded = LoadFile(path, type);
            if (loaded != null) s_Cache[(path, type)] = loaded;
            return loaded;
        }

        static Object LoadFile(string path, Type type)
        {
            string file = FindFile(path, type);
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            try
            {
                // ScriptableObjects load only from .json text through JsonUtility in this stub,
                // unlike Unity, which loads them from their serialized asset files.
                if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) && ext == ".json")
                {
                    var so = ScriptableObject.CreateInstance(type);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                    so.name = name;
                    return so;
                }
                if (ImageExt.Contains(ext) && (type == typeof(Object) || type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)))
                {
                    var tex = new Texture2D(2, 2) { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    return tex;
                }
                if (AudioExt.Contains(ext) && (type == typeof(Object) || type == typeof(AudioClip)))
                    return AudioClip.FromFile(file, name);
                if (type == typeof(Object) || type == typeof(TextAsset))
                    return new TextAsset(File.ReadAllBytes(file), name);
            }
            catch (Exception e) { Debug.LogWarning("Resources.Load(" + path + "): " + e.Message); }
            return null;
        }

        static string FindFile(string path, Type type)
        {
            string dir = Path.Combine(Headless.ResourcesFolder, Path.GetDirectoryName(path) ?? string.Empty);
            string baseName = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            IEnumerable<string> files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == baseName && !f.EndsWith(".meta"));
            string[] list = files.ToArray();
            if (list.Length == 0) return null;
            if (type == typeof(TextAsset)) return list.FirstOrDefault(f => TextExt.Contains(Path.GetExtension(f).ToLowerInvariant())) ?? list[0];
            if (type == typeof(Texture2D) || type == typeof(Sprite) || type == typeof(Texture)) return list.FirstOrDefault(f => ImageExt.Contains(Path.GetExtension(f).ToLowerInvariant()));
            if (type == typeof(AudioClip)) return list.FirstOrDefault(f => AudioExt.Contains(Path.GetExtension(f).ToLowerInvariant()));
            return list[0];
        }

        /// <summary>
        /// The operation is finished before it is returned and UnloadAsset does nothing in this
        /// stub, unlike Unity, where UnloadUnusedAssets runs asynchronously and UnloadAsset frees
        /// the given asset.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
