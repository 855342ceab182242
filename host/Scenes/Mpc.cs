// Scene 8 MpcDrill (two-player competition): a configuration view of the preview target and one lane per
// player, each seen by its own camera on its half of the screen; the drill's presets.
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        private static void BuildMpcDrill()
        {
            DrillScene<MpcManager>(d =>
            {
                NoPreviewYet(d.Manager);
                d.Camera.transform.position = new Vector3(0f, 1.5f, -5f);
                // Turned to face the cameras, so the preview's local -z distance lies ahead of them.
                var preview = (Transform)GetField(d.Manager, "previewTargetSpawnPosition");
                preview.position = new Vector3(0f, 1.5f, 0f);
                preview.rotation = Quaternion.Euler(0f, 180f, 0f);
                d.Manager.TargetPrefabs.Add(Prefab("Mpc/MpcTarget", MpcTargetPrefab));
                SetField(d.Manager, "configurationCamera", MpcCamera("ConfigurationCamera", 0f, new Rect(0f, 0f, 1f, 1f)));
                SetField(d.Manager, "player1Camera", MpcCamera("Player1Camera", -20f, new Rect(0f, 0f, 0.5f, 1f)));
                SetField(d.Manager, "player2Camera", MpcCamera("Player2Camera", 20f, new Rect(0.5f, 0f, 0.5f, 1f)));
                SetField(d.Manager, "player1SpawnLine", Point("Player1SpawnLine", new Vector3(-20f, 1.5f, 0f)).transform);
                SetField(d.Manager, "player2SpawnLine", Point("Player2SpawnLine", new Vector3(20f, 1.5f, 0f)).transform);
                SetField(d.Manager, "multiCameraGame", true);
                SetField(d.Manager, "useScoreboard", false);
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                // The view inspects each player's shots itself.
                d.SelectAllShots(false);
                d.NoAverageHit();

                MpcPreset(d.Preset<MpcManager.MpcConfigurationData>(DrillDifficulty.Easy), 3f, 5);
                MpcPreset(d.Preset<MpcManager.MpcConfigurationData>(DrillDifficulty.Normal), 6f, 10);
                MpcPreset(d.Preset<MpcManager.MpcConfigurationData>(DrillDifficulty.Expert), 10f, 20);
            });
        }

        private static void MpcPreset(MpcManager.MpcConfigurationData c, float distance, int shots)
        {
            c.targetDistance = distance;
            c.numberOfShoots = shots;
            c.player2CalibrationIndex = 1;
        }

        private static Camera MpcCamera(string name, float x, Rect rect)
        {
            Camera camera = Point(name, new Vector3(x, 1.5f, -5f)).AddComponent<Camera>();
            camera.rect = rect;
            return camera;
        }

        // A plate of 0.6 m: 5 points anywhere, 10 in its centre.
        private static MpcTarget MpcTargetPrefab()
        {
            var go = new GameObject("MpcTarget");
            MpcTarget target = go.AddComponent<MpcTarget>();
            foreach (var (points, size, z) in new[] { (5, 0.6f, 0f), (10, 0.2f, -0.01f) })
            {
                GameObject zone = Point("Points" + points, new Vector3(0f, 0f, z), go.transform);
                zone.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.01f);
                zone.AddComponent<MpcPointsArea>().points = points;
            }
            return target;
        }
    }
}
