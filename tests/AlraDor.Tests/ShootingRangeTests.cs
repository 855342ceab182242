/*
 * Drives the shooting range scene through a Host. It sets distance, shot limit, target, cover and
 * sway, fires clicks at target parts by world position, and checks the scores, the analysis view,
 * the statistics and how plates rise and fall again. Helpers read the one target in the scene, the
 * manager's rangeIsActive field and child positions by name. StartRange presses start and waits
 * until ShootingHandler.canShoot is set, and every shot assumes that wait has passed. The last
 * test comes in from the calibration scene twice, to check that handlers from a destroyed range
 * manager are gone from a static event.
 */
using System.Linq;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class ShootingRangeTests
    {
        /// <summary>
        /// Single throws unless exactly one target is in the scene, so every helper that uses it
        /// also checks that a target change left just one.
        /// </summary>
        private static TargetShootRange Target => Object.FindObjectsOfType<TargetShootRange>().Single();

        /// <summary>
        /// Reads the manager's rangeIsActive field through Registry.GetField and casts it to bool.
        /// </summary>
        private static bool Active => (bool)Registry.GetField(Object.FindObjectOfType<ShootingRangeManager>(), "rangeIsActive");

        /// <summary>
        /// Returns the world position of the first child transform of the target with that name,
        /// and throws if there is none.
        /// </summary>
        private static Vector3 At(string part) => Target.GetComponentsInChildren<Transform>().First(t => t.name == part).position;

        /// <summary>
        /// Starting flips the button label to Stop at once. Shooting becomes possible only later,
        /// so the method waits up to 2 seconds for canShoot.
        /// </summary>
        private static void StartRange(Host host)
        {
            host.Execute("press startButton");
            Assert.Equal("Stop", Drill.Text("startButtonLabel"));
            Assert.True(host.RunUntil(() => ShootingHandler.canShoot, 2f), "canShoot");
        }

        [Fact]
        public void SessionAtPresetDistanceEndsAtShotLimitWithAnalysisAndStatistics()
        {
            // Statistics are read inside the host and checked again after it is disposed. That
            // confirms both the counters and the saved values picked up exactly this session.
            int played, shots;
            using (var host = Drill.Start(3))
            {
                played = Drill.Stat("SHR_TimesPlayed");
                shots = Drill.Stat("SHR_TotalShots");
                host.Execute("press defaultBTN");
                // From the defaults, one press moves the distance preset index from 0 to 1. The
                // target then stands at -8 plus RangeDistances[1] on z.
                host.Execute("press distanceButton");
                Assert.Equal("Distance: 1", Drill.Text("distanceButtonLabel"));
                // A limit of 5 shots ends the round on the fifth click below.
                host.Execute("type shootInputFld 5");
                Assert.Equal("5", Drill.Widget<TMPro.TMP_InputField>("shootInputFld").text);
                host.Execute("press settingsButton");
                host.Execute("press popupTextToggle");
                host.Execute("press exitButton");
                StartRange(host);
                Assert.Equal(-8f + Registry.RangeDistances[1], Target.transform.position.z, 2);

                // Shots: centre 10, sheet hit, sheet miss, centre 10, centre 10. That gives 5
                // shots, 4 hits, 80.00% and 35 points, so the sheet hit scores 35 − 30 = 5.
                Drill.Click(host, At("Centre"));
                Assert.Equal("10", Drill.Text("ShootingText(Clone)"));
                // A menu opened and closed mid-round leaves the start key off: it starts no second round.
                host.Execute("press settingsButton");
                host.Execute("press exitButton");
                // After the menu is closed mid-round, the start action neither stops nor restarts
                // the round, so canShoot stays set.
                host.Execute("action StartGame");
                Assert.True(ShootingHandler.canShoot);
                Drill.Click(host, At("Sheet") + new Vector3(0.2f, 0.3f, 0f));
                Drill.Click(host, At("Sheet") + new Vector3(2f, 0f, 0f));
                // After the hit and the miss, exactly one impact effect is in the scene.
                Assert.Single(Object.FindObjectsOfType<ImpactEffect>());
                Drill.Click(host, At("Centre"));
                Assert.True(Active);
                // The fifth shot reaches the limit, so the range stops, shooting is switched off
                // and the label goes back to Start.
                Drill.Click(host, At("Centre"));
                Assert.False(Active);
                Assert.False(ShootingHandler.canShoot);
                Assert.Equal("Start", Drill.Text("startButtonLabel"));
                Assert.Equal("5", Drill.Text("totalShootsText"));
                Assert.Equal("4", Drill.Text("numberOfHitsText"));
                Assert.Equal("80.00%", Drill.Text("hitPercentageText"));
                Assert.Equal("35", Drill.Text("totalScoreText"));
                // Once the round ends, the target moves back to its z position of -8 within 3
                // seconds.
                Assert.True(host.RunUntil(() => Target.transform.position.z == -8f, 3f));

                host.Execute("press analysisButton");
                Assert.True(Drill.Shown<ShrAnalysisUIManager>());
                string figures = Drill.Text("generalDataText");
                Assert.Contains("Total shots: 5", figures);
                Assert.Contains("Total misses: 1", figures);
                Assert.Contains("Total points: 35", figures);
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzableHitText"));
                host.Execute("press inspectNextBtn");
                host.Execute("press inspectPrevBtn");
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzableHitText"));
                // Stepping skips the miss: from shot 1, next gives 2, a second next gives 4, and
                // prev from 4 gives 2.
                host.Execute("press inspectNextBtn");
                host.Execute("press inspectNextBtn");
                Assert.Equal("Analyzed shot: 4", Drill.Text("analyzableHitText"));
                host.Execute("press inspectPrevBtn");
                Assert.Equal("Analyzed shot: 2", Drill.Text("analyzableHitText"));
                // Closed while a replay runs: the shots stay as the close left them, the last one highlighted.
                host.Execute("press replayBtn");
                host.Run(0.1f);
                host.Execute("press exit");
                Assert.False(Drill.Shown<ShrAnalysisUIManager>());
                host.Run(1f);
                // Reads the analysis manager's data object and its analyzables list through
                // Registry.GetField. There is one entry per shot, in shot order.
                var marks = (System.Collections.IList)Registry.GetField(Registry.GetField(Object.FindObjectOfType<AnalysisManager>(), "data"), "analyzables");
                Assert.Equal(new[] { false, false, false, false, true }, marks.Cast<AnalyzableObject>().Select(a => a.IsHighlighted));
            }
            Assert.Equal(played + 1, Drill.Stat("SHR_TimesPlayed"));
            Assert.Equal(shots + 5, Drill.Stat("SHR_TotalShots"));
            // Saved() reflects the same new shot total as the live statistic once the host has
            // closed.
            Assert.Equal(shots + 5, Drill.Saved()["SHR_TotalShots"]);
        }

        // Shoots the named parts of the current target; whether the target raises them again in time.
        private static bool ShootAllRaisedAgain<T>(Host host, string[] parts, System.Func<T, bool> up, float seconds) where T : Component
        {
            // Clicks each named part at its world position, one shot per part.
            foreach (string part in parts) Drill.Click(host, At(part));
            // Directly after the clicks, none of the target's parts of type T may be up. Only then
            // does the wait check that every T in the scene comes back up within the given
            // seconds.
            Assert.DoesNotContain(Target.GetComponentsInChildren<T>(), t => up(t));
            return host.RunUntil(() => Object.FindObjectsOfType<T>().All(up), seconds);
        }

        [Fact]
        public void TargetsChangeWithCoverAndSwayAndTheirPlatesRiseAgain()
        {
            using (var host = Drill.Start(3))
            {
                // A distance set by hand gives way to the defaults' first preset.
                host.Execute("hold TargetMovement 1");
                // Holding the movement input for half a second sets the distance label to -1, and
                // restoring defaults puts it back to preset 0.
                host.Run(0.5f);
                host.Execute("hold TargetMovement 0");
                Assert.Equal("Distance: -1", Drill.Text("distanceButtonLabel"));
                host.Execute("press defaultBTN");
                Assert.Equal("Distance: 0", Drill.Text("distanceButtonLabel"));
                host.Execute("press targetChangeButton");
                Assert.StartsWith("StandPlates", Target.name);
                host.Execute("press settingsButton");
                // Cover option 1 adds a single CoverQuarter under the target. Sway option 1 moves
                // the target between 0.05 and 0.5 on x within 0.3 seconds, and setting both back
                // to 0 returns x to 0.
                host.Execute("type targetCoverSelector 1");
                Assert.Single(Target.GetComponentsInChildren<Transform>(), t => t.name == "CoverQuarter(Clone)");
                host.Execute("type targetMovementSelector 1");
                host.Run(0.3f);
                Assert.InRange(Target.transform.position.x, 0.05f, 0.5f);
                host.Execute("type targetMovementSelector 0");
                host.Execute("type targetCoverSelector 0");
                host.Execute("press exitButton");
                host.Run(0.1f);
                Assert.Equal(0f, Target.transform.position.x);

                // Two presses take the shot limit field to -1. The round then keeps running after
                // all the plates below are shot, until the start button stops it at 424.
                host.Execute("press shootButton");
                host.Execute("press shootButton");
                Assert.Equal("-1", Drill.Widget<TMPro.TMP_InputField>("shootInputFld").text);
                StartRange(host);
                // Waits for the target to reach preset 0's distance before shooting, since clicks
                // go to world positions.
                Assert.True(host.RunUntil(() => Target.transform.position.z == -8f + Registry.RangeDistances[0], 2f), "z " + Target.transform.position.z);
                Assert.True(ShootAllRaisedAgain<ShrStandTargetChild>(host, new[] { "Plate0", "Plate1", "Plate2" }, p => p.isActivated, 1f), "ShrStandTargetChild");
                host.Execute("press targetChangeButton");
                Assert.True(ShootAllRaisedAgain<ShrSwitchChild>(host, new[] { "Plate0", "Plate1" }, p => p.IsActivated, 1f), "ShrSwitchChild");
                host.Execute("press targetChangeButton");
                host.Run(0.1f);
                // The rotating plates get 1.5 seconds to come back up, and each plate must hang
                // under RotatingBody.
                Assert.True(ShootAllRaisedAgain<ShrRotatingMultiTargetChild>(host, new[] { "Plate0", "Plate1", "Plate2" }, p => p.isActivated, 1.5f), "ShrRotatingMultiTargetChild");
                Assert.All(Object.FindObjectsOfType<ShrRotatingMultiTargetChild>(), p => Assert.Equal("RotatingBody", p.transform.parent.name));
                host.Execute("press targetChangeButton");
                // IPSC targets have no public state for this, so their isAlive field is read
                // through Registry.GetField.
                Assert.True(ShootAllRaisedAgain<IPSCArrayChild>(host, new[] { "Ipsc0", "Ipsc1", "Ipsc2" }, p => (bool)Registry.GetField(p, "isAlive"), 1.5f), "IPSCArrayChild");
                Assert.True(Active);
                host.Execute("press startButton");
                Assert.False(Active);
                Assert.Equal("Start", Drill.Text("startButtonLabel"));
            }
        }

        [Fact]
        public void SwayKeepsToTheLaneAShotPlateFallsAndTheRodComesBackDown()
        {
            using (var host = Drill.Start(3))
            {
                host.Execute("press defaultBTN");
                // From the defaults, three target changes reach the rotating plates. Their lane is
                // at x = 2, and sway must keep the target within 0.05 to 0.5 of that lane rather
                // than of 0.
                for (int i = 0; i < 3; i++) host.Execute("press targetChangeButton");
                Assert.StartsWith("RotatingPlates", Target.name);
                float lane = Target.transform.position.x;
                Assert.Equal(2f, lane);
                host.Execute("press settingsButton");
                host.Execute("type targetMovementSelector 1");
                host.Run(0.3f);
                Assert.InRange(Target.transform.position.x, lane + 0.05f, lane + 0.5f);
                host.Execute("type targetMovementSelector 0");
                host.Execute("press exitButton");

                StartRange(host);
                Assert.True(host.RunUntil(() => Target.transform.position.z == -8f + Registry.RangeDistances[0], 2f));
                // The last plate shot first, while the others still hang on the body, falls.
                Transform plate = Target.GetComponentsInChildren<Transform>().First(t => t.name == "Plate2");
                // A plate that falls must drop more than 0.2 below its starting height within 0.3
                // seconds.
                float height = plate.position.y;
                Drill.Click(host, plate.position);
                host.Run(0.3f);
                Assert.True(plate.position.y < height - 0.2f, "Plate2 at " + plate.position.y);

                // Three more changes bring the cycle round to the stand plates.
                for (int i = 0; i < 3; i++) host.Execute("press targetChangeButton");
                Assert.StartsWith("StandPlates", Target.name);
                Transform rod = Target.GetComponentsInChildren<Transform>().First(t => t.name == "Rod");
                string[] plates = { "Plate0", "Plate1", "Plate2" };
                Assert.True(ShootAllRaisedAgain<ShrStandTargetChild>(host, plates, p => p.isActivated, 1f));
                // Shot down again while the rod still rises: it raises them once more and then comes back down.
                host.Run(0.1f);
                // Shot again 0.1 seconds after they are raised, the plates come up again within 1
                // second. Within 1.5 seconds more, the rod must return to within 0.5 degrees of
                // its rest rotation.
                Assert.True(ShootAllRaisedAgain<ShrStandTargetChild>(host, plates, p => p.isActivated, 1f));
                Assert.True(host.RunUntil(() => Quaternion.Angle(rod.localRotation, Quaternion.identity) < 0.5f, 1.5f), "rod at " + rod.localEulerAngles);
            }
        }

        [Fact]
        public void EnteredTwiceAfterAnUnfinishedCalibrationTheRangeKeepsNoDeadManagerAndAHitBeforeItsFirstRound()
        {
            using (var host = new Host("Calibration"))
            {
                // Leaves by that button for the main menu and enters the range from there.
                void EnterTheRangeAfter(string leave)
                {
                    // Waits a frame before each press so the new scene's buttons exist. Build
                    // indices 1 and 3 are the main menu and the range as the presses reach them
                    // here.
                    host.Frame();
                    host.Execute("press " + leave);
                    Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 3f));
                    host.Frame();
                    host.Execute("press shrBTN");
                    Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 3f));
                }
                // Left mid-run through the pause menu, the calibration leaves shooting on.
                host.Frame();
                // Starts a calibration run and opens the pause menu, so the first exit leaves with
                // calibration unfinished.
                host.Execute("press _startButton");
                host.Execute("action Exit");
                EnterTheRangeAfter("loadMainMenuBTN");
                // Back to the main menu and in again: the first range's manager is gone from the analysis view's event.
                EnterTheRangeAfter("mainMenuBTN");
                host.Frame();
                // Reads the private static view-start event with reflection. Casting each
                // handler's target to a Unity Object makes Unity's overloaded != treat a destroyed
                // manager as null, so a handler from the first range's manager fails the check.
                var viewStart = (System.Delegate)typeof(AnalysisManager).GetField("e_OnShrAnalysisViewStartEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                Assert.All(viewStart.GetInvocationList(), d => Assert.True((Object)d.Target != null));

                // Switches shoot-to-start off so the hit below is a plain shot rather than a round
                // start. The finally block restores the user's value even if the checks fail.
                bool shootToStart = SettingsManager.Data.General.ShootToStart;
                SettingsManager.OnValueChange("shootToStart", false, SettingsManager.SettingType.General);
                try
                {
                    // A hit on the paper before the first round is a shot like any other: it leaves its marker.
                    host.Execute("press defaultBTN");
                    Drill.Click(host, At("Centre"));
                    // FindObjectsOfType(true) includes inactive objects, so exactly one analyzable
                    // marker must exist in total for the single hit.
                    Assert.Single(Object.FindObjectsOfType<AnalyzableObject>(true));
                }
                finally
                {
                    SettingsManager.OnValueChange("shootToStart", shootToStart, SettingsManager.SettingType.General);
                }
            }
        }
    }
}
