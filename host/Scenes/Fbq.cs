// Scene 15 FbqDrill: a two-stage course (3 and 7 yards, 25 shots each: the 50 the course is scored on), its target
// prefabs and spawn heights.
using System.Collections.Generic;
using System.Reflection;
using AlraDor.Normetix;
using Febucci.UI;
using MoreMountains.Feedbacks;
using TMPro;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Fills the FbqDrill scene: a tagged target camera, the two-stage course, a silent start
        /// and end sound, spawn heights, target prefabs and typewriter text effects.
        /// </summary>
        private static void BuildFbqDrill()
        {
            DrillScene<FbqManager>(d =>
            {
                // Tagged TargetCamera and placed where the drill's main camera stands.
                var targetCamera = new GameObject("TargetCamera") { tag = "TargetCamera" };
                targetCamera.transform.position = d.Camera.transform.position;
                targetCamera.AddComponent<Camera>();
                FbqStageHandler stages = d.Manager.stageHandler;
                var course = new List<FbqStageConfig>();
                foreach (int n in new[] { 1, 2 })
                {
                    // Stage 1 is at distance 3 and stage 2 at 7, each with one substage of 25
                    // shots in a time of 30.
                    var stage = new FbqStageConfig { StageNumber = n, distance = n == 1 ? 3f : 7f };
                    stage.substages.Add(new FbqStageConfig.SubStage { stageNumber = n, substageNumber = 1, description = "Fire 25 shots.", time = 30f, shots = 25 });
                    course.Add(stage);
                }
                // Replaces the stage handler's course with these two stages.
                SetField(stages, "stages", course);
                SetField(stages, "startEndSound", SilentSound());
                // The spawn-heights field is private, so it is found by reflection and filled with
                // a ScriptableObject created from the field's own declared type; this code never
                // names that type.
                FieldInfo heights = typeof(FbqStageHandler).GetField("spawnHeightsSO", BindingFlags.Instance | BindingFlags.NonPublic);
                var heightsSO = ScriptableObject.CreateInstance(heights.FieldType);
                // Two heights, both 1.5.
                SetField(heightsSO, "worldHeight", new List<float> { 1.5f, 1.5f });
                heights.SetValue(stages, heightsSO);

                // Two prefabs from the same builder, registered under separate paths, so both are
                // identical FbqTargets.
                SetField(d.Manager, "targetPrefabs", new List<FbqTarget> { Prefab("Drill/FbqTarget", FbqTargetPrefab), Prefab("Drill/FbqTargetPlain", FbqTargetPrefab) });
                ((Transform)GetField(d.Manager, "previewTargetSpawnPosition")).position = new Vector3(0f, 1.5f, 8f);
                // Difficulty presets are switched off for this drill, so no Preset calls appear
                // here.
                SetField(d.Manager, "useDrillDifficulty", false);
                // The drill starts with its shooting state off.
                SetField(d.Manager, "startingShootingState", false);
                // The true argument reaches texts on inactive objects too, so every text in the
                // game UI gets a typewriter.
                foreach (TMP_Text text in d.GameUI.GetComponentsInChildren<TMP_Text>(true)) text.gameObject.AddComponent<TypewriterByCharacter>();
            });
        }

        private static FbqTarget FbqTargetPrefab()
        {
            var go = new GameObject("FbqTarget");
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
            var target = go.AddComponent<FbqTarget>();
            Impactable<FbqImpactableSurface>(go);
            // The target rotates its own root transform.
            SetField(target, "rotatingBody", go.transform);
            // Two empty feedback players on the same object, one for activation and one for
            // deactivation.
            SetField(target, "activateFeedback", go.AddComponent<MMF_Player>());
            SetField(target, "deactivateFeedback", go.AddComponent<MMF_Player>());
            return target;
        }
    }
}
