// Stand-in for UnityEngine.Application (Unity engine): play state, paths, version, quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static bool isPlayer => true;
        public static string productName => "AlraDor";
        public static string version => "1.0.0";
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Normetix", productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static event Action quitting;

        /// <summary>
        /// Only sets QuitRequested; a Unity player starts quitting.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;

        /// <summary>
        /// Only logs; Unity opens the address.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        internal static void RaiseQuitting() => quitting?.Invoke();
    }
}
