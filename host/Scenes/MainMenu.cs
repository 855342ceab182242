// Scene 1, the main menu, and the data assets it reads (scene descriptions, acronyms, leaderboards).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using Michsky.LSS;
using Michsky.MUIP;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// These ten keys pair by index with the ten names in Acronyms, so both lists must keep the
        /// same length and order.
        /// </summary>
        public static readonly string[] LeaderBoardKeys = { "APT", "FLT", "RRT", "SEL", "SPS", "CTS", "CAS", "CQB1", "CQB2", "QDR" };

        /// <summary>
        /// Builds scene 1. The views are created on an inactive canvas and wired to the managers,
        /// and the canvas is activated only at the end.
        /// </summary>
        private static void BuildMainMenu()
        {
            MainCamera(new Vector3(0f, 1f, -10f));
            // MenuBasics also builds the core services and the statistics manager when they are
            // not already present.
            Canvas canvas = MenuBasics("MainMenuCanvas");
            Transform root = canvas.transform;

            var version = View<VersionCheckWindow>(root, "VersionCheckWindow");
            SetField(version, "_isOverlay", true);
            var manager = Part<MainMenuManager>("MainMenuManager", root);
            SetField(manager, "versionCheckWindow", version);
            GameObject notice = Label(root, "NotLicensedNotice", "No licence: NORMETIX Hub not connected").gameObject;
            // The notice stays hidden until the manager shows it.
            notice.SetActive(false);
            SetField(manager, "notLicensesNotification", notice);

            var menu = View<MainMenuUIManager>(root, "MainMenu");
            var pages = Part<ExchangeableMenu>("Pages", menu.transform);
            // The first drill page is the scene-selection menu. It gets one description per scene.
            var selection = Part<MmnSceneSelectionMenu>("DrillPage1", pages.transform);
            SetField(selection, "descriptions", SceneDescriptions());
            Widgets(selection);
            Transform page2 = Part<RectTransform>("DrillPage2", pages.transform);
            // Widgets creates the ButtonManager fields in field order. The first seven buttons
            // stay on page one and the rest move to page two; with ten buttons, three move.
            foreach (Transform button in selection.GetComponentsInChildren<ButtonManager>(true).Skip(7).Select(b => b.transform).ToList()) button.SetParent(page2, false);
            var transition = Part<MMF_Player>("PageTransition", pages.transform);
            Transform pageOut = Part<RectTransform>("PageOut", pages.transform);
            // PageOut sits one screen width to the left, for example at x = -1920 on a
            // 1920-pixel-wide screen.
            pageOut.position = new Vector3(-Screen.width, 0f, 0f);
            // The page transition gets two destination feedbacks, first toward PageOut and then
            // toward PageIn.
            transition.FeedbacksList.Add(new MMF_DestinationTransform { Destination = pageOut });
            transition.FeedbacksList.Add(new MMF_DestinationTransform { Destination = Part<RectTransform>("PageIn", pages.transform) });
            // The exchangeable menu receives the two pages in order: the selection page first,
            // then page two.
            SetField(pages, "objectArray", new[] { selection.transform, page2 });
            SetField(pages, "transition", transition);
            SetField(menu, "menuManager", pages);
            // Page two starts hidden, so only the first page shows when the menu opens.
            page2.gameObject.SetActive(false);

            SettingsView(root);
            var scoreboard = View<ScoreBoardMainMenuManager>(root, "ScoreBoardMainMenu");
            SetField(scoreboard, "acronyms", Acronyms());
            Widgets(scoreboard, "Board_");
            View<UserInfoMenu>(root, "UserInfo");
            StatisticsOverview(root);
            SetField(manager, "consentWindow", ConsentWindow(root));

            var login = Part<LoginFormManager>("LoginForm", root);
            Transform visuals = Part<RectTransform>("LoginVisuals", login.transform);
            SetField(login, "visuals", visuals);
            var form = login.gameObject.AddComponent<LoginFormUI>();
            // The login widgets are placed under visuals rather than under the form object, so
            // hiding visuals hides every one of them.
            Widgets(form, "", visuals);
            SetField(form, "loginFormManager", login);
            visuals.gameObject.SetActive(false);

            // A last pass covers every view, including inactive ones. Widgets skips fields that
            // already hold an object, so views filled above keep their widgets and only empty
            // fields are filled.
            foreach (ViewBase view in root.GetComponentsInChildren<ViewBase>(true)) Widgets(view);
            canvas.gameObject.SetActive(true);
        }

        // The settings view with its widgets; its credits panel (a text) fades in and out.
        public static void SettingsView(Transform canvas)
        {
            var settings = View<SettingsUIManager>(canvas, "Settings");
            Widgets(settings);
            // creditsObject is a CanvasGroup field that Widgets has already created.
            var credits = (CanvasGroup)GetField(settings, "creditsObject");
            Label(credits.transform, "creditsText", "Credits");
            Fade(settings, "showCreditsFeedback", "hideCreditsFeedback", credits);
        }

        // The owner's show and hide feedbacks (MMF_Player fields) fade the canvas group, hidden until shown, in and out.
        public static void Fade(Component owner, string show, string hide, CanvasGroup group)
        {
            // Alpha starts at 0, so the group stays invisible until the show feedback runs. Each
            // fade lasts 0.2 seconds.
            group.alpha = 0f;
            ((MMF_Player)GetField(owner, show)).FeedbacksList.Add(new MMF_CanvasGroup { TargetCanvasGroup = group, ToDestinationAlpha = 1f, FeedbackDuration = 0.2f });
            ((MMF_Player)GetField(owner, hide)).FeedbacksList.Add(new MMF_CanvasGroup { TargetCanvasGroup = group, ToDestinationAlpha = 0f, FeedbackDuration = 0.2f });
        }

        // An event system, the UI manager and the scene's canvas, still inactive so its views wake
        // together once filled.
        public static Canvas UIBasics(string canvasName)
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("UIManager").AddComponent<UIManager>();
            Canvas canvas = ScreenCanvas(canvasName);
            // The canvas is deactivated before it is returned, so callers fill it before anything
            // on it wakes.
            canvas.gameObject.SetActive(false);
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        // What every menu scene holds besides its views: UIBasics, scene loader, and the managers the
        // loader scene keeps alive when play starts in this scene.
        public static Canvas MenuBasics(string canvasName)
        {
            Canvas canvas = UIBasics(canvasName);
            SceneLoader();
            // Core is built only when SoundManager.Instance is null; when an instance is found,
            // the existing services are reused.
            if (SoundManager.Instance == null) Core();
            if (GeneralStatisticsManager.Instance == null)
            {
                var stats = new GameObject("GeneralStatistics");
                // The statistics object is marked DontDestroyOnLoad before its manager is added,
                // so it outlives scene changes.
                Object.DontDestroyOnLoad(stats);
                stats.AddComponent<GeneralStatisticsManager>();
            }
            return canvas;
        }

        // The scene loader with its loading screen and the scene descriptions.
        public static SceneManagement SceneLoader()
        {
            var go = new GameObject("SceneManagement");
            // The object stays inactive while LoadingScreenManager and SceneManagement get their
            // references, so both wake with their fields set.
            go.SetActive(false);
            var lss = go.AddComponent<LoadingScreenManager>();
            var screen = new GameObject("LoadingScreen").AddComponent<LoadingScreen>();
            screen.transform.SetParent(go.transform, false);
            screen.titleObj = Label(screen.transform, "Title", "");
            screen.descriptionObj = Label(screen.transform, "Description", "");
            // The single loading screen is registered with the loading screen manager.
            lss.loadingScreens.Add(screen.gameObject);
            var loader = go.AddComponent<SceneManagement>();
            SetField(loader, "lss", lss);
            SetField(loader, "descriptions", SceneDescriptions());
            go.SetActive(true);
            return loader;
        }

        /// <summary>
        /// Builds one description per scene name, starting at index 1 so scene 0 is skipped. Name
        /// and description are both the scene name, and the build index is i; for example,
        /// SceneNames[3] gives build index 3. The list is empty when there is at most one name.
        /// </summary>
        public static List<SceneDescriptionSO> SceneDescriptions()
        {
            var list = new List<SceneDescriptionSO>();
            for (int i = 1; i < SceneNames.Count; i++)
            {
                var d = ScriptableObject.CreateInstance<SceneDescriptionSO>();
                SetField(d, "_sceneName", SceneNames[i]);
                SetField(d, "_sceneDescription", SceneNames[i]);
                SetField(d, "_buildIndex", i);
                list.Add(d);
            }
            return list;
        }

        public static AcronymsSO Acronyms()
        {
            var a = ScriptableObject.CreateInstance<AcronymsSO>();
            // Keys and values are added in matching order, so "APT" pairs with "Appearing Targets"
            // and "QDR" with "Quick Draw".
            a.keys.AddRange(LeaderBoardKeys);
            a.values.AddRange(new[] { "Appearing Targets", "Falling Targets", "Running Rail Targets", "Shoot Elimination", "Speed Shooting",
                "Change Target Shooting", "Casual Shooting", "CQB Arena 1", "CQB Arena 2", "Quick Draw" });
            return a;
        }

        // A leaderboard asset (Resources/Leaderboard/<key>) kept per difficulty, as the drills' scoreboards
        // are: times (the drills' default), points for the SPS and QDR scenes.
        public static LeaderBoardSO LeaderBoard(string key)
        {
            var board = ScriptableObject.CreateInstance<LeaderBoardSO>();
            board.Key = key;
            // Exactly one of the two flags is set: "APT" gives a time board, and "SPS" or "QDR"
            // gives a points board.
            board.hasPoints = key == "SPS" || key == "QDR";
            board.hasTime = !board.hasPoints;
            return board;
        }

        public static T View<T>(Transform canvas, string name) where T : ViewBase => (T)View(canvas, name, typeof(T));

        // A view on the (inactive) canvas: its own object with a CanvasGroup, hidden until shown.
        public static ViewBase View(Transform canvas, string name, Type type)
        {
            var view = (ViewBase)Part(name, canvas, type);
            CanvasGroup cg = view.GetComponent<CanvasGroup>();
            // The view starts invisible, not interactable and not blocking raycasts, so it cannot
            // be seen or clicked until shown.
            cg.alpha = 0f;
            cg.interactable = cg.blocksRaycasts = false;
            return view;
        }

        public static T Part<T>(string name, Transform parent) where T : Component => (T)Part(name, parent, typeof(T));

        public static Component Part(string name, Transform parent, Type type)
        {
            // Each part is a UI-layer object with a RectTransform. SetParent with false keeps its
            // local layout under the parent.
            var go = new GameObject(name) { layer = LayerMask.NameToLayer("UI") };
            go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go.AddComponent(type);
        }

        public static TMP_Text Label(Transform parent, string name, string text)
        {
            TMP_Text label = Part<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        // Gives each still-null serialized widget reference (buttons, texts, selectors, sliders, toggles,
        // input fields, canvas groups, feedback players, plain objects) its own child object (of the owner,
        // or of the parent given) named after the field (after a prefix where names would clash), in
        // columns from the top left corner.
        public static void Widgets(Component owner, string prefix = "", Transform parent = null)
        {
            // The slot counter runs across the owner's whole type hierarchy, so every placed
            // widget gets its own position.
            int slot = 0;
            // The loop walks from the owner's concrete type up to MonoBehaviour. DeclaredOnly
            // makes each field visited exactly once, on the type that declares it.
            for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields that are public or marked SerializeField, and not marked
                    // NonSerialized, are considered.
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsNotSerialized) continue;
                    // Fields already holding an object are kept. Unity's != treats a destroyed
                    // object as null, so such a field is filled again.
                    if (f.GetValue(owner) is Object o && o != null) continue;
                    // TMP_Text is abstract, so text fields get the concrete TextMeshProUGUI.
                    Type type = f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType;
                    if (type == typeof(GameObject))
                    {
                        // GameObject fields get a bare child object that takes no slot.
                        f.SetValue(owner, Part<RectTransform>(prefix + f.Name, parent ?? owner.transform).gameObject);
                    }
                    else if (new[] { typeof(ButtonManager), typeof(TextMeshProUGUI), typeof(HorizontalSelector), typeof(SliderManager), typeof(CustomToggle),
                                 typeof(TMP_InputField), typeof(CanvasGroup), typeof(MMF_Player), typeof(Image) }.Contains(type) && f.Name != "cg")
                    {
                        RectTransform rect = Part<RectTransform>(prefix + f.Name, parent ?? owner.transform);
                        rect.sizeDelta = new Vector2(180f, 40f);
                        // Each column holds 23 widgets, 45 pixels apart, and columns are 200
                        // pixels apart. Slot 0 goes to (100, height - 30), slot 22 to (100, height
                        // - 1020), and slot 23 starts the next column at (300, height - 30).
                        rect.position = new Vector3(100f + 200f * (slot / 23), Screen.height - 30f - 45f * (slot++ % 23), 0f);
                        Component w = rect.gameObject.AddComponent(type);
                        if (w is ButtonManager b)
                        {
                            // The Image gives the button a graphic to click. Its text shows the
                            // field name.
                            w.gameObject.AddComponent<Image>();
                            b.buttonText = f.Name;
                        }
                        if (w is HorizontalSelector h) h.label = Label(w.transform, "Label", "");
                        if (w is SliderManager s)
                        {
                            // The slider manager wraps a Slider on the same object, with a child
                            // label for the value.
                            s.mainSlider = w.gameObject.AddComponent<Slider>();
                            s.valueText = Label(w.transform, "Value", "");
                        }
                        if (w is CustomToggle c) c.toggleObject = w.gameObject.AddComponent<Toggle>();
                        f.SetValue(owner, w);
                    }
                }
            }
        }
    }
}
