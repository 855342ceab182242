// Scene 9 SpsDrill: one scoring target in front of the camera, with the drill's presets.
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        private static void BuildSpsDrill()
        {
            DrillScene<SpsManager>(d =>
            {
                SetField(d.Manager, "hasPointsScoreBoard", true);
                SetField(d.Manager, "hasTimeScoreBoard", false);
                d.SelectAllShots(true);
                ((Transform)GetField(d.Manager, "previewTargetSpawnPosition")).position = new Vector3(0f, 1.5f, 8f);
                d.Manager.TargetPrefabs.Add(Prefab("Sps/SpsTarget", SpsTargetPrefab));
                // Easy allows 5 s at distance 0, Normal 3 s at 3, and Expert 2 s at 6, so time
                // shrinks and distance grows as difficulty rises.
                SpsPreset(d.Preset<SpsManager.SpsConfigurationData>(DrillDifficulty.Easy), 5f, 0f);
                SpsPreset(d.Preset<SpsManager.SpsConfigurationData>(DrillDifficulty.Normal), 3f, 3f);
                SpsPreset(d.Preset<SpsManager.SpsConfigurationData>(DrillDifficulty.Expert), 2f, 6f);
            });
        }

        private static void SpsPreset(SpsManager.SpsConfigurationData c, float time, float distance)
        {
            c.time = time;
            c.distance = distance;
        }

        // A plate of 0.6 m: 5 points anywhere, 10 in its centre.
        private static SpsTarget SpsTargetPrefab()
        {
            var go = new GameObject("SpsTarget");
            go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.05f);
            SpsTarget target = go.AddComponent<SpsTarget>();
            // The plate's collider spans z -0.025 to 0.025. The 5-point zone (-0.035 to -0.025)
            // and the 10-point zone (-0.045 to -0.035) stack in front of it, so a shot at the
            // centre meets the 10-point zone first.
            PointsZone<SpsDrillPoints>(go.transform, 5, 0.6f, -0.03f);
            PointsZone<SpsDrillPoints>(go.transform, 10, 0.2f, -0.04f);
            return target;
        }

        // A hittable scoring zone of that width, just in front of its target.
        private static T PointsZone<T>(Transform target, int points, float size, float z) where T : PointsHittable
        {
            // The zone is named from its points, such as Points10, so two zones of equal value on
            // one target would share a name.
            GameObject go = Point("Points" + points, new Vector3(0f, 0f, z), target);
            go.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.01f);
            T zone = go.AddComponent<T>();
            // The fields points and canBeHit are set by name on T, whereas RingTarget sets _points
            // on TargetPoints.
            SetField(zone, "points", points);
            SetField(zone, "canBeHit", true);
            return zone;
        }
    }
}
