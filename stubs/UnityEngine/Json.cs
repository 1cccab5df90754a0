// Stand-in for the Unity engine: JsonUtility over System.Text.Json.
// Unity's field rules (public or [SerializeField] fields of serializable types). Object references are read as
// names when a resolver is given (asset bundles), otherwise as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => FromJsonOverwrite(json, objectToOverwrite, null);

        internal static void FromJsonOverwrite(string json, object target, Func<string, Type, Object> resolver)
        {
            // With non-empty json and a null target this just returns, while Unity's
            // JsonUtility.FromJsonOverwrite throws ArgumentNullException.
            if (string.IsNullOrEmpty(json) || target == null) return;
            Read(JsonNode.Parse(json), target.GetType(), target, resolver, 0);
        }

        static object Create(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);

        static void Read(JsonNode node, Type type, object target, Func<string, Type, Object> resolver, int depth)
        {
            if (!(node is JsonObject obj) || depth > 10) return;
            foreach (FieldInfo f in Cloner.SerializedFields(type))
            {
                if (!Cloner.IsSerializable(f.FieldType)) continue;
                JsonNode value;
                if (!obj.TryGetPropertyValue(f.Name, out value))
                {
                    string old = f.GetCustomAttributes<FormerlySerializedAsAttribute>().Select(a => a.oldName).FirstOrDefault(n => obj.ContainsKey(n));
                    if (old == null) continue;
                    value = obj[old];
                }
                f.SetValue(target, Convert(value, f.FieldType, f.GetValue(target), resolver, depth + 1));
            }
        }

        static object Convert(JsonNode node, Type t, object existing, Func<string, Type, Object> resolver, int depth)
        {
            if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : (typeof(Object).IsAssignableFrom(t) || t == typeof(string) ? null : existing);
            if (t == typeof(string)) return node is JsonValue sv && sv.TryGetValue(out string s) ? s : node.ToJsonString();
            if (t == typeof(bool)) return node.GetValueKind() == JsonValueKind.True || (node.GetValueKind() == JsonValueKind.Number && node.GetValue<double>() != 0);
            if (t.IsEnum)
                return node.GetValueKind() == JsonValueKind.String ? Enum.Parse(t, node.GetValue<string>(), true) : Enum.ToObject(t, (long)node.GetValue<double>());
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = node.GetValueKind() == JsonValueKind.String ? double.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture) : node.GetValue<double>();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
                return node.GetValueKind() == JsonValueKind.String && resolver != null ? resolver(node.GetValue<string>(), t) : null;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                JsonArray a = node as JsonArray ?? new JsonArray();
                var arr = Array.CreateInstance(et, a.Count);
                for (int i = 0; i < a.Count; i++) arr.SetValue(Convert(a[i], et, null, resolver, depth + 1), i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                if (node is JsonArray a) foreach (JsonNode item in a) list.Add(Convert(item, et, null, resolver, depth + 1));
                return list;
            }
            object target = existing ?? Create(t);
            Read(node, t, target, resolver, depth);
            return target;
        }
    }
}
