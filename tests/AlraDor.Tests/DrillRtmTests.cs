/*
 * Tests a floating-target drill: targets drift inside x -4 to 4, turn back when they pass a
 * border, and stay until hit. ShootAll keeps shooting the last active target until the round ends.
 * The first round shows all targets at once and checks the analysis views. The second runs the
 * single-target mode, started by a shot. Round data is read through the private analysis manager.
 */
using System.IO;
using System.Linq;
using AlraDor.Normetix;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class DrillRtmTests
    {
        private static RtmManager Manager => Object.FindObjectOfType<RtmManager>();

        /// <summary>
        /// The round's basic stats, read from the private analysis manager.
        /// </summary>
        private static RtmAnalysisManager.RtmAnalysisBasicStats Data => ((RtmAnalysisManager)Registry.GetField(Manager, "analysisManager")).data;

        private static void ShootAll(Host host)
        {
            // Allows at most 20 shots with a wait of up to 2 s each; destroyed entries can stay in
            // the list, so the wait skips them.
            for (int shot = 0; shot < 20 && host.RunUntil(() => !Manager.IsActive || Manager.targets.Any(t => t != null && t.isActive), 2f) && Manager.IsActive; shot++)
            {
                Drill.Click(host, Manager.targets.Last(t => t.isActive).transform.position);
            }
        }

        // A target just past that border, heading out, turns back in on its next frame.
        private static void Bounce(Host host, RtmTarget target, float borderX)
        {
            // 1.01 times the border puts the target just outside it, for example at -4.04 for -4.
            target.transform.position = new Vector3(borderX * 1.01f, 1.5f, 0f);
            // The x velocity has the border's sign, so the target is heading outward.
            Registry.SetField(target, "movementVelocity", new Vector2(Mathf.Sign(borderX) * 0.5f, 0.5f));
            host.Frame();
            // A negative product means the x velocity now has the opposite sign to the border, so
            // the target heads back inward.
            Assert.True(((Vector2)Registry.GetField(target, "movementVelocity")).x * borderX < 0f);
        }

        [Fact]
        public void TargetsDriftInsideTheBordersUntilHitInBothModes()
        {
            string board = Drill.Board("FLT", 1, true);
            // Cleared so that the name check below only finds this run's entry.
            File.Delete(board);
            using (Host host = Drill.Start(6))
            {
                host.Execute("type difficultySelector 1");
                host.Execute("action StartGame");
                host.Run(0.3f);
                // 0.3 s after the start the countdown shows 1.
                Assert.Equal("1", Drill.Text("countdownText"));
                Assert.True(host.RunUntil(() => Manager.IsActive, 2f));
                Assert.Equal(3, Manager.targets.Count);
                Vector3 start = Manager.targets[0].transform.position;
                host.Run(0.3f);
                Assert.NotEqual(start, Manager.targets[0].transform.position);
                Assert.All(Manager.targets, t => Assert.InRange(t.transform.position.x, -4f, 4f));
                Bounce(host, Manager.targets[0], -4f);
                Bounce(host, Manager.targets[0], 4f);

                // x 6 lies outside the borders, so this is the one miss: 4 shots and 3 hits.
                Drill.Click(host, new Vector3(6f, 1.5f, 0f));
                ShootAll(host);
                Drill.EnterName(host, "Float");
                Assert.Contains("Float,", File.ReadAllText(board));
                Assert.StartsWith("Time: ", Drill.Text("timeText"));
                Assert.Equal(4, Data.totalShots);
                Assert.Equal(3, Data.totalHits);

                host.Execute("press analysisBtn");
                Assert.Contains("Total misses: 1", Drill.Text("generalDataText"));
                var preview = (GameObject)Registry.GetField(Registry.GetField(Manager, "analysisManager"), "previewTarget");
                // There is one analysis object per hit, inactive ones included.
                Assert.Equal(3, preview.GetComponentsInChildren<RtmAnalysisObject>(true).Length);
                host.Execute("press hitlinesBtn");
                host.Execute("press averageHitBtn");
                Assert.Equal(2, ((System.Collections.Generic.List<GameObject>)Registry.GetField(Registry.GetField(Manager, "analysisManager"), "hitLines")).Count);
                // The average hit is placed on the preview target.
                Assert.Equal(preview.transform, ((GameObject)Registry.GetField(Registry.GetField(Manager, "analysisManager"), "averageHitObject")).transform.parent);
                host.Execute("type modeSelector 1");
                // Switching the analysis mode removes the preview target.
                Assert.Null(Registry.GetField(Registry.GetField(Manager, "analysisManager"), "previewTarget"));
                Assert.Equal("Analyzed shot: 2", Drill.Text("analyzedHitText"));
                host.Execute("press inspectNextBtn");
                Assert.Equal("Analyzed shot: 3", Drill.Text("analyzedHitText"));
                host.Execute("press exit");

                // Single target mode, started by a shot: one target after the other.
                host.Execute("action Configuration");
                // Mode 1 is SingleTarget, as the next assert confirms.
                host.Execute("type modeSelector 1");
                host.Execute("type targetCountSlider 2");
                Assert.Equal(RTMDrillMode.SingleTarget, Manager.config.mode);
                host.Run(1f); // a shot in the second after a round starts nothing
                // shootToStart is on only for this click and is reset in finally, so later tests
                // start with it off.
                SettingsManager.OnValueChange("shootToStart", true, SettingsManager.SettingType.General);
                try
                {
                    Drill.Click(host, Manager.previewTargetInstance.transform.position);
                }
                finally
                {
                    SettingsManager.OnValueChange("shootToStart", false, SettingsManager.SettingType.General);
                }
                Assert.True(host.RunUntil(() => Manager.IsActive, 2f));
                // One target is shown at a time; after shooting, the list holds both targets.
                Assert.Single(Manager.targets);
                ShootAll(host);
                Assert.Equal(2, Manager.targets.Count);
                Assert.True(host.RunUntil(Drill.Shown<RtmEndMenuManager>, 2f));
                Assert.Equal(2, Data.totalHits);
            }
        }
    }
}
