// Scene 3 ShootingRange: the range manager with its settings, bottom panel, analysis and live totals; five
// targets (paper with scoring rings, falling plates with their rod, switch plates, rotating plates in a lane 2 m to
// the right, IPSC array) and four covers;
// the pause menu and settings view, the custom target editor, a backstop with impact effects, the canvas of the
// hits' points texts.
using System.Collections.Generic;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using Cinemachine;
using TMPro;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Every RangeSettings call copies this array into a fresh list, so editing one settings
        /// object's list leaves this array and the other settings alone.
        /// </summary>
        public static readonly float[] RangeDistances = { 5f, 10f, 15f, 25f };

        /// <summary>
        /// The managers are created on inactive objects, so their Awake and OnEnable wait until
        /// every field below is set and wired. The objects are switched on only at the end.
        /// </summary>
        private static void BuildShootingRange()
        {
            MainCamera(new Vector3(0f, 1.5f, -10f));
            Canvas canvas = MenuBasics("Canvas");
            var wall = new GameObject("Backstop");
            // The backstop stands at z = 45, 5 m past the far end of the settings' position range
            // (_maxPos 40), and its 200 x 100 m face gives shots that pass a target a collider to
            // meet.
            wall.transform.position = new Vector3(0f, 1.5f, 45f);
            wall.AddComponent<BoxCollider>().size = new Vector3(200f, 100f, 0.1f);
            Impactable<ImpactableSurface>(wall);
            // This tag, like Border in the RTM scene, has to exist in the project's tag list.
            ScreenCanvas("ParticleCanvas").tag = "ParticleCanvas";

            var go = new GameObject("ShootingRangeManager");
            go.SetActive(false);
            var manager = go.AddComponent<ShootingRangeManager>();
            var analysis = new GameObject("AnalysisManager");
            analysis.SetActive(false);
            var analysisManager = analysis.AddComponent<AnalysisManager>();
            var spawn = new GameObject("TargetSpawn").transform;
            // The spawn point is 2 m ahead of the camera at z = -10, and it equals _minPos (-8),
            // the low end of the settings' position range.
            spawn.position = new Vector3(0f, 1.5f, -8f);
            MultiObjectHolderSO covers = Covers();
            // All five targets share one covers asset; only the IPSC array forces unlimited shots.
            var targets = new[]
            {
                RangeTarget("Paper", covers, false, t => RingTarget(t)),
                RangeTarget("StandPlates", covers, false, StandPlates),
                RangeTarget("SwitchPlates", covers, false, SwitchPlates),
                RangeTarget("RotatingPlates", covers, false, RotatingPlates),
                RangeTarget("IpscArray", covers, true, IpscArray)
            };
            // RangeSettings runs twice, so the live and default settings are separate objects,
            // though they hold the same target array and spawn transform. Changes to _settings
            // therefore leave defaultSettings as built.
            SetField(manager, "_settings", RangeSettings(targets, spawn));
            SetField(manager, "defaultSettings", RangeSettings(targets, spawn));
            SetField(manager, "screenObject", new GameObject("ViewScreen"));
            SetField(manager, "analysisManager", analysisManager);

            // Only three of the views are kept; the pause menu still gets wired through the canvas
            // search below.
            ViewBase panel = View(canvas, typeof(BottomPanelSettingsManager));
            ViewBase settingsUI = View(canvas, typeof(ShootingRangeSettingsUI));
            ViewBase analysisUI = View(canvas, typeof(ShrAnalysisUIManager));
            View(canvas, typeof(PauseMenuManager));
            SettingsView(canvas.transform);
            var countdown = UIObject<CountdownTimer>("Countdown", new Vector2(200f, 100f));
            countdown.transform.SetParent(canvas.transform, false);
            SetField(countdown, "_countdownTime", 1f);
            var performance = UIObject<PerformanceShootingRangeUIHandler>("Performance", new Vector2(200f, 300f));
            performance.transform.SetParent(canvas.transform, false);
            // The position is taken from the screen size at build time: on 1920 x 1080 it is
            // (1770, 780). Later resizes do not move it.
            performance.transform.position = new Vector3(Screen.width - 150f, Screen.height - 300f, 0f);
            // The quick view lives under the performance panel, so it moves and hides along with
            // that panel, while the analysis manager holds the reference.
            var quickView = UIObject<CanvasGroup>("QuickView", new Vector2(200f, 300f));
            quickView.transform.SetParent(performance.transform, false);
            SetField(analysisManager, "_quickView", quickView);
            // The virtual camera is a root object, outside the canvas.
            SetField(analysisManager, "_analysisVCam", new GameObject("AnalysisVCam").AddComponent<CinemachineVirtualCamera>());
            SetField(analysisManager, "_centerPointObject", Prefab("Range/CenterPoint", () => new GameObject("CenterPoint")));
            SetField(analysisManager, "_hitLine", Prefab("Range/HitLine", () => new GameObject("HitLine")));

            CustomTargets(canvas.transform, new Vector3(0f, 1.5f, -5f));
            LocalShootingManager local = LocalShooting("Range/ShotMarker", typeof(AnalyzableObject));

            // Every view under the canvas, inactive ones included, is passed to Wire together with
            // this list, and then so is every listed component.
            var known = new List<Component> { manager, analysisManager, panel, settingsUI, analysisUI, countdown, performance, local };
            foreach (ViewBase view in canvas.GetComponentsInChildren<ViewBase>(true)) Wire(view, known);
            foreach (Component c in known) Wire(c, known);
            // SetActive runs Awake and OnEnable at once, so this order makes the range manager's
            // run before the analysis manager's, the UI's and local shooting's.
            go.SetActive(true);
            analysis.SetActive(true);
            canvas.gameObject.SetActive(true);
            local.gameObject.SetActive(true);
        }

        // Resources UI/ShootingText: a hit's points, shown for the particle's lifetime.
        public static Object ShootingTextPrefab()
        {
            var text = UIObject<TextMeshProUGUI>("ShootingText", new Vector2(100f, 50f));
            // Turning off raycastTarget keeps the floating text from catching UI raycasts meant
            // for what lies under it.
            text.raycastTarget = false;
            text.gameObject.AddComponent<ShootingParticle>();
            return text.gameObject;
        }

        private static ShootingRangeSettings RangeSettings(ShrTargetSO[] targets, Transform spawn)
        {
            var s = new ShootingRangeSettings();
            SetField(s, "_targets", targets);
            SetField(s, "_predefinedDistances", new List<float>(RangeDistances));
            SetField(s, "_predefinedShoots", new List<int> { 5, 10, 20, -1 });
            SetField(s, "_minPos", -8f);
            SetField(s, "_maxPos", 40f);
            SetField(s, "_targetSpawnPosition", spawn);
            SetField(s, "_showViewScreen", 2);
            return s;
        }

        /// <summary>
        /// All target kinds ask for the buzzer under the one key Range/Buzzer.
        /// </summary>
        private static AudioClipSettingSO Buzzer() => Prefab("Range/Buzzer", () =>
        {
            var buzzer = ScriptableObject.CreateInstance<AudioClipSettingSO>();
            buzzer.audio = new AudioClipSettings { Name = "Buzzer" };
            return buzzer;
        });

        // Quarter, Half, Bottom and Windowed covers: boards in front of the target.
        private static MultiObjectHolderSO Covers()
        {
            var holder = ScriptableObject.CreateInstance<MultiObjectHolderSO>();
            var covers = new GameObject[4];
            // The three arrays are parallel by index. Relative to the cover point, Quarter (0.25
            // wide at x = -0.375) spans x -0.5 to -0.25 and Half spans x -0.5 to 0. Bottom spans y
            // -0.5 to 0, and Windowed's 0.3 m board spans y 0.2 to 0.5.
            Vector3[] sizes = { new Vector3(0.25f, 1f, 0.02f), new Vector3(0.5f, 1f, 0.02f), new Vector3(1f, 0.5f, 0.02f), new Vector3(1f, 0.3f, 0.02f) };
            Vector3[] places = { new Vector3(-0.375f, 0f, 0f), new Vector3(-0.25f, 0f, 0f), new Vector3(0f, -0.25f, 0f), new Vector3(0f, 0.35f, 0f) };
            string[] names = { "Quarter", "Half", "Bottom", "Windowed" };
            for (int i = 0; i < 4; i++)
            {
                // k copies i because the lambda may run after the loop, and a for variable is one
                // shared variable. Without the copy, every builder would read i = 4 and index past
                // the arrays.
                int k = i;
                covers[i] = Prefab("Range/Cover" + names[i], () =>
                {
                    var cover = new GameObject("Cover" + names[k]);
                    var board = new GameObject("Board");
                    // The board is a child, so each cover's origin stays at the cover point while
                    // only the board is offset.
                    board.transform.SetParent(cover.transform, false);
                    board.transform.localPosition = places[k];
                    board.AddComponent<BoxCollider>().size = sizes[k];
                    return cover;
                });
            }
            SetField(holder, "_objects", covers);
            return holder;
        }

        // A target asset and its prefab: a TargetShootRange root (1 m wide, at the spawn height) with the
        // cameras' anchors and the cover point, and the parts body() adds.
        private static ShrTargetSO RangeTarget(string name, MultiObjectHolderSO covers, bool unlimited, System.Action<TargetShootRange> body)
        {
            var so = ScriptableObject.CreateInstance<ShrTargetSO>();
            so._coverHolder = covers;
            SetField(so, "_forceUnlimitedShoots", unlimited);
            so.SetTargetPrefab(Prefab("Range/" + name, () =>
            {
                var go = new GameObject(name);
                var target = go.AddComponent<TargetShootRange>();
                // movementAxis is private and its enum type is not named here, so Enum.ToObject
                // builds a value of the field's own enum type from the number.
                var axis = typeof(TargetShootRange).GetField("movementAxis", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                axis.SetValue(target, System.Enum.ToObject(axis.FieldType, 1));
                target._previewCameraPosition = Point("PreviewCamera", Vector3.zero, go.transform).transform;
                // The cover point sits 0.3 m in front of the target and the analysis camera 2 m in
                // front, with the camera looking at the target root.
                SetField(target, "_coverSpawnPosition", Point("Cover", new Vector3(0f, 0f, -0.3f), go.transform).transform);
                SetField(target, "_analysisCameraPosition", Point("AnalysisCamera", new Vector3(0f, 0f, -2f), go.transform));
                SetField(target, "_analysisCameraLookAt", go);
                // body runs last, so the parts it adds sit under the same root beside the anchors
                // already placed.
                body(target);
                return go;
            }));
            return so;
        }

        // Paper target: 5 points on the sheet, 10 in the centre ring.
        private static void RingTarget(TargetShootRange target)
        {
            GameObject sheet = Point("Sheet", Vector3.zero, target.transform);
            sheet.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.8f, 0.02f);
            TargetPoints outer = sheet.AddComponent<TargetPoints>();
            // The centre box sits in front of the sheet: the sheet spans z -0.01 to 0.01 and the
            // centre spans -0.025 to -0.015. A shot from the camera side therefore meets the
            // 10-point zone before the 5-point sheet.
            GameObject centre = Point("Centre", new Vector3(0f, 0f, -0.02f), sheet.transform);
            centre.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.01f);
            TargetPoints inner = centre.AddComponent<TargetPoints>();
            // Both zones get the same three fields and differ only in their points.
            foreach (var (zone, points) in new[] { (outer, 5), (inner, 10) })
            {
                SetField(zone, "_points", points);
                SetField(zone, "canBeHit", true);
                SetField(zone, "parentalTarget", target);
            }
        }

        // A plate of that size on a pivot (the moved handle) under the target.
        private static GameObject Plate(Transform parent, string name, float x, float size)
        {
            // The pivot carries the x offset and the plate sits at the pivot's origin, so turning
            // the pivot turns the plate about its own centre. Callers reach the pivot as
            // plate.transform.parent.
            GameObject pivot = Point(name + "Pivot", new Vector3(x, 0f, 0f), parent);
            GameObject plate = Point(name, Vector3.zero, pivot.transform);
            plate.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.02f);
            return plate;
        }

        private static void StandPlates(TargetShootRange target)
        {
            ShrStandTarget stand = target.gameObject.AddComponent<ShrStandTarget>();
            var plates = new ShrStandTargetChild[3];
            for (int i = 0; i < 3; i++)
            {
                // Three 0.25 m plates at x = -0.4, 0 and 0.4, leaving 0.15 m gaps.
                GameObject plate = Plate(target.transform, "Plate" + i, -0.4f + 0.4f * i, 0.25f);
                plates[i] = plate.AddComponent<ShrStandTargetChild>();
                // This handle takes the pivot's Transform, while the switch plates below take its
                // GameObject.
                SetField(plates[i], "movementHandle", plate.transform.parent);
                SetField(plates[i], "parent", stand);
            }
            var settings = new ShrStandTarget.ShrStandTargetSettings { inactiveRotation = new Vector3(-90f, 0f, 0f), activationTime = 0.5f };
            SetField(stand, "_targetSettings", settings);
            SetField(stand, "_targets", plates);
            SetField(stand, "buzzardSO", Buzzer());
            var rod = Point("Rod", Vector3.zero, target.transform).AddComponent<ShrStandTargetRodAnim>();
            SetField(rod, "armedLocalEuler", new Vector3(45f, 0f, 0f));
            SetField(stand, "_ironRod", rod);
        }

        private static void SwitchPlates(TargetShootRange target)
        {
            ShrSwitchTarget sw = target.gameObject.AddComponent<ShrSwitchTarget>();
            var plates = new ShrSwitchChild[2];
            for (int i = 0; i < 2; i++)
            {
                // Two 0.3 m plates at x = -0.3 and 0.3, leaving a 0.3 m gap.
                GameObject plate = Plate(target.transform, "Plate" + i, -0.3f + 0.6f * i, 0.3f);
                plates[i] = plate.AddComponent<ShrSwitchChild>();
                SetField(plates[i], "_movementHandle", plate.transform.parent.gameObject);
                // A 90 degree turn about y leaves an inactive plate edge-on to the shooter.
                SetField(plates[i], "_inactiveRotation", new Vector3(0f, 90f, 0f));
                SetField(plates[i], "_rotationTime", 0.3f);
            }
            SetField(sw, "_children", plates);
            SetField(sw, "buzzardSFX", Buzzer());
            SetField(sw, "timeBetweenSpawns", 0.5f);
        }

        private static void RotatingPlates(TargetShootRange target)
        {
            ShrRotatingMultiTarget rotating = target.gameObject.AddComponent<ShrRotatingMultiTarget>();
            // Its lane lies 2 m right of the spawn point.
            target.spawnOffset = new Vector3(2f, 0f, 0f);
            GameObject body = Point("RotatingBody", Vector3.zero, target.transform);
            // The body is kinematic and gravity-free, so only scripts move it; the plates are
            // non-kinematic, gravity-free bodies held to it by fixed joints.
            var rb = body.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.isKinematic = true;
            var plates = new ShrRotatingMultiTargetChild[3];
            for (int i = 0; i < 3; i++)
            {
                // The plates sit 0.3 m above the body's origin, at x = -0.4, 0 and 0.4.
                GameObject plate = Point("Plate" + i, new Vector3(-0.4f + 0.4f * i, 0.3f, 0f), body.transform);
                plate.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.02f);
                var plateBody = plate.AddComponent<Rigidbody>();
                plateBody.useGravity = false;
                plate.AddComponent<FixedJoint>().connectedBody = rb;
                plates[i] = plate.AddComponent<ShrRotatingMultiTargetChild>();
                // FixedJointSettings is a non-public nested type, so it is found and created
                // through reflection and handled as object.
                object joint = System.Activator.CreateInstance(typeof(ShrRotatingMultiTargetChild).GetNestedType("FixedJointSettings", System.Reflection.BindingFlags.NonPublic));
                SetField(plates[i], "_jointSettings", joint);
                SetField(joint, "_rotatingBody", rb);
                SetField(joint, "breakForce", 1f);
                SetField(joint, "massScale", 1f);
                SetField(joint, "connectedMassScale", 1f);
            }
            SetField(rotating, "_targets", plates);
            SetField(rotating, "_rotatingHandle", body.transform);
            SetField(rotating, "_rotatingRB", rb);
            SetField(rotating, "buzzardSO", Buzzer());
            SetField(rotating, "waitTime", 0.5f);
            SetField(rotating, "returnTime", 0.5f);
        }

        private static void IpscArray(TargetShootRange target)
        {
            IPSCArrayTarget array = target.gameObject.AddComponent<IPSCArrayTarget>();
            var children = new IPSCArrayChild[3];
            for (int i = 0; i < 3; i++)
            {
                // Three 0.3 m plates at x = -0.4, 0 and 0.4, leaving 0.1 m gaps.
                GameObject plate = Plate(target.transform, "Ipsc" + i, -0.4f + 0.4f * i, 0.3f);
                children[i] = plate.AddComponent<IPSCArrayChild>();
                SetField(children[i], "handle", plate.transform.parent);
                SetField(children[i], "rotationTime", 0.3f);
                SetField(children[i], "idleRotation", new Vector3(0f, 0f, 90f));
                SetField(children[i], "canBeHit", true);
            }
            SetField(array, "children", children);
            SetField(array, "buzzardSfx", Buzzer());
        }
    }
}
