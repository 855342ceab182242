// Scene 6 RtmDrill (floating targets): four borders around the area the camera sees, the drill's presets.
using AlraDor.Normetix;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// The camera sits 8 m behind the z = 0 plane at y = 1.5, and the four borders frame that
        /// plane. x runs from -4 to 4 (8 m) and y from -0.5 to 3.5 (4 m), centred on the camera's
        /// height.
        /// </summary>
        private static void BuildRtmDrill()
        {
            DrillScene<RtmManager>(d =>
            {
                // Targets float at z = 0, eight metres ahead of the camera.
                d.Camera.transform.position = new Vector3(0f, 1.5f, -8f);
                NoPreviewYet(d.Manager);
                ((Transform)GetField(d.Manager, "previewTargetSpawnPosition")).position = new Vector3(0f, 1.5f, 0f);
                d.Manager.TargetPrefabs.Add(Prefab("Rtm/RtmTarget", RtmTargetPrefab));
                SetField(d.Manager, "leftBorder", RtmBorderAt("LeftBorder", RtmBorder.BorderPosition.Left, new Vector3(-4f, 1.5f, 0f)));
                SetField(d.Manager, "rightBorder", RtmBorderAt("RightBorder", RtmBorder.BorderPosition.Right, new Vector3(4f, 1.5f, 0f)));
                SetField(d.Manager, "topBorder", RtmBorderAt("TopBorder", RtmBorder.BorderPosition.Top, new Vector3(0f, 3.5f, 0f)));
                SetField(d.Manager, "bottomBorder", RtmBorderAt("BottomBorder", RtmBorder.BorderPosition.Bottom, new Vector3(0f, -0.5f, 0f)));
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                SetField(d.Manager, "penalties", Penalty.ShotMissed);

                // The analysis camera's defaults repeat the player's view: it stands at (0, 1.5,
                // -8) and looks at (0, 1.5, 0), the centre of the target plane.
                SetField(d.Analysis, "targetSpawnPosition", Point("AnalysisTargetPosition", new Vector3(0f, 1.5f, 0f)));
                SetField(d.Analysis, "defaultCamPos", Point("AnalysisCamPosition", new Vector3(0f, 1.5f, -8f)));
                SetField(d.Analysis, "defaultCamPosLookAt", Point("AnalysisCamLookAt", new Vector3(0f, 1.5f, 0f)));

                // Harder presets raise all three values: 3, 6, then 10 targets; 1, 1, then 2 hits
                // each; and speeds of 0.3, 0.5, then 0.8.
                RtmPreset(d.Preset<RtmConfig>(DrillDifficulty.Easy), 3, 1, 0.3f);
                RtmPreset(d.Preset<RtmConfig>(DrillDifficulty.Normal), 6, 1, 0.5f);
                RtmPreset(d.Preset<RtmConfig>(DrillDifficulty.Expert), 10, 2, 0.8f);
            });
        }

        /// <summary>
        /// Every preset is a MultiTarget drill with moving targets; only the count, the hits and
        /// the speed differ.
        /// </summary>
        private static void RtmPreset(RtmConfig c, int count, int hits, float velocity)
        {
            c.mode = RTMDrillMode.MultiTarget;
            c.spawnTargetCount = count;
            c.hitsRequired = hits;
            c.targetVelocity = velocity;
            c.moveTargets = true;
        }

        private static GameObject RtmBorderAt(string name, RtmBorder.BorderPosition side, Vector3 position)
        {
            GameObject go = Point(name, position);
            // The tag must exist in the project's tag list, or Unity refuses the assignment.
            go.tag = "Border";
            go.AddComponent<RtmBorder>().borderPos = side;
            return go;
        }

        // FillReferences gave the manager's preview slot a target of its own; the scene has none there.
        private static void NoPreviewYet(Component manager)
        {
            // The cast and the .gameObject access need the field to hold a live component; a null
            // field would throw here.
            var stray = (Component)GetField(manager, "previewTargetInstance");
            // Destroy only takes effect at the end of the frame, so the target is switched off
            // first to hide it and stop its scripts at once. Nulling the field afterwards keeps
            // the manager from holding the destroyed object.
            stray.gameObject.SetActive(false);
            Object.Destroy(stray.gameObject);
            SetField(manager, "previewTargetInstance", null);
        }

        // A plate of 0.5 m with the analysis camera's anchors in front of it.
        private static RtmTarget RtmTargetPrefab()
        {
            var go = new GameObject("RtmTarget");
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.05f);
            go.AddComponent<MeshRenderer>();
            RtmTarget target = go.AddComponent<RtmTarget>();
            target.vCamLookAt = Point("vCamLookAt", Vector3.zero, go.transform);
            // The follow anchor sits 3 m in front of the plate, on the camera's side (negative z),
            // while the look-at anchor is the plate's centre.
            target.vCamFollow = Point("vCamFollow", new Vector3(0f, 0f, -3f), go.transform);
            return target;
        }
    }
}
