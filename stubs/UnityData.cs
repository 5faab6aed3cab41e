// Stand-in for Unity's data services: PlayerPrefs (a file under Application.persistentDataPath),
// JsonUtility and Resources (ScriptableObjects read from Resources/<path>.json, both handing on to
// Newtonsoft.Json), and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static JObject values;
        static string loadedFrom;

        static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static JObject Values
        {
            get
            {
                if (loadedFrom != File)
                {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File) ? JObject.Parse(System.IO.File.ReadAllText(File)) : new JObject();
                }
                return values;
            }
        }

        static void Set(string key, JToken value)
        {
            Values[key] = value;
            // Each set rewrites the whole file at once, while Unity keeps changes in memory until
            // Save or quit.
            System.IO.File.WriteAllText(File, values.ToString());
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return Values.Value<int?>(key) ?? 0; }
        public static string GetString(string key) { return Values.Value<string>(key) ?? ""; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
    }

    /// <summary>Unity's serialization rules for Json.NET: public and [SerializeField] fields, assets by name.</summary>
    class UnityContractResolver : DefaultContractResolver
    {
        class AssetConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return true; }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.Value is string name ? Engine.FindAsset(name) : null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Asset references are written as the asset's name and read back by looking that
                // name up, while Unity's JsonUtility writes an instance ID.
                writer.WriteValue(((Object)value).name);
            }
        }

        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new UnityContractResolver() };

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return Engine.Fields(objectType, false).Reverse().Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = property.Writable = true;
            return property;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            if (typeof(Object).IsAssignableFrom(objectType) && !typeof(ScriptableObject).IsAssignableFrom(objectType))
                contract.Converter = new AssetConverter();
            return contract;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
            {
                contract.OverrideCreator = null;
                contract.CreatorParameters.Clear();
                contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
            }
            return contract;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, UnityContractResolver.Settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, UnityContractResolver.Settings); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        static Object LoadFile(string file, Type type)
        {
            string key = Path.GetFullPath(file);
            if (!loaded.TryGetValue(key, out Object asset))
            {
                asset = (Object)JsonConvert.DeserializeObject(File.ReadAllText(file), type, UnityContractResolver.Settings);
                asset.name = Path.GetFileNameWithoutExtension(file);
                loaded[key] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Root, path + ".json");
            return File.Exists(file) ? LoadFile(file, typeof(T)) as T : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
                return new T[0];
            return Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, typeof(T)) as T).Where(a => a != null).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene loads at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
