// Scene 16 (host only, "Independent"): the 004 parts no program scene holds (ragdoll, looping feedback,
// performance overlay, camera rail, analytics recorder), the views that view navigation (S13) goes
// through, and the builders the program's scenes share with it (statistics overview, custom target
// editor, consent window, Resources prefab UI/ConfirmationWindow). Played directly, it starts the
// program as scene 0 does (StartupManager).
using System.Collections.Generic;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using Cinemachine;
using Michsky.MUIP;
using MoreMountains.Feedbacks;
using TMPro;
using Tayx.Graphy;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Builds the Independent scene in this order: camera, UI canvas with its views, ragdoll,
        /// looping feedback, performance overlay, startup manager and camera rail. It finishes with
        /// a column of buttons that call into each part.
        /// </summary>
        private static void BuildIndependent()
        {
            MainCamera(new Vector3(0f, 1f, -10f));
            // The statistics overview, custom target editor and overlay views are all built on
            // this canvas before Widgets runs over them.
            Canvas canvas = UIBasics("IndependentCanvas");
            Transform root = canvas.transform;

            StatisticsOverview(root);
            // The custom target preview spawns at (0, 1, 5), in front of the camera at z = -10.
            CustomTargets(root, new Vector3(0f, 1f, 5f));

            var userInfo = View<UserInfoMenu>(root, "UserInfo");
            // Three views become overlays: each gets its own Canvas component and the _isOverlay
            // flag.
            foreach (ViewBase overlay in new ViewBase[] { userInfo, View<VersionCheckWindow>(root, "VersionCheckWindow"), View<DetectionAreaSelector>(root, "DetectionAreaSelector") })
            {
                overlay.gameObject.AddComponent<Canvas>();
                SetField(overlay, "_isOverlay", true);
            }

            // Reaches every view on the canvas, including inactive ones, since all of them are
            // built above.
            foreach (ViewBase view in root.GetComponentsInChildren<ViewBase>(true)) Widgets(view);
            canvas.gameObject.SetActive(true);
            // The statistics overview is the view shown first.
            UIManager.Show<StatisticsOverviewUI>();

            var ragdoll = new GameObject("Ragdoll");
            // Inactive while the bones and the animator are attached, then activated once the
            // hierarchy is complete.
            ragdoll.SetActive(false);
            ragdoll.transform.position = new Vector3(3f, 0f, 5f);
            SetField(ragdoll.AddComponent<RagdollController>(), "animator", ragdoll.AddComponent<Animator>());
            Transform parent = ragdoll.transform;
            // Each bone is parented to the previous one, so Spine sits under Hips and Hips under
            // the ragdoll root.
            foreach (string bone in new[] { "Hips", "Spine" })
            {
                GameObject part = Point(bone, new Vector3(0f, 1f, 0f), parent);
                part.AddComponent<Rigidbody>();
                part.AddComponent<BoxCollider>();
                // Only a bone whose parent is another bone gets a joint. The first pass has the
                // root as parent and is skipped, so Spine alone gets a CharacterJoint.
                if (parent != ragdoll.transform) part.AddComponent<CharacterJoint>();
                parent = part.transform;
            }
            ragdoll.SetActive(true);

            var loop = new GameObject("LoopFeedback");
            loop.SetActive(false);
            var player = loop.AddComponent<MMF_Player>();
            // One canvas-group step of 0.2 on a CanvasGroup added to the same object; the player
            // then becomes LoopFeedback's feedback field.
            player.FeedbacksList.Add(new MMF_CanvasGroup { TargetCanvasGroup = loop.AddComponent<CanvasGroup>(), FeedbackDuration = 0.2f });
            SetField(loop.AddComponent<LoopFeedback>(), "feedback", player);
            loop.SetActive(true);

            new GameObject("Graphy").AddComponent<GraphyManager>();
            new GameObject("StartupManager").AddComponent<StartupManager>();

            // A straight rail ten units long, from x = -5 to x = 5 at height 1.
            var path = new GameObject("Rail").AddComponent<CinemachineSmoothPath>();
            path.m_Waypoints = new[] { new CinemachineSmoothPath.Waypoint { position = new Vector3(-5f, 1f, 0f) }, new CinemachineSmoothPath.Waypoint { position = new Vector3(5f, 1f, 0f) } };
            var track = new GameObject("TrackManager");
            track.SetActive(false);
            var trackManager = track.AddComponent<TrackManager>();
            // The GameObject names equal TrackManager's field names. Each pass creates a cart on
            // the rail and stores it in the field of the same name.
            foreach (string cart in new[] { "cinemachineCameraDolly", "cinemachineAimDolly" })
            {
                var dolly = new GameObject(cart).AddComponent<CinemachineDollyCart>();
                dolly.m_Path = path;
                SetField(trackManager, cart, dolly);
            }
            // trackSpeed is set while the object is still inactive, before it starts.
            SetField(trackManager, "trackSpeed", 0.5f);
            track.SetActive(true);

            // The scene's buttons wired to what no code of the program calls here (scene events).
            Canvas controls = ScreenCanvas("Controls");
            // Without a GraphicRaycaster on this canvas, its buttons receive no clicks.
            controls.gameObject.AddComponent<GraphicRaycaster>();
            // slot is captured by the local function and post-incremented on each call, stacking
            // the buttons 45 pixels apart from the top: slot 0 at Screen.height - 30, slot 1 at
            // Screen.height - 75.
            int slot = 0;
            void Control(string name, UnityAction onClick)
            {
                ButtonManager button = WindowButton(controls.transform, name, Screen.width - 100f);
                // Replaces the position WindowButton gave. Screen.width and Screen.height are read
                // once at build time, so the column does not follow a later resize.
                button.transform.position = new Vector3(Screen.width - 100f, Screen.height - 30f - 45f * slot++, 0f);
                button.onClick.AddListener(onClick);
            }
            // Each method group converts to a parameterless UnityAction, and the order of these
            // calls is the top-to-bottom order on screen.
            Control("showStatistics", UIManager.Show<StatisticsOverviewUI>);
            Control("startEditor", () => CustomTargetManager.GetInstance().StartEditor());
            Control("showUserInfo", UIManager.Show<UserInfoMenu>);
            Control("showVersion", UIManager.Show<VersionCheckWindow>);
            Control("showDetectionArea", UIManager.Show<DetectionAreaSelector>);
            // GetComponent runs once per button at build time, so both ragdoll buttons act on the
            // same RagdollController.
            Control("ragdollOn", ragdoll.GetComponent<RagdollController>().EnableRagdoll);
            Control("ragdollOff", ragdoll.GetComponent<RagdollController>().DisableRagdoll);
            Control("startLoop", loop.GetComponent<LoopFeedback>().StartLoopingFeedback);
            Control("stopLoop", loop.GetComponent<LoopFeedback>().StopLoop);
            Control("togglePerformance", PerformanceManager.TogglePerformance);
            Control("togglePerformanceGraph", PerformanceManager.TogglePerformanceGraph);
            Control("togglePerformanceInfo", PerformanceManager.TogglePerformanceInfo);
            // Each click raises a new ControlPressed event carrying scene = Independent.
            Control("analyticsEvent", () => AnalyticsManager.InvokeEvent(new AnalyticsEventActivationObject("ControlPressed", new Dictionary<string, object> { ["scene"] = "Independent" })));
            Control("logAnalytics", AnalyticsManager.LogAllEvents);
            Control("startTrack", trackManager.StartTrack);
        }

        // The statistics overview view with its category assets, name and value texts and pie chart.
        public static void StatisticsOverview(Transform root)
        {
            var stats = View<StatisticsOverviewUI>(root, "StatisticsOverview");
            SetField(stats, "categories", StatisticsCategories());
            var names = new List<TMP_Text>();
            var values = new List<TMP_Text>();
            // Six name and value label pairs, created empty; index i of nameTexts pairs with index
            // i of valueTexts.
            for (int i = 0; i < 6; i++)
            {
                names.Add(Label(stats.transform, "StatName" + i, ""));
                values.Add(Label(stats.transform, "StatValue" + i, ""));
            }
            SetField(stats, "nameTexts", names);
            SetField(stats, "valueTexts", values);
            var chart = Part<PieChart>("PieChart", stats.transform);
            // The chart's indicators get their own child RectTransform under the chart.
            chart.indicatorParent = Part<RectTransform>("Indicators", chart.transform);
            SetField(stats, "chartObject", chart);
        }

        // The custom target manager, its editor view on the canvas and the spawn point of its preview.
        public static void CustomTargets(Transform root, Vector3 spawnPosition)
        {
            // The editor view comes first so the manager can be given it; editor and manager then
            // hold each other.
            var editor = View<CustomTargetEditor>(root, "CustomTargetEditor");
            var targets = new GameObject("CustomTargetManager");
            // Inactive until config, editor, prefab and spawn point are all set.
            targets.SetActive(false);
            var manager = targets.AddComponent<CustomTargetManager>();
            var config = ScriptableObject.CreateInstance<CustomTargetScriptableConfig>();
            // Scale bounds run from x 1 to 3 and y 1 to 5, with z fixed at 0.1.
            config.minScale = new Vector3(1f, 1f, 0.1f);
            config.maxScale = new Vector3(3f, 5f, 0.1f);
            SetField(manager, "config", config);
            SetField(manager, "editor", editor);
            // The prefab comes from CustomTargetPrefab under the path Independent/CustomTarget.
            SetField(manager, "customTargetPrefab", Prefab("Independent/CustomTarget", CustomTargetPrefab));
            var spawn = new GameObject("CustomTargetSpawn").transform;
            spawn.position = spawnPosition;
            // A new transform at the caller's position, so each caller chooses where previews
            // appear.
            SetField(manager, "customTargetSpawnPosition", spawn);
            SetField(editor, "editorManager", manager);
            targets.SetActive(true);
        }

        // The data-collection consent window, faded in and out through its canvas group.
        public static HelpImporveNORMETIXWindow ConsentWindow(Transform root)
        {
            var consent = Part<HelpImporveNORMETIXWindow>("HelpImproveWindow", root);
            Widgets(consent);
            // Fade receives the field names showFeedback and hideFeedback together with a
            // CanvasGroup added to the window.
            Fade(consent, "showFeedback", "hideFeedback", consent.gameObject.AddComponent<CanvasGroup>());
            return consent;
        }

        // A blank picture target (ICustomTarget) whose analysis camera point the editor's Setup moves.
        private static GameObject CustomTargetPrefab()
        {
            var go = new GameObject("CustomTarget");
            // Inactive while its fields are set, then activated before it is returned.
            go.SetActive(false);
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            var target = go.AddComponent<CustomTarget>();
            SetField(target, "_analysisCameraPosition", Point("AnalysisCameraPosition", Vector3.zero, go.transform));
            SetField(target, "minCamDistance", 2f);
            SetField(target, "maxCamDistance", 10f);
            go.SetActive(true);
            return go;
        }

        // The statistics overview's category assets: General (shots, hits, time, pie chart of hits and
        // misses) and one per drill button, each with the counters every drill keeps.
        public static List<StatisticsCategorySO> StatisticsCategories()
        {
            // General carries four indicators; Time spent is a float shown with an hour suffix.
            var general = Category("General", "General",
                Indicator("Times opened", "TimesOpened", StatisticsCategorySO.DataType.Integer),
                Indicator("Time spent", "TotalTimeSpent", StatisticsCategorySO.DataType.Float, " h"),
                Indicator("Total shots", "TotalShots", StatisticsCategorySO.DataType.Integer),
                Indicator("Total hits", "TotalHits", StatisticsCategorySO.DataType.Integer));
            // The pie chart compares TotalHits with TotalMisses; TotalMisses appears only in the
            // chart, not among the indicators.
            SetField(general, "usesPieChart", true);
            general.pieChartSubtitle = "Hits and misses";
            foreach (string key in new[] { "TotalHits", "TotalMisses" })
            {
                general.pieChartItems.Add(new StatisticsCategorySO.PieChartItem
                {
                    pointer = new StatisticsCategorySO.ValuePointer { key = key }, dataType = StatisticsCategorySO.DataType.Integer, DisplayedText = key, ColorOptions = Color.white
                });
            }
            // General comes first, and the drill categories follow in the order of the key array.
            var list = new List<StatisticsCategorySO> { general };
            // Twelve drill keys, each used as both prefix and full name, with the same three
            // counters. CAS matches CasManager.SCOREBOARD_KEY.
            foreach (string key in new[] { "SHR", "APT", "FLT", "RRT", "CTS", "SEL", "SPS", "MPC", "CAS", "CQB1", "CQB2", "QDR" })
            {
                list.Add(Category(key, key,
                    Indicator("Times played", "TimesPlayed", StatisticsCategorySO.DataType.Integer),
                    Indicator("Total shots", "TotalShots", StatisticsCategorySO.DataType.Integer),
                    Indicator("Total hits", "TotalHits", StatisticsCategorySO.DataType.Integer)));
            }
            return list;
        }

        /// <summary>
        /// Creates a fresh in-memory asset per call, so categories share no state; indicators keep
        /// the order they are given in.
        /// </summary>
        private static StatisticsCategorySO Category(string prefix, string fullName, params StatisticsCategorySO.StatisticsIndicator[] indicators)
        {
            var category = ScriptableObject.CreateInstance<StatisticsCategorySO>();
            SetField(category, "categoryPrefix", prefix);
            SetField(category, "categoryFullName", fullName);
            category.Indicators.AddRange(indicators);
            return category;
        }

        /// <summary>
        /// Every indicator built here uses DataGet.Set; suffix defaults to empty, and only Time
        /// spent passes one.
        /// </summary>
        private static StatisticsCategorySO.StatisticsIndicator Indicator(string text, string key, StatisticsCategorySO.DataType type, string suffix = "") =>
            new StatisticsCategorySO.StatisticsIndicator { DisplayedText = text, Key = key, DataType = type, valueSurfix = suffix, GetData = StatisticsCategorySO.DataGet.Set };

        // Resources UI/ConfirmationWindow: a canvas holding the modal window with its texts and confirm/cancel buttons.
        public static Object ConfirmationWindowPrefab()
        {
            Canvas canvas = ScreenCanvas("ConfirmationWindow");
            // Sorting order 100 draws this window above canvases with lower orders.
            canvas.sortingOrder = 100;
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            var window = Part<ModalWindowManager>("ModalWindow", canvas.transform);
            window.windowTitle = Label(window.transform, "windowTitle", "");
            window.windowDescription = Label(window.transform, "windowDescription", "");
            // The confirm and cancel buttons sit at x = 860 and 1060, 200 apart, each 180 wide.
            window.confirmButton = WindowButton(window.transform, "confirmButton", 860f);
            window.cancelButton = WindowButton(window.transform, "cancelButton", 1060f);
            // Returns the canvas object, not the modal window, so callers receive the whole
            // canvas.
            return canvas.gameObject;
        }

        /// <summary>
        /// Creates a 180 by 60 button at (x, 400), labelled with its own name.
        /// </summary>
        private static ButtonManager WindowButton(Transform parent, string name, float x)
        {
            var button = Part<ButtonManager>(name, parent);
            // The Image gives the button a graphic to draw and to receive raycasts.
            button.gameObject.AddComponent<Image>();
            ((RectTransform)button.transform).sizeDelta = new Vector2(180f, 60f);
            button.transform.position = new Vector3(x, 400f, 0f);
            button.buttonText = name;
            return button;
        }
    }
}
