// Stand-in for the Unity engine: Instantiate as a copy of an object with its children and components.
// Fields are copied the way Unity serializes them (public or [SerializeField], serializable types, by value);
// references that point inside the copied hierarchy are remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return CloneHierarchy(go, parent, worldPositionStays, position, rotation, out _);
                case Component c:
                    CloneHierarchy(c.gameObject, parent, worldPositionStays, position, rotation, out var map);
                    return (Object)map[c];
                case ScriptableObject so:
                {
                    var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                    CopyFields(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
                    copy.name = so.name + "(Clone)";
                    ScriptableObject.Register(copy);
                    return copy;
                }
                case Texture2D tex:
                {
                    Texture2D t = tex.Copy();
                    t.name = tex.name + "(Clone)";
                    return t;
                }
                case Material mat:
                    return new Material(mat) { name = mat.name + "(Clone)" };
                default:
                {
                    var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                    copy.name = original.name + "(Clone)";
                    return copy;
                }
            }
        }

        static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Lifecycle.s_Suppress++;
            try
            {
                root = Shell(original, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src) CopyFields(src, pair.Value, map, 0);
                root.name = original.name + "(Clone)";
                if (parent != null) root.m_Transform.SetParent(parent, worldPositionStays);
                if (position.HasValue) root.m_Transform.position = position.Value;
                if (rotation.HasValue) root.m_Transform.rotation = rotation.Value;
            }
            finally { Lifecycle.s_Suppress--; }
            Lifecycle.RefreshTree(root);
            return root;
        }

        // The objects and components of the copy, without field values yet.
        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.m_Transform is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (Component c in src.m_Components)
                if (!(c is Transform) && !c.m_Destroyed) map[c] = go.AddComponentInternal(c.GetType());
            foreach (Transform ch in src.m_Transform.m_Children)
            {
                if (ch.m_Destroyed) continue;
                GameObject cg = Shell(ch.m_GameObject, map);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    // This also skips the backing fields of auto-properties marked [field:
                    // SerializeField], which Unity does serialize.
                    if (f.IsDefined(typeof(CompilerGeneratedAttribute), false) && t.Assembly != s_Engine) continue;
                    bool engine = t.Assembly == s_Engine;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out object v)) f.SetValue(dst, v);
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            // Arrays and List<T> nest here, so T[][] and List<List<T>> count as serializable and
            // get copied, while Unity's serializer skips nested arrays and lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == s_Engine) return true;
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static bool TryCopy(object v, Type declared, Dictionary<object, object> map, int depth, out object result)
        {
            result = null;
            if (!IsSerializable(declared)) return false;
            if (v == null) return true;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) { result = v; return true; }
            if (v is Object o) { result = map.TryGetValue(o, out object m) ? m : o; return true; }
            if (v is UnityEventBase ev) { result = CopyEvent(ev, map); return true; }
            if (v is Array arr)
            {
                Type et = t.GetElementType();
                var copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                    if (TryCopy(arr.GetValue(i), et, map, depth + 1, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(TryCopy(item, et, map, depth + 1, out object e) ? e : null);
                result = copy;
                return true;
            }
            if (t.IsValueType && t.Assembly == s_Engine) { result = v; return true; }
            if (depth >= MaxDepth) return true;
            object inst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, inst, map, depth + 1);
            result = inst;
            return true;
        }

        // Listeners bound to objects of the copied hierarchy follow the copy; closures (runtime listeners) are not copied.
        static UnityEventBase CopyEvent(UnityEventBase ev, Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(ev.GetType(), true);
            foreach (Delegate d in ev.m_Listeners)
            {
                if (d.Target is Object target)
                {
                    if (map.TryGetValue(target, out object mapped)) copy.m_Listeners.Add(Delegate.CreateDelegate(d.GetType(), mapped, d.Method));
                    else copy.m_Listeners.Add(d);
                }
                else if (d.Target == null) copy.m_Listeners.Add(d);
            }
            return copy;
        }
    }
}
