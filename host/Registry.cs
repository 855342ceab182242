// What the host builds: scene builders by build index (names as 005 SceneManagement.SceneIndexer numbers them) and prefabs by Resources path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AlraDorHost
{
    public static partial class Registry
    {
        public static readonly List<string> SceneNames = new List<string>
        {
            "Loader", "MainMenu", "Calibration", "ShootingRange", "AptDrill", "SelDrill", "RtmDrill", "RrtDrill",
            "MpcDrill", "SpsDrill", "CtsDrill", "CasDrill", "QdrDrill", "CqbArena1", "CqbArena2", "FbqDrill"
        };

        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>
        {
            [0] = BuildLoader,
            [1] = BuildMainMenu,
            [2] = BuildCalibration,
            [3] = BuildShootingRange,
            [4] = BuildAptDrill,
            [11] = BuildCasDrill,
            [13] = BuildCqbArena1,
            [14] = BuildCqbArena2,
            [15] = BuildFbqDrill,
            [5] = BuildSelDrill,
            [6] = BuildRtmDrill,
            [7] = BuildRrtDrill,
            [8] = BuildMpcDrill,
            [9] = BuildSpsDrill,
            [12] = BuildQdrDrill,
        };

        // Scenes outside the build list, opened by name.
        public static readonly Dictionary<string, Action> NamedScenes = new Dictionary<string, Action>
        {
            ["TtrDrill"] = BuildTtrDrill,
            ["Independent"] = BuildIndependent,
        };

        public static readonly Dictionary<string, Func<Object>> Prefabs = new Dictionary<string, Func<Object>>
        {
            ["UI/ScoreBoardNameSel"] = ScoreBoardNameSelPrefab,
            ["UI/ScoreBoard"] = ScoreBoardPrefab,
            ["UI/ConfirmationWindow"] = ConfirmationWindowPrefab,
            ["UI/ShootingText"] = ShootingTextPrefab,
            ["UI/Popup_Canvas"] = () => ScreenCanvas("Popup_Canvas").gameObject,
            ["UI/Popup"] = () => UIObject<TextMeshProUGUI>("Popup", new Vector2(1200f, 200f)).gameObject,
        };

        // Resources Leaderboard/<key>, one per leaderboard key (runs after every partial file's field initializers).
        static Registry()
        {
            foreach (string key in LeaderBoardKeys) Prefabs["Leaderboard/" + key] = () => LeaderBoard(key);
        }

        // An overlay canvas covering the screen (its world units are pixels).
        public static Canvas ScreenCanvas(string name)
        {
            Canvas canvas = UIObject<Canvas>(name, new Vector2(Screen.width, Screen.height));
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            return canvas;
        }

        public static T UIObject<T>(string name, Vector2 size) where T : Component
        {
            var go = new GameObject(name) { layer = LayerMask.NameToLayer("UI") };
            go.AddComponent<RectTransform>().sizeDelta = size;
            return go.AddComponent<T>();
        }

        // An empty object at that position (local to the parent, if any).
        public static GameObject Point(string name, Vector3 position, Transform parent = null)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        public static void BuildScene(int index)
        {
            if (Scenes.TryGetValue(index, out Action build)) build();
            else
            {
                // A scene with no code here holds only the scene loader, whose hotkey returns to the main menu.
                Debug.LogWarning($"No builder for scene {index} ({SceneNames[index]}); it is empty.");
                SceneLoader();
            }
        }

        public static Camera MainCamera(Vector3 position)
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = position;
            return go.AddComponent<Camera>();
        }

        // Fills each still-null serialized field of a concrete component type (not Transform) with the
        // scene's one object of that type, made once per scene.
        public static void FillReferences(Component component)
        {
            for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type type = f.FieldType;
                    if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || typeof(Transform).IsAssignableFrom(type)) continue;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || (Object)f.GetValue(component) != null) continue;
                    f.SetValue(component, Object.FindObjectsOfType(type, true).FirstOrDefault() ?? new GameObject(type.Name).AddComponent(type));
                }
            }
        }
    }
}
