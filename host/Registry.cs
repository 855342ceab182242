// What the host builds: scene builders by build index (names as 005 SceneManagement.SceneIndexer numbers them) and prefabs by Resources path.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AlraDorHost
{
    public static class Registry
    {
        public static readonly List<string> SceneNames = new List<string>
        {
            "Loader", "MainMenu", "Calibration", "ShootingRange", "AptDrill", "SelDrill", "RtmDrill", "RrtDrill",
            "MpcDrill", "SpsDrill", "CtsDrill", "CasDrill", "QdrDrill", "CqbArena1", "CqbArena2", "FbqDrill"
        };

        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>
        {
            [0] = BuildLoader
        };

        public static readonly Dictionary<string, Func<Object>> Prefabs = new Dictionary<string, Func<Object>>();

        public static void BuildScene(int index)
        {
            if (Scenes.TryGetValue(index, out Action build)) build();
            else Debug.LogWarning($"No builder for scene {index} ({SceneNames[index]}); it is empty.");
        }

        public static Camera MainCamera(Vector3 position)
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = position;
            return go.AddComponent<Camera>();
        }

        private static void BuildLoader()
        {
            MainCamera(new Vector3(0f, 1f, -10f));
        }
    }
}
