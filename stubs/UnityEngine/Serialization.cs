// Stand-in for Unity's serializer (Unity cannot be had here): the empty values its loader gives a new component's serialized
// fields, and Instantiate's copy of a hierarchy (serialized data deep-copied, references inside the clone pointed at the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }

    internal static class Serialization
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<(Type, bool), FieldInfo[]> fieldCache = new Dictionary<(Type, bool), FieldInfo[]>();

        static bool IsOdin(Type t) { for (; t != null; t = t.BaseType) if (t.FullName == "Sirenix.OdinInspector.SerializedMonoBehaviour") return true; return false; }
        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object) || t == typeof(ValueType);

        static bool UnitySerializable(Type t, bool odin)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && (odin || !IsCollection(t.GetElementType())) && UnitySerializable(t.GetElementType(), odin);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return (odin || !IsCollection(t.GetGenericArguments()[0])) && UnitySerializable(t.GetGenericArguments()[0], odin);
            if (odin) return true;
            if (t.IsAbstract || t.IsInterface || t.IsGenericType && !(t.IsValueType || t.Assembly == engine)) return false;
            return t.IsSerializable || t.GetCustomAttribute<SerializableAttribute>() != null;
        }
        static bool IsCollection(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Fields that are saved: every field of the engine's own stand-in types; on the game's types, Unity's rules (Odin's on a SerializedMonoBehaviour).
        static FieldInfo[] Fields(Type type, bool odin)
        {
            if (fieldCache.TryGetValue((type, odin), out var r)) return r;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsLiteral || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (t.Assembly == engine) { if (!f.IsInitOnly) l.Add(f); continue; }
                    if (f.IsInitOnly || !(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) continue;
                    // Backing fields of auto-properties are dropped even when marked [field:
                    // SerializeField], which Unity does save.
                    if (f.Name.Contains("k__BackingField")) continue;
                    if (UnitySerializable(f.FieldType, odin)) l.Add(f);
                }
            return fieldCache[(type, odin)] = l.ToArray();
        }

        // What Unity's loader gives a new component with no saved values: empty strings, lists, arrays and serializable objects.
        internal static void FillDefaults(object o) => Fill(o, IsOdin(o.GetType()), 0);
        static void Fill(object o, bool odin, int depth)
        {
            // Filling stops past eight nested levels (depth 0 to 7), which is shallower than
            // Unity's serialization depth limit of ten.
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType(), odin))
            {
                if (f.DeclaringType.Assembly == engine && o is Object) continue;
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) continue;
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || odin && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) v = Activator.CreateInstance(t);
                    else if (t.IsClass && UnitySerializable(t, false) && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (t.IsClass && !(v is string) && !(v is Object) && !(v is IEnumerable) && UnitySerializable(t, false)) Fill(v, odin, depth + 1);
            }
        }

        internal static Object Clone(Object original, Transform parent, bool place = false, Vector3 pos = default, Quaternion rot = default)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // Any other object, such as a Material, is deep-copied and keeps its name unchanged,
            // without the "(Clone)" suffix Unity adds to every instantiated object.
            if (src == null) return (Object)Copy(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = null;
            Host.Defer(() =>
            {
                clone = Shell(src, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map, IsOdin(c.GetType()));
                clone.name = src.name + "(Clone)";
                var ct = clone.transform;
                if (parent != null) ct.SetParent(parent, false);
                if (place) { ct.position = pos; ct.rotation = rot; }
                else if (parent == null) { ct.position = src.transform.position; ct.rotation = src.transform.rotation; }
            });
            return original is GameObject ? clone : (Object)map[original];
        }

        // The clone's objects and components, unawakened, with the transform values and active state of the original.
        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag; go.layer = src.layer;
            map[src] = go; map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.components.Add(n);
                if (c is Behaviour b && !b.enabled) ((Behaviour)n).enabled = false;
                map[c] = n;
            }
            foreach (var ch in src.transform.children.ToArray())
                Shell(ch.gameObject, map).transform.SetParent(go.transform, false);
            if (!src.activeSelf) go.SetActive(false);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool odin)
        {
            foreach (var f in Fields(from.GetType(), odin))
            {
                if (from is Transform && f.DeclaringType == typeof(Transform)) continue;
                f.SetValue(to, Copy(f.GetValue(from), map, false, odin));
            }
        }

        static object Copy(object v, Dictionary<object, object> map, bool top, bool odin = false)
        {
            // A null plain-class field on a type that is not an Odin SerializedMonoBehaviour stays
            // null in the clone, where Unity's serializer would give the clone a new empty
            // instance.
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type) return v;
            if (!top && v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsValueType) return CopyStruct(v, map, odin);
            // The map keeps shared plain-class instances shared, and each keeps its runtime type;
            // Unity, outside [SerializeReference], copies them separately by value as the field's
            // declared type.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, false, odin), i);
                return na;
            }
            if (v is IDictionary d && t.IsGenericType)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in d) nd[Copy(e.Key, map, false, odin)] = Copy(e.Value, map, false, odin);
                return nd;
            }
            if (v is IList l && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in l) nl.Add(Copy(e, map, false, odin));
                return nl;
            }
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            var n = t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = n;
            CopyFields(v, n, map, odin || IsOdin(t));
            if (v is Object) ((Object)n).name = ((Object)v).name;
            return n;
        }

        static object CopyStruct(object v, Dictionary<object, object> map, bool odin)
        {
            var t = v.GetType();
            if (t.Assembly == engine || t.Namespace == "System") return v;
            foreach (var f in t.GetFields(Flags))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(v, Copy(f.GetValue(v), map, false, odin));
            return v;
        }
    }
}
