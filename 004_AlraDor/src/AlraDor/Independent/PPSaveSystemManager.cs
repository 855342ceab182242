/*
 * A thin static wrapper over Unity PlayerPrefs that stores ints, floats and strings under keys
 * prefixed "PPS_", so the name "volume" becomes "PPS_volume". The getters throw
 * KeyNotFoundException instead of returning the PlayerPrefs defaults, and every write or removal
 * is followed by PlayerPrefs.Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Independent
{
    public static class PPSaveSystemManager
    {
        private const string SAVING_PREFIX = "PPS";
        
        private static string BuildSavingToken(string name) => SAVING_PREFIX + "_" + name;

        public static int GetInt(string accessor)
        {
            string token = BuildSavingToken(accessor);
            // HasKey takes the raw name and adds the prefix itself, so passing token here would
            // prefix it twice.
            if (!HasKey(accessor))
                throw new KeyNotFoundException();
            return PlayerPrefs.GetInt(token);
        }

        public static float GetFloat(string accessor)
        {
            string token = BuildSavingToken(accessor);
            if (!HasKey(accessor))
                throw new KeyNotFoundException();
            return PlayerPrefs.GetFloat(token);
        }

        public static string GetString(string accessor)
        {
            string token = BuildSavingToken(accessor);
            if (!HasKey(accessor))
                throw new KeyNotFoundException();
            return PlayerPrefs.GetString(token);
        }

        /// <summary>
        /// Dispatches on the runtime type of the boxed value. A null, double, long or bool falls
        /// through to TypeAccessException, and nothing is written.
        /// </summary>
        public static void SaveData(string name, object value)
        {
            string savingToken = BuildSavingToken(name);
            if (value is string)
                PlayerPrefs.SetString(savingToken, value as string);
            else if (value is float)
                PlayerPrefs.SetFloat(savingToken,(float)value);
            else if (value is int)
                PlayerPrefs.SetInt(savingToken, (int)value);
            else
                throw new TypeAccessException("Can not save object to player prefs. Cast to string for saving");
            // Flushes after every single write, so each call costs a full save.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The typed entry points box the value and route it through SaveData's type switch.
        /// </summary>
        public static void SaveInt(string accessor, int value) => SaveData(accessor, value);
        public static void SaveString(string accessor, string value) => SaveData(accessor, value);
        public static void SaveFloat(string accessor, float value) => SaveData(accessor, value);

        public static bool HasKey(string key) => PlayerPrefs.HasKey(BuildSavingToken(key));
        
        /// <summary>
        /// Save runs even when the key was absent.
        /// </summary>
        public static void Remove(string key) 
        {
            string token = BuildSavingToken(key); 
            if (HasKey(key))
                PlayerPrefs.DeleteKey(token);
            PlayerPrefs.Save();
        }
    }
}
