// Scene 11 CasDrill: twenty spawn points in a grid before the camera, the target prefab and the drill's presets.
using System.Collections.Generic;
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Fills the CasDrill scene: spawn points, a single target prefab, the preview position,
        /// start delay, missed-shot penalty and three presets.
        /// </summary>
        private static void BuildCasDrill()
        {
            DrillScene<CasManager>(d =>
            {
                var points = new List<Transform>();
                for (int i = 0; i < 20; i++)
                {
                    var point = new GameObject("SpawnPoint" + i);
                    // Five columns and four rows, using integer division: x = -4 + 2·(i % 5) spans
                    // -4 to 4, and y = 0.2 + (i / 5) spans 0.2 to 3.2. For example, i = 7 lands at
                    // (0, 1.2, 10).
                    point.transform.position = new Vector3(-4f + 2f * (i % 5), 0.2f + 1f * (i / 5), 10f);
                    points.Add(point.transform);
                }
                // CasManager draws its targets from these twenty points.
                SetField(d.Manager, "spawnPoints", points);
                // The list holds one prefab, so config.targetIndex must be 0 for CasManager's
                // targetPrefabs lookup.
                SetField(d.Manager, "targetPrefabs", new List<CasTarget> { Prefab("Drill/CasTarget", CasTargetPrefab) });
                ((Transform)GetField(d.Manager, "previewTargetSpawnPosition")).position = new Vector3(0f, 1.5f, 6f);
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                SetField(d.Manager, "penalties", Penalty.ShotMissed);
                d.SelectAllShots(true);
                d.NoAverageHit();

                // Arguments are count, scale and endurance; Expert's ten targets take half of the
                // twenty points, and each needs two hits.
                CasPreset(d.Preset<CasManager.CasConfigurationData>(DrillDifficulty.Easy), 3, 1.2f, 1);
                CasPreset(d.Preset<CasManager.CasConfigurationData>(DrillDifficulty.Normal), 6, 1f, 1);
                CasPreset(d.Preset<CasManager.CasConfigurationData>(DrillDifficulty.Expert), 10, 0.7f, 2);
            });
        }

        private static CasTarget CasTargetPrefab()
        {
            var go = new GameObject("CasTarget");
            // A 0.6 by 0.9 collider at scale 1; CasManager multiplies each instance's scale by
            // targetScale.
            go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.9f, 0.1f);
            return go.AddComponent<CasTarget>();
        }

        private static void CasPreset(CasManager.CasConfigurationData c, int count, float scale, int endurance)
        {
            c.targetCount = count;
            c.targetScale = scale;
            c.targetEndurance = endurance;
        }
    }
}
