// Stand-in for the Unity engine: AssetBundle and AssetBundleManifest read from a zip archive.
// The entries are the bundle's assets by name: text, audio and images as files, ScriptableObjects as JSON of their
// serialized fields (object fields name other entries of the same bundle). The manifest is an entry too:
// {"bundles": {"name": {"hash": "..", "dependencies": [..]}}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        [NonSerialized] readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        [NonSerialized] readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromMemory(byte[] binary) => LoadFromMemory(binary, 0);
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            // The crc argument is never checked here; Unity compares a nonzero crc with the data
            // and refuses to load the bundle when they differ.
            if (binary == null || binary.Length == 0) return null;
            try
            {
                // There is no check for a bundle with the same content already being loaded; in
                // Unity such a second load logs an error and returns null.
                var b = new AssetBundle();
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (Stream s = e.Open())
                        using (var ms = new MemoryStream()) { s.CopyTo(ms); b.m_Entries[e.FullName] = ms.ToArray(); }
                    }
                return b;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public string[] GetAllAssetNames() => m_Entries.Keys.Select(k => k.ToLowerInvariant()).ToArray();

        string Find(string name)
        {
            if (name == null) return null;
            if (m_Entries.ContainsKey(name)) return name;
            return m_Entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase)
                                                   || string.Equals(Path.GetFileName(k), name, StringComparison.OrdinalIgnoreCase));
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            string key = Find(name);
            if (key == null) return null;
            if (m_Loaded.TryGetValue(key, out Object cached) && cached && type.IsInstanceOfType(cached)) return cached;
            Object o = Decode(key, type);
            if (o != null) m_Loaded[key] = o;
            return o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_Loaded.Values) if (o) o.m_Destroyed = true;
            m_Loaded.Clear();
            m_Destroyed = true;
        }

        Object Decode(string key, Type type)
        {
            byte[] data = m_Entries[key];
            string n = Path.GetFileNameWithoutExtension(key);
            string ext = Path.GetExtension(key).ToLowerInvariant();
            if (type == typeof(AssetBundleManifest) || (type == typeof(Object) && n.Equals("assetbundlemanifest", StringComparison.OrdinalIgnoreCase)))
                return AssetBundleManifest.Parse(Encoding.UTF8.GetString(data));
            Type soType = typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(ScriptableObject) ? type : null;
            string text = null;
            if (soType == null && (ext == ".asset" || ext == ".json") && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)))
            {
                // An untyped load finds the class from a "$type" member.
                text = Encoding.UTF8.GetString(data);
                string tn = (string)(JsonNode.Parse(text) as JsonObject)?["$type"];
                if (tn != null) soType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(tn)).FirstOrDefault(t => t != null);
            }
            if (soType != null)
            {
                var so = ScriptableObject.CreateInstance(soType);
                so.name = n;
                m_Loaded[key] = so;   // self and cyclic references resolve to this instance
                JsonUtility.FromJsonOverwrite(text ?? Encoding.UTF8.GetString(data), so, (refName, refType) => LoadAsset(refName, refType));
                return so;
            }
            bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
            if (image && (type == typeof(Object) || type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)))
            {
                var tex = new Texture2D(2, 2) { name = n };
                tex.LoadImage(data);
                if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                return tex;
            }
            if ((ext == ".wav" || ext == ".mp3" || ext == ".ogg") && (type == typeof(Object) || type == typeof(AudioClip)))
                return AudioClip.FromBytes(data, AudioClip.TypeOf(key), n);
            if (type == typeof(Object) || type == typeof(TextAsset))
                return new TextAsset(data, n);
            return null;
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        [NonSerialized] readonly Dictionary<string, (string hash, string[] deps)> m_Bundles = new Dictionary<string, (string, string[])>();

        internal static AssetBundleManifest Parse(string json)
        {
            var m = new AssetBundleManifest { name = "AssetBundleManifest" };
            if (JsonNode.Parse(json)?["bundles"] is JsonObject bundles)
                foreach (var kv in bundles)
                {
                    string hash = (string)kv.Value?["hash"] ?? string.Empty;
                    string[] deps = (kv.Value?["dependencies"] as JsonArray)?.Select(d => (string)d).ToArray() ?? new string[0];
                    m.m_Bundles[kv.Key] = (hash, deps);
                }
            return m;
        }

        public string[] GetAllAssetBundles() => m_Bundles.Keys.ToArray();
        public Hash128 GetAssetBundleHash(string assetBundleName) => m_Bundles.TryGetValue(assetBundleName, out var b) ? Hash128.Parse(b.hash) : default;
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            void Add(string name)
            {
                if (m_Bundles.TryGetValue(name, out var b))
                    foreach (string d in b.deps.Where(d => !all.Contains(d))) { all.Add(d); Add(d); }
            }
            Add(assetBundleName);
            return all.ToArray();
        }
    }
}
