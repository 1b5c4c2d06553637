// Stand-in for UnityEngine.JsonUtility (headless; not Unity's code), handing the JSON work on to Newtonsoft.Json with
// Unity's rules: public and [SerializeField] fields only (no properties), [NonSerialized] skipped, enums as numbers,
// byte[] as an array of numbers, ISerializationCallbackReceiver hooks, objects made without a constructor if they have
// no parameterless one, and an exception on malformed JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || typeof(Object).IsAssignableFrom(type)
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                    return base.CreateContract(type);
                var contract = CreateObjectContract(type);
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null && !type.IsValueType)
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                contract.DefaultCreatorNonPublic = false;
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(type))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => SerializedData.SerializedFields(objectType).Where(f => f.DeclaringType != typeof(Object)).Cast<MemberInfo>().ToList();

            /// <summary>
            /// No null-value handling is set, so null strings, lists and nested objects are written
            /// as JSON null, whereas Unity's serializer writes an empty string, an empty array or
            /// an object filled with default values.
            /// </summary>
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                if (((FieldInfo)member).FieldType == typeof(byte[])) p.Converter = new BytesAsNumbers();
                else if (typeof(Object).IsAssignableFrom(((FieldInfo)member).FieldType)) p.Converter = new ObjectReference();
                return p;
            }
        }

        sealed class BytesAsNumbers : JsonConverter
        {
            public override bool CanConvert(Type t) => t == typeof(byte[]);
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                w.WriteStartArray();
                foreach (var b in (byte[])value ?? new byte[0]) w.WriteValue(b);
                w.WriteEndArray();
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s)
                => s.Deserialize<List<byte>>(r)?.ToArray() ?? new byte[0];
        }

        /// Unity writes a reference to an engine object as its instance id, and cannot resolve it from text.
        sealed class ObjectReference : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override void WriteJson(JsonWriter w, object value, JsonSerializer s)
            {
                w.WriteStartObject();
                w.WritePropertyName("instanceID");
                w.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s) { r.Skip(); return existing; }
        }

        /// <summary>
        /// Newtonsoft falls back to a case-insensitive match when a JSON name has no exact field,
        /// unlike Unity's JsonUtility, which matches field names case-sensitively.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Malformed text makes Newtonsoft throw its own exception types here, not the
            // ArgumentException Unity throws; only text that parses to null reaches this
            // ArgumentException.
            return JsonConvert.DeserializeObject(json, type, settings) ?? throw new ArgumentException("JSON parse error: Invalid value.");
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            if (objectToOverwrite is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
        }
    }
}
