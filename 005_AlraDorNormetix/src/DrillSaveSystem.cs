/*
 * Stores and loads drill configurations by key in one shared file. GenericSaveSystem.GetPath
 * resolves that file's path again on every call, and the relative path uses a backslash separator.
 */
using AlraDor.Independent;

namespace AlraDor.Normetix
{
    public static class DrillSaveSystem
    {
        public const string DRILL_CONFIGURATION_FILE_PATH = @"Saves\drillConfigs.txt";

        public static void SaveDrillConfig<T>(T obj, string key)
        {
            string path = GenericSaveSystem.GetPath(DRILL_CONFIGURATION_FILE_PATH);
            GenericSaveSystem.Save(obj, key, path);
        }

        public static T LoadDrillConfig<T>(string key)
        {
            return GenericSaveSystem.Load<T>(key, GenericSaveSystem.GetPath(DRILL_CONFIGURATION_FILE_PATH));
        }
    }
}
