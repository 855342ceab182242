// Stand-in for UnityEngine.Resources (Unity engine): the objects the host registered by path.
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Cast<T>(EngineHost.LoadResource(path));

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            // Only keys below the path as a folder match, so a path naming a single asset gives an
            // empty array, unlike Unity, which returns that asset.
            return EngineHost.resources.Keys.Where(k => path.Length == 0 || k.StartsWith(prefix)).OrderBy(k => k)
                .Select(k => Cast<T>(EngineHost.LoadResource(k))).Where(o => o != null).ToArray();
        }

        private static T Cast<T>(Object o) where T : Object
        {
            if (o is T t) return t;
            return o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? (T)(Object)go.GetComponent(typeof(T)) : null;
        }
    }
}
