/*
 * Keeps all statistics in one in-memory dictionary of string keys to boxed values, loaded from a
 * save file on first use. The file is written again on application quit, on a wipe, and when
 * loading fails. Reads set up the cache themselves if needed; writes expect Initialize to have
 * run. A disable flag turns off saving and writing, and before initialization it also keeps the
 * cache from being created.
 */
using Normetix.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Independent
{
    public static class StatisticsSaveSystem
    {
        private static Dictionary<string, object> cachedStatistics;
        private const string STATISTICS_SAVE_KEY = "normetix_statistics";
        private const string STATISTICS_SAVE_PATH_DIRECTORY = "Stats";
        private const string STATISTICS_SAVE_PATH_FULL = @"Stats\statistics.txt";

        private static bool isInitialized = false;
        private static bool disableStatistics = false;

        public static void Initialize()
        {
            // The isInitialized guard means the directory check, the load and the quit
            // subscription each happen once.
            if (isInitialized) return;
            // While disabled, nothing is set up and the cache stays null; reading values then
            // finds no key.
            if (disableStatistics) return;

            GenericSaveSystem.CheckIfDirectoryExists(GenericSaveSystem.GetPath(STATISTICS_SAVE_PATH_FULL), GenericSaveSystem.GetPath(STATISTICS_SAVE_PATH_DIRECTORY), true);
            isInitialized = true;

            // LoadDictionary either replaces this dictionary with the loaded one or falls back to
            // a new empty one.
            cachedStatistics = new Dictionary<string, object>();
            LoadDictionary();

            // Cached changes reach the file only here, in ClearStatistics, or after a failed load.
            GameEventCaller.e_OnApplicationQuit += SaveStatistics;
        }

        public static void SaveDataToStatistics(string key, object value)
        {
            if (disableStatistics) return;

            // Inserts the key or overwrites it. This does not initialize the store, so the cache
            // must already exist.
            if(cachedStatistics.ContainsKey(key))
            {
                cachedStatistics[key] = value;              
            }
            else
                cachedStatistics.Add(key, value);
        }

        public static T GetObjectFromStatistics<T>(string key)
        {
            if(cachedStatistics == null)
                Initialize();

            if(cachedStatistics != null && cachedStatistics.TryGetValue(key, out var v))
            {
                // This is an unboxing cast, so the stored type must match T exactly: an int stored
                // as 5 and read as float throws InvalidCastException.
                return (T)v;
            }
            throw new KeyNotFoundException(key);
        }

        private static void LoadDictionary()
        {
            try
            {
                cachedStatistics = GenericSaveSystem.Load<Dictionary<string, object>>(STATISTICS_SAVE_KEY, GenericSaveSystem.GetPath(STATISTICS_SAVE_PATH_FULL));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                cachedStatistics = null;
            }

            // A failed or empty load starts fresh and writes that empty state back to the file at
            // once.
            if (cachedStatistics == null)
            {
                cachedStatistics = new Dictionary<string, object>();
                SaveStatistics();
            }
        }

        public static void SaveStatistics()
        {
            if (disableStatistics) return;
            GenericSaveSystem.Save(cachedStatistics, STATISTICS_SAVE_KEY, GenericSaveSystem.GetPath(STATISTICS_SAVE_PATH_FULL));
        }

        /// <summary>
        /// The cache is emptied even when statistics are disabled, but the save that follows is
        /// then skipped.
        /// </summary>
        public static void ClearStatistics()
        {
            cachedStatistics.Clear();
            SaveStatistics();
        }

        /// <summary>
        /// Passing false sets the disabled flag, which stops later saves and writes.
        /// </summary>
        public static void SetStatisticsState(bool enable) => disableStatistics = !enable;
    }
}
