// Scene 5 SelDrill: a 6 x 3 m grid of 0.5 m cells in front of the camera, four target kinds, the sample shown above it, the drill's presets.
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        private static void BuildSelDrill()
        {
            DrillScene<SelManager>(d =>
            {
                ((Transform)GetField(d.Manager, "spawnLine")).position = new Vector3(0f, 0f, 8f);
                ((Transform)GetField(d.Manager, "targetShowContainer")).position = new Vector3(0f, 3.8f, 8f);
                ((Transform)GetField(d.Analysis, "previewTargetSpawnPos")).position = new Vector3(0f, 1.5f, 4f);
                SetField(d.Manager, "_spawnThresholdsX", new Vector2Int(-3, 3));
                SetField(d.Manager, "_spawnThresholdsY", new Vector2Int(0, 3));
                // The manager shows no preview target, yet the analysis preview spawn point is
                // still placed 4 m ahead at y = 1.5.
                SetField(d.Manager, "usePreviewTarget", false);
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                var settings = (SelSettingsSO)GetField(d.Manager, "settings");
                // The settings asset is filled in place. A foreach variable is fresh on every
                // pass, so each lambda captures its own kind and the four prefabs get different
                // names.
                foreach (string kind in new[] { "Circle", "Square", "Triangle", "Star" })
                {
                    settings.Targets.Add(Prefab("Sel/" + kind, () => SelTargetPrefab(kind)));
                }
                // Harder presets add waves (3, 5, 8), targets (6, 10, 15) and variety (2, 3, 4);
                // only Easy scales targets up, by 1.5.
                SelPreset(d.Preset<SelConfigurationData>(DrillDifficulty.Easy), 3, 6, 2, 1.5f);
                SelPreset(d.Preset<SelConfigurationData>(DrillDifficulty.Normal), 5, 10, 3, 1f);
                SelPreset(d.Preset<SelConfigurationData>(DrillDifficulty.Expert), 8, 15, 4, 1f);
            });
        }

        private static void SelPreset(SelConfigurationData c, int waves, int targets, int variety, float scale)
        {
            c._waveCount = waves;
            c._targetCount = targets;
            c._targetVariety = variety;
            c._targetScale = scale;
            c.enablePenalties = true;
        }

        // A 0.3 m target of one kind (the kinds differ by name only; art is blank).
        private static GameObject SelTargetPrefab(string kind)
        {
            var go = new GameObject("Sel" + kind);
            // Only a collider and the SelTarget are added, with no renderer, so the name (such as
            // SelCircle) is all that tells the kinds apart.
            go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.05f);
            go.AddComponent<SelTarget>();
            return go;
        }
    }
}
