// Stand-in for the Unity engine: PlayerPrefs kept as JSON in Headless.DataFolder/prefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;    // int, float or string per key
        static string s_LoadedFrom;
        static bool s_Dirty, s_HookedExit;

        internal static string FilePath => Path.Combine(Headless.DataFolder, "prefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Load();
                return s_Values;
            }
        }

        static void Load()
        {
            s_Values = new Dictionary<string, object>();
            s_LoadedFrom = FilePath;
            if (!s_HookedExit) { s_HookedExit = true; AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush(); }
            if (!File.Exists(s_LoadedFrom)) return;
            try
            {
                JsonObject root = JsonNode.Parse(File.ReadAllText(s_LoadedFrom))?.AsObject();
                if (root == null) return;
                foreach (var kv in root)
                {
                    JsonObject entry = kv.Value?.AsObject();
                    if (entry == null) continue;
                    string type = (string)entry["type"];
                    JsonNode v = entry["value"];
                    if (type == "int") s_Values[kv.Key] = (int)v;
                    else if (type == "float") s_Values[kv.Key] = (float)v;
                    else s_Values[kv.Key] = (string)v ?? string.Empty;
                }
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + s_LoadedFrom + ": " + e.Message); }
        }

        // Writes the prefs file if anything changed since the last write.
        internal static void Flush()
        {
            lock (s_Lock)
            {
                if (s_Values == null || !s_Dirty) return;
                var root = new JsonObject();
                foreach (var kv in s_Values)
                {
                    string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                    JsonNode v = kv.Value is int i ? JsonValue.Create(i) : kv.Value is float f ? JsonValue.Create(f) : JsonValue.Create((string)kv.Value);
                    root[kv.Key] = new JsonObject { ["type"] = type, ["value"] = v };
                }
                Directory.CreateDirectory(Path.GetDirectoryName(s_LoadedFrom));
                File.WriteAllText(s_LoadedFrom, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
                s_Dirty = false;
            }
        }

        // Forget the loaded values; the next call reads the file of the current DataFolder.
        internal static void Unload() { lock (s_Lock) { s_Values = null; s_Dirty = false; } }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (s_Lock) { Values[key] = value; s_Dirty = true; }
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) => GetString(key, string.Empty);
        public static string GetString(string key, string defaultValue) { lock (s_Lock) return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
        public static void DeleteAll() { lock (s_Lock) { Values.Clear(); s_Dirty = true; } }
        public static void Save() { lock (s_Lock) { if (s_Values != null) s_Dirty = true; } Flush(); }
    }
}
