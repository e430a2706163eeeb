// Stand-in for UnityEngine.JsonUtility (Unity cannot be had here): hands on to Newtonsoft.Json with Unity's serializer rules
// (fields only: public or [SerializeField], not readonly or [NonSerialized], of serializable types; UnityEngine.Object
// references are written as {"instanceID":n} and read back to the same object while it lives).
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Serializes with Newtonsoft.Json through a contract resolver that lists the fields of each
    /// class from the base down, stopping at the engine base classes. Duplicate names and fields of
    /// unserializable types are dropped. UnityEngine.Object fields and list items go through
    /// ObjectRef, which writes the instance ID and keeps a weak reference to the object. On
    /// reading, an ID resolves only to an object written earlier in this process that is still
    /// alive and of the expected type, else to null. A destroyed object writes ID 0.
    /// </summary>
    public static class JsonUtility
    {
        static readonly Dictionary<int, WeakReference<Object>> written = new Dictionary<int, WeakReference<Object>>();
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MaxDepth = 64,
            EqualityComparer = ReferenceEqualityComparer.Instance,
        };

        public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, Formatting.None, settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        static object FromJson(string json, System.Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(MonoBehaviour).IsAssignableFrom(type) || typeof(StateMachineBehaviour).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        static bool IsList(System.Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static System.Type Element(System.Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        static bool Serializable(System.Type t, bool inList = false)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (IsList(t)) return !inList && (!t.IsArray || t.GetArrayRank() == 1) && Serializable(Element(t), true);
            if (t.IsAbstract || t.IsInterface || t.IsGenericType || t.IsPointer) return false;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        class UnityRules : DefaultContractResolver
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            protected override IList<JsonProperty> CreateProperties(System.Type type, MemberSerialization memberSerialization)
            {
                var chain = new List<System.Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(StateMachineBehaviour); t = t.BaseType) chain.Insert(0, t);
                var props = new List<JsonProperty>();
                var seen = new HashSet<string>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(Flags))
                    {
                        bool engine = t.Assembly == typeof(Object).Assembly;
                        if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || f.Name.Contains("k__BackingField")) continue;
                        if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!Serializable(f.FieldType) || !seen.Add(f.Name)) continue;
                        var p = CreateProperty(f, MemberSerialization.Fields);
                        p.Readable = p.Writable = true;
                        p.ValueProvider = new Provider(f);
                        if (typeof(Object).IsAssignableFrom(f.FieldType)) p.Converter = ObjectRef.ins;
                        else if (IsList(f.FieldType) && typeof(Object).IsAssignableFrom(Element(f.FieldType))) p.ItemConverter = ObjectRef.ins;
                        props.Add(p);
                    }
                return props;
            }

            protected override JsonContract CreateContract(System.Type objectType)
            {
                if (typeof(Object).IsAssignableFrom(objectType)) return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(System.Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && objectType.GetConstructor(Flags, System.Type.EmptyTypes) != null)
                    c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return c;
            }
        }

        // Unity writes no nulls: a missing string is "" and a missing list or array is empty.
        class Provider : IValueProvider
        {
            readonly FieldInfo f;
            public Provider(FieldInfo f) { this.f = f; }
            public void SetValue(object target, object value) => f.SetValue(target, value);
            public object GetValue(object target)
            {
                var v = f.GetValue(target);
                if (v != null) return v;
                var t = f.FieldType;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (IsList(t)) return Activator.CreateInstance(t);
                // A null field of a serializable class type is written as null here, whereas Unity
                // writes an instance with default values.
                return null;
            }
        }

        class ObjectRef : JsonConverter
        {
            public static readonly ObjectRef ins = new ObjectRef();
            public override bool CanConvert(System.Type objectType) => typeof(Object).IsAssignableFrom(objectType);
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                int id = o ? o.GetInstanceID() : 0;
                if (id != 0) lock (written) written[id] = new WeakReference<Object>(o);
                writer.WriteStartObject(); writer.WritePropertyName("instanceID"); writer.WriteValue(id); writer.WriteEndObject();
            }
            public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var j = Newtonsoft.Json.Linq.JObject.Load(reader);
                int id = (int?)j["instanceID"] ?? 0;
                Object o = null;
                lock (written) if (id != 0 && written.TryGetValue(id, out var w)) w.TryGetTarget(out o);
                return o && objectType.IsInstanceOfType(o) ? o : null;
            }
        }
    }
}
