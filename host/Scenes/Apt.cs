// Scene 4 AptDrill: a shelf of eight appearing targets in front of the camera, with the drill's presets.
using AlraDor.Normetix;
using AlraDor.Normetix.AppearingTargets;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Fills the AptDrill scene through DrillScene, whose callback receives the manager, the
        /// configuration manager and the presets as d.
        /// </summary>
        private static void BuildAptDrill()
        {
            DrillScene<AptManager>(d =>
            {
                var shelf = new GameObject("Shelf");
                var targets = new AptTarget[8];
                for (int i = 0; i < targets.Length; i++)
                {
                    // Targets sit 0.6 apart along x from -2.1 to 2.1: i = 0 gives -2.1, and i = 7
                    // gives -2.1 + 4.2 = 2.1, so the row is centred on the shelf.
                    GameObject go = Point("AptTarget" + i, new Vector3(-2.1f + 0.6f * i, 0f, 0f), shelf.transform);
                    // Each collider is 0.4 wide, leaving 0.2 between neighbouring targets.
                    go.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.6f, 0.1f);
                    targets[i] = go.AddComponent<AptTarget>();
                    // The three look objects carry the target's field names, with the leading
                    // underscore stripped for the object name.
                    foreach (string part in new[] { "_activeTarget", "_inactiveTarget", "_notHitTarget" })
                    {
                        GameObject look = Point(part.TrimStart('_'), Vector3.zero, go.transform);
                        // Only the inactive look starts shown.
                        look.SetActive(part == "_inactiveTarget");
                        SetField(targets[i], part, look);
                    }
                }
                // The shelf starts at z = 7, between the closest (z = 4) and furthest (z = 12)
                // positions set below.
                shelf.transform.position = new Vector3(0f, 1.5f, 7f);
                AptShelf aptShelf = shelf.AddComponent<AptShelf>();
                SetField(aptShelf, "_shelfTargets", targets);
                aptShelf.cameraLookAt = shelf;
                // The manager reaches the shelf and its eight targets through this one field.
                SetField(d.Manager, "shelf", aptShelf);
                ((Transform)GetField(d.Manager, "shelfClosestPosition")).position = new Vector3(0f, 1.5f, 4f);
                ((Transform)GetField(d.Manager, "shelfFurthestPosition")).position = new Vector3(0f, 1.5f, 12f);
                SetField(d.Manager, "usePreviewTarget", false);
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                SetField(d.Manager, "penalties", Penalty.ShotMissed);

                // A two-step canvas-group feedback: the first step fades to alpha 0, and the
                // second keeps the feedback's default values.
                var dip = new GameObject("SettingsDip").AddComponent<MMF_Player>();
                dip.FeedbacksList.Add(new MMF_CanvasGroup { ToDestinationAlpha = 0f });
                dip.FeedbacksList.Add(new MMF_CanvasGroup());
                SetField(d.Config, "settingsDipFeedback", dip);

                // Arguments are normDelay, shelfDistance and targetLimiter: Easy 0.5, 0.2, 3;
                // Normal 0, 0.4, 5; Expert 0, 0.8, 8.
                AptPreset(d.Preset<AptManager.AptGameConfig>(DrillDifficulty.Easy), 0.5f, 0.2f, 3);
                AptPreset(d.Preset<AptManager.AptGameConfig>(DrillDifficulty.Normal), 0f, 0.4f, 5);
                AptPreset(d.Preset<AptManager.AptGameConfig>(DrillDifficulty.Expert), 0f, 0.8f, 8);
            });
        }

        private static void AptPreset(AptManager.AptGameConfig c, float delay, float distance, int limit)
        {
            c.normDelay = delay;
            c.shelfDistance = distance;
            c.targetLimiter = limit;
            // The same for every difficulty, so only the three arguments tell the presets apart.
            c.mltDeactivateAfterTime100ms = 2f;
        }
    }
}
