// Scenes 13 and 14 CqbArena1/2: a start position and two sectors of static targets before the camera, the
// camera rig's blends, arena settings and presets; arena 2 holds a no-shoot target in its first sector.
using System.Collections.Generic;
using AlraDor;
using AlraDor.Normetix;
using Cinemachine;
using UnityEngine;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Both arenas share one builder; the number picks the arena-specific targets and is stored
        /// as cqbArenaNumber.
        /// </summary>
        private static void BuildCqbArena1() => BuildCqbArena(1);

        private static void BuildCqbArena2() => BuildCqbArena(2);

        private static void BuildCqbArena(int arena)
        {
            // The rig comes first, so the drill scene takes it as the manager's camera controller.
            var settings = ScriptableObject.CreateInstance<CqbArenaSettingsSO>();
            // Three sectors, matching the three sectors and the three camera blends built below.
            settings.sectorCount = 3;
            var rig = new GameObject("CameraRig");
            // Kept inactive until the whole drill scene is wired, then switched on inside the
            // callback.
            rig.SetActive(false);
            var vcam = new GameObject("MasterCamera").AddComponent<CinemachineVirtualCamera>();
            // The master virtual camera gets a tracked dolly body, which the config keeps as
            // masterDolly.
            var config = new TransitionArenaConfigurableData { masterCamera = vcam, masterDolly = vcam.AddCinemachineComponent<CinemachineTrackedDolly>() };
            for (int i = 0; i < 3; i++)
            {
                var path = new GameObject("CameraPath" + i).AddComponent<CinemachineSmoothPath>();
                // Path i runs one unit along z, from (0, 1.5, i) to (0, 1.5, i + 1), so path 2
                // ends at z = 3.
                path.m_Waypoints = new[] { new CinemachineSmoothPath.Waypoint { position = new Vector3(0f, 1.5f, i) }, new CinemachineSmoothPath.Waypoint { position = new Vector3(0f, 1.5f, i + 1f) } };
                var cart = new GameObject("AimCart" + i).AddComponent<CinemachineDollyCart>();
                cart.m_Path = path;
                // The same path serves as both camera path and aim path, with the aim cart riding
                // it; every blend uses a duration of 0.3.
                config.blends.Add(new CqbCameraBlend { cameraPath = path, aimPath = path, aimPointCart = cart, blendDuration = 0.3f });
            }
            var transitions = rig.AddComponent<CqbTransitionController>();
            transitions._config = config;
            SetField(rig.GetComponent<CqbSplineCamController>(), "camAimController", rig.GetComponent<CqbCamAimController>());
            Wire(rig.GetComponent<CqbDynamicCameraBlendController>(), new List<Component>());

            DrillScene<CqbManager>(d =>
            {
                var sectors = new List<CqbSector>();
                for (int s = 0; s < 3; s++)
                {
                    var go = new GameObject("Sector" + s);
                    // Inactive while its fields are set; all sectors are activated together after
                    // the rig.
                    go.SetActive(false);
                    CqbSector sector = go.AddComponent<CqbSector>();
                    // Sector numbers run from 0 to 2 in list order.
                    sector._sectorNumber = s;
                    sector.sectorActivatedTargets = new List<CqbTargetBase>();
                    var targets = new List<CqbTargetBase>();
                    // The s > 0 test leaves sector 0 empty. Sector 1 gets targets at x = -2 and
                    // -1, and sector 2 at x = 1 and 2, all at height 1.5 and z = 8.
                    for (int t = 0; s > 0 && t < 2; t++) targets.Add(CqbTarget(go.transform, new Vector3(s == 1 ? -2f + t : 1f + t, 1.5f, 8f), false));
                    // Only arena 2 adds the no-shoot target, placed low at height 0.5 and centred
                    // at x = 0 in sector 1.
                    if (arena == 2 && s == 1) targets.Add(CqbTarget(go.transform, new Vector3(0f, 0.5f, 8f), true));
                    // The targets go into alwaysActivate, while sectorActivatedTargets stays an
                    // empty list.
                    SetField(sector, "alwaysActivate", targets);
                    Wire(sector, new List<Component>());
                    sectors.Add(sector);
                }

                SetField(d.Manager, "settings", settings);
                SetField(d.Manager, "sectors", sectors);
                SetField(d.Manager, "cqbArenaNumber", arena);
                SetField(d.Manager, "usePreviewTarget", false);
                SetField(d.Manager, "hasStartDelay", true);
                SetField(d.Manager, "startDelay", 1f);
                d.SelectAllShots(true);
                d.NoAverageHit();
                // The rig goes live before the sectors, and both only after every manager field is
                // set.
                rig.SetActive(true);
                foreach (CqbSector sector in sectors) sector.gameObject.SetActive(true);

                // Only endurance is set per preset: one hit on Easy and Normal, two on Expert.
                d.Preset<CqbConfigurationData>(DrillDifficulty.Easy).targetEndurance = 1;
                d.Preset<CqbConfigurationData>(DrillDifficulty.Normal).targetEndurance = 1;
                d.Preset<CqbConfigurationData>(DrillDifficulty.Expert).targetEndurance = 2;
            });
        }

        /// <summary>
        /// Builds one static target under the given sector, with a Shoot point and a NoShoot point
        /// as child looks.
        /// </summary>
        private static CqbTargetBase CqbTarget(Transform sector, Vector3 position, bool noShoot)
        {
            var go = new GameObject(noShoot ? "NoShootTarget" : "CqbTarget");
            // Assigning transform.position after parenting sets world coordinates, so the target
            // lands at the given position whatever the sector's transform.
            go.transform.SetParent(sector, false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.8f, 0.1f);
            var target = go.AddComponent<CqbStaticTarget>();
            var look = Point("Shoot", Vector3.zero, go.transform);
            // A single target setting whose shootTargets is the Shoot point.
            SetField(target, "targetSettings", new List<CqbTargetBase.NormalTargetSettings> { new CqbTargetBase.NormalTargetSettings { shootTargets = look } });
            SetField(target, "noShootTargetVisual", Point("NoShoot", Vector3.zero, go.transform));
            // The flag decides which role the target plays, while both looks are always created.
            SetField(target, "isNoShootTarget", noShoot);
            Wire(target, new List<Component>());
            return target;
        }
    }
}
