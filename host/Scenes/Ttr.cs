// Scene TtrDrill (no build index; opened by name): a thrower line below the view, a destruction area under it, the drill's presets.
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        private static void BuildTtrDrill()
        {
            DrillScene<TtrManager>(d =>
            {
                // The spawn line sits 1 m below the origin and 10 m ahead, stretched to 6 m along
                // x.
                var line = (Transform)GetField(d.Manager, "spawnLine");
                line.position = new Vector3(0f, -1f, 10f);
                line.localScale = new Vector3(6f, 1f, 1f);
                SetField(d.Manager, "randomizedForce", new Vector2(7f, 8f));
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                d.NoAverageHit();
                ((Transform)GetField(d.Manager, "previewTargetSpawnPosition")).position = new Vector3(0f, 1.5f, 10f);
                d.Manager.TargetPrefabs.Add(Prefab("Ttr/TtrTarget", TtrTargetPrefab));

                var area = new GameObject("TtrDestructionArea");
                // The trigger box spans x -20 to 20, y -3.5 to -2.5 and z 5 to 15, 2 m under the
                // spawn line. As a trigger it reports objects entering it instead of stopping
                // them.
                area.transform.position = new Vector3(0f, -3f, 10f);
                var box = area.AddComponent<BoxCollider>();
                box.size = new Vector3(40f, 1f, 10f);
                box.isTrigger = true;
                area.AddComponent<TtrDestructionArea>();

                // Harder presets raise the target count (8, 12, 20) and the maximum horizontal
                // force (1, 2, 3), and shorten the spawn delay (2, 1.5, 1).
                TtrPreset(d.Preset<TtrManager.TtrConfigurableData>(DrillDifficulty.Easy), 8, 2f, 1f);
                TtrPreset(d.Preset<TtrManager.TtrConfigurableData>(DrillDifficulty.Normal), 12, 1.5f, 2f);
                TtrPreset(d.Preset<TtrManager.TtrConfigurableData>(DrillDifficulty.Expert), 20, 1f, 3f);
            });
        }

        private static void TtrPreset(TtrManager.TtrConfigurableData c, int count, float delay, float horizontal)
        {
            c.targetCount = count;
            c.spawnDelay = delay;
            c.maxHorizontalForce = horizontal;
        }

        // A clay disc of 0.3 m with the analysis camera's anchors in front of it.
        private static TtrTarget TtrTargetPrefab()
        {
            var go = new GameObject("TtrTarget");
            go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            // The Rigidbody keeps Unity's default gravity, unlike the gravity-free plates of the
            // shooting range.
            go.AddComponent<Rigidbody>();
            TtrTarget target = go.AddComponent<TtrTarget>();
            target.lookAt = Point("LookAt", Vector3.zero, go.transform);
            // The follow anchor is 2 m in front of the target on the camera's side, and the
            // look-at anchor is its centre; the collider is a 0.3 m cube.
            target.follow = Point("Follow", new Vector3(0f, 0f, -2f), go.transform);
            return target;
        }
    }
}
