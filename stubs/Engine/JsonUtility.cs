// Stand-in for UnityEngine.JsonUtility, handing on to Newtonsoft.Json with Unity's rules: the public and
// [SerializeField] fields (inherited ones too) of [Serializable] types, no properties, no dictionaries, enums as
// numbers, ISerializationCallbackReceiver called, objects made without their constructors when they have no
// parameterless one, and FromJsonOverwrite filling the existing object, throwing on malformed text before it
// writes anything.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                foreach (FieldInfo f in Cloner.SerializedFields(objectType))
                    if (Serializable(f.FieldType)) members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            /// <summary>A [Serializable] class of the game that derives from a collection is written as its fields, as Unity does.</summary>
            protected override JsonContract CreateContract(Type objectType)
            {
                if (objectType.IsDefined(typeof(SerializableAttribute), false) && objectType.Namespace == null && typeof(IEnumerable).IsAssignableFrom(objectType))
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => Cloner.CreateUninitialized(objectType);
                contract.DefaultCreatorNonPublic = false;
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (typeof(Object).IsAssignableFrom(t)) return false;
                if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
                // A list or one-dimensional array counts whenever its element type passes this
                // same test. Nested containers therefore pass: for example List<int[]> is written
                // here. Unity's serializer does not serialize nested container types.
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
                if (t.IsInterface || t.IsAbstract || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))) return false;
                return t.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Culture = System.Globalization.CultureInfo.InvariantCulture
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json)
        {
            T result = (T)Cloner.CreateUninitialized(typeof(T));
            FromJsonOverwrite(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JToken token = JToken.Parse(json);
            JsonSerializer serializer = JsonSerializer.Create(settings);
            using (JsonReader reader = token.CreateReader())
            {
                serializer.Populate(reader, objectToOverwrite);
            }
        }
    }
}
