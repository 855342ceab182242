// Stand-in for ES3 (Easy Save 3): keys and values kept as type-tagged JSON in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class ES3
{
    // File layout: { "<key>": { "__type": "<type>", "value": <JSON> }, ... }
    public static void Save<T>(string key, T value, string filePath)
    {
        string path = ES3Internal.ES3IO.FullPath(filePath);
        JObject file = ReadFile(path) ?? new JObject();
        Type type = value == null ? typeof(T) : value.GetType();
        file[key] = new JObject
        {
            ["__type"] = ES3Internal.ES3IO.TypeName(type),
            ["value"] = value == null ? JValue.CreateNull() : JToken.FromObject(value, ES3Internal.ES3IO.Serializer)
        };
        ES3Internal.ES3IO.WriteAllText(path, file.ToString(Formatting.Indented));
    }

    public static T Load<T>(string key, string filePath)
    {
        JObject entry = GetEntry(key, filePath);
        Type stored = ES3Internal.ES3IO.ResolveType((string)entry["__type"]);
        Type type = stored != null && typeof(T).IsAssignableFrom(stored) ? stored : typeof(T);
        return (T)entry["value"].ToObject(type, ES3Internal.ES3IO.Serializer);
    }

    public static void LoadInto<T>(string key, string filePath, T obj) where T : class
    {
        JObject entry = GetEntry(key, filePath);
        using (JsonReader reader = entry["value"].CreateReader())
        {
            ES3Internal.ES3IO.Serializer.Populate(reader, obj);
        }
    }

    public static bool KeyExists(string key, string filePath)
    {
        JObject file = ReadFile(ES3Internal.ES3IO.FullPath(filePath));
        return file != null && file.ContainsKey(key);
    }

    public static bool FileExists(string filePath) => File.Exists(ES3Internal.ES3IO.FullPath(filePath));

    public static void DeleteFile(string filePath)
    {
        string path = ES3Internal.ES3IO.FullPath(filePath);
        if (File.Exists(path))
            File.Delete(path);
    }

    private static JObject GetEntry(string key, string filePath)
    {
        string path = ES3Internal.ES3IO.FullPath(filePath);
        JObject file = ReadFile(path);
        if (file == null)
            throw new FileNotFoundException("File \"" + path + "\" could not be found.", path);
        if (!(file[key] is JObject entry))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + path + "\".");
        return entry;
    }

    private static JObject ReadFile(string path)
    {
        if (!File.Exists(path))
            return null;
        string text = File.ReadAllText(path);
        return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
    }
}

namespace ES3Internal
{
    internal static class ES3IO
    {
        /// <summary>
        /// Every value, including fields holding a UnityEngine.Object, is written in full through
        /// Json.NET, whereas Easy Save 3 saves such objects as references by ID.
        /// </summary>
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });

        // Relative paths go under persistentDataPath; '\' separates folders as on Windows.
        internal static string FullPath(string filePath)
        {
            string path = filePath.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
            return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
        }

        internal static void WriteAllText(string path, string text)
        {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            string temp = path + ".tmp";
            File.WriteAllText(temp, text);
            if (File.Exists(path))
                File.Delete(path);
            File.Move(temp, path);
        }

        internal static string TypeName(Type type) => type.FullName + ", " + type.Assembly.GetName().Name;

        internal static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            return Type.GetType(name, an => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == an.Name), null, false);
        }
    }

    // Serializes what the engine serializes: public or [SerializeField] fields and auto-properties;
    // values held in object-typed slots keep their type.
    internal class UnityContractResolver : DefaultContractResolver
    {
        private static readonly TypedObjectConverter typedObject = new TypedObjectConverter();

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || field.Name.EndsWith(">k__BackingField"))
                        continue;
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        members.Add(field);
                }
                foreach (PropertyInfo property in t.GetProperties(flags))
                {
                    bool auto = t.GetField("<" + property.Name + ">k__BackingField", flags) != null;
                    if (auto && property.CanWrite && property.GetGetMethod() != null && property.GetIndexParameters().Length == 0)
                        members.Add(property);
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            if (property.PropertyType == typeof(object))
                property.Converter = typedObject;
            return property;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            if (contract is JsonContainerContract container)
            {
                Type item = (container as JsonArrayContract)?.CollectionItemType ?? (container as JsonDictionaryContract)?.DictionaryValueType;
                if (item == typeof(object))
                    container.ItemConverter = typedObject;
            }
            return contract;
        }
    }

    internal class TypedObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(object);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteStartObject();
            writer.WritePropertyName("__type");
            writer.WriteValue(ES3IO.TypeName(value.GetType()));
            writer.WritePropertyName("value");
            serializer.Serialize(writer, value, value.GetType());
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Null)
                return null;
            Type type = token is JObject obj && obj.ContainsKey("__type") ? ES3IO.ResolveType((string)obj["__type"]) : null;
            return type == null ? token.ToObject<object>() : token["value"].ToObject(type, serializer);
        }
    }
}
