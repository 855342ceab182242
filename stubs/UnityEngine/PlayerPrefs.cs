// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed keys kept in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Values;

        /// <summary>
        /// Keys live in a prefs.json file under persistentDataPath here, while Unity keeps them in
        /// a platform store such as the Windows registry.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : null;
                    s_Values = s_Values ?? new Dictionary<string, object>();
                }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = (long)value;
        public static void SetFloat(string key, float value) => Values[key] = (double)value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static int GetInt(string key) => Values.TryGetValue(key, out object v) && v is long l ? (int)l : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out object v) && v is double d ? (float)d : 0f;
        public static string GetString(string key) => Values.TryGetValue(key, out object v) && v is string s ? s : "";

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            if (s_Values != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }
    }
}
