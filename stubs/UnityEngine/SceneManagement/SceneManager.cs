// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes built by the host, loaded by index, name or path.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0
    }

    public struct Scene
    {
        private readonly int m_Index;
        private readonly bool m_Valid;

        internal Scene(int index)
        {
            m_Index = index;
            m_Valid = true;
        }

        public int buildIndex => m_Valid ? m_Index : -1;
        public string name => m_Valid && m_Index >= 0 && m_Index < EngineHost.sceneNames.Count ? EngineHost.sceneNames[m_Index] : m_Valid ? "DontDestroyOnLoad" : null;

        public static bool operator ==(Scene a, Scene b) => a.m_Valid == b.m_Valid && a.m_Index == b.m_Index;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object other) => other is Scene s && this == s;
        public override int GetHashCode() => m_Index;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => EngineHost.Running ? new Scene(EngineHost.currentScene) : default;

        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestScene(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.RequestScene(IndexOf(sceneName));

        // Accepts a scene's name or its path.
        internal static int IndexOf(string scene)
        {
            for (int i = 0; i < EngineHost.sceneNames.Count; i++)
            {
                if (EngineHost.sceneNames[i] == scene || SceneUtility.GetScenePathByBuildIndex(i) == scene) return i;
            }
            return -1;
        }

        internal static void RaiseLoaded(Scene old, Scene loaded)
        {
            EngineHost.Raise(activeSceneChanged, old, loaded);
            EngineHost.Raise(sceneLoaded, loaded, LoadSceneMode.Single);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            // Every scene is taken to sit at Assets/Scenes/<name>.unity; Unity returns the path
            // the scene really has in the build settings.
            return buildIndex >= 0 && buildIndex < EngineHost.sceneNames.Count ? $"Assets/Scenes/{EngineHost.sceneNames[buildIndex]}.unity" : "";
        }
    }
}
