// Scene 7 RrtDrill (rail riding targets): three rails across the camera's view, two barriers per rail, the drill's presets.
using System.Collections.Generic;
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Builds scene 7. The drill scene is filled with the rail manager, three rails with their
        /// barriers, timing and penalty settings, the analysis camera anchors and three presets.
        /// </summary>
        private static void BuildRrtDrill()
        {
            DrillScene<RrtManager>(d =>
            {
                NoPreviewYet(d.Manager);
                ((Transform)GetField(d.Manager, "previewTargetSpawnPosition")).position = new Vector3(0f, 1.2f, 6f);
                d.Manager.TargetPrefabs.Add(Prefab("Rrt/RrtTarget", RrtTargetPrefab));
                // The read-only config collects the rails and their barriers.
                var config = (RrtManager.RrtReadOnlyConfig)GetField(d.Manager, "readOnlyConfig");
                for (int i = 0; i < 3; i++)
                {
                    // The rails sit at heights 0.4, 1.5 and 2.6 m, 8 m ahead. Each runs 7 m, from
                    // x = -3.5 to x = 3.5.
                    float y = 0.4f + 1.1f * i;
                    RrtRail rail = new GameObject("Rail" + (i + 1)).AddComponent<RrtRail>();
                    rail.transform.position = new Vector3(0f, y, 8f);
                    SetField(rail, "railStart", Point("RailStart", new Vector3(-3.5f, y, 8f)));
                    SetField(rail, "railEnd", Point("RailEnd", new Vector3(3.5f, y, 8f)));
                    config.rails.Add(rail);
                    // Each rail's barriers are grouped under its index: first a 1 m light barrier,
                    // then a 3 m heavy one.
                    var barriers = new RrtManager.RrtRailBarriers { railIndex = i };
                    barriers.Barriers.Add(RrtBarrier("LightBarrier" + (i + 1), y, 1f));
                    barriers.Barriers.Add(RrtBarrier("HeavyBarrier" + (i + 1), y, 3f));
                    config.barriers.Add(barriers);
                }
                // The drill starts after a 1-second delay, and only missed shots are penalised.
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                SetField(d.Manager, "penalties", Penalty.ShotMissed);

                ((Transform)GetField(d.Analysis, "previewTargetSpawnPos")).position = new Vector3(0f, 1.2f, 5f);
                // The analysis camera stands at 1.5 m height, 2 m ahead, and looks level at a
                // point 5 m ahead.
                SetField(d.Analysis, "defCameraFollow", Point("AnalysisCamPosition", new Vector3(0f, 1.5f, 2f)));
                SetField(d.Analysis, "defCameraLookAt", Point("AnalysisCamLookAt", new Vector3(0f, 1.5f, 5f)));

                // Easy uses endurance 1, 3 targets per rail and velocity 1 on rails 1 and 2.
                // Normal raises this to 5 targets at 1.5 and adds rail 3. Expert uses endurance 2,
                // 7 targets per rail and velocity 2.
                RrtPreset(d.Preset<RrtManager.RrtConfigurableConfig>(DrillDifficulty.Easy), 1, 3, 1f, false);
                RrtPreset(d.Preset<RrtManager.RrtConfigurableConfig>(DrillDifficulty.Normal), 1, 5, 1.5f, true);
                RrtPreset(d.Preset<RrtManager.RrtConfigurableConfig>(DrillDifficulty.Expert), 2, 7, 2f, true);
            });
        }

        private static void RrtPreset(RrtManager.RrtConfigurableConfig c, int endurance, int perRail, float velocity, bool rail3)
        {
            c.targetEndurance = endurance;
            c.targetPerRail = perRail;
            c.targetVelocity = velocity;
            // Rails 1 and 2 are active in every preset; only rail 3 depends on the preset.
            c.rail1Active = c.rail2Active = true;
            c.rail3Active = rail3;
        }

        // A wall of that width hiding the middle of a rail, off until the barrier setting shows it.
        private static GameObject RrtBarrier(string name, float y, float width)
        {
            // Each barrier is 0.8 m tall and centred 0.3 m above its rail, so it spans from 0.1 m
            // below the rail to 0.7 m above. It stands 0.5 m in front of the rail, at z = 7.5.
            GameObject go = Point(name, new Vector3(0f, y + 0.3f, 7.5f));
            go.AddComponent<BoxCollider>().size = new Vector3(width, 0.8f, 0.1f);
            go.SetActive(false);
            return go;
        }

        // A plate on a stand: the anchor at its foot tips it over, the camera anchors sit in front.
        private static RrtTarget RrtTargetPrefab()
        {
            var go = new GameObject("RrtTarget");
            RrtTarget target = go.AddComponent<RrtTarget>();
            target.anchor = Point("Anchor", Vector3.zero, go.transform);
            target.anchor.transform.rotation = Quaternion.Euler(180f, 0f, 180f);
            // The plate is a child of the anchor, so turning the anchor carries the plate with it.
            target.visualBody = Point("Plate", new Vector3(0f, 0.35f, 0f), target.anchor.transform);
            target.visualBody.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.6f, 0.05f);
            target.visualBody.AddComponent<MeshRenderer>();
            // The camera anchors hang off the root, not the anchor, so they stay in place when the
            // plate tips. The follow point is 2 m in front of the plate, at the plate's height.
            target.vCamLookAt = Point("vCamLookAt", new Vector3(0f, 0.35f, 0f), go.transform);
            target.vCamFollow = Point("vCamFollow", new Vector3(0f, 0.35f, -2f), go.transform);
            return target;
        }
    }
}
