/*
 * Tests a rail-target drill: targets slide along their rail, tip over once their endurance is
 * spent, and the round ends when no active target is left. A penalised miss is counted both in the
 * analysis and in the saved statistic. A round with only misses refuses analysis and must leave no
 * preview target in the scene.
 */
using System.Linq;
using AlraDor.Normetix;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class DrillRrtTests
    {
        private static RrtManager Manager => Object.FindObjectOfType<RrtManager>();

        /// <summary>
        /// The analysis manager is private, so it is read by reflection.
        /// </summary>
        private static RrtAnalysisManager Analysis => (RrtAnalysisManager)Registry.GetField(Manager, "analysisManager");

        [Fact]
        public void TargetsRideTheRailsAndTipAfterTheirHitsTheRoundEndsWhenNoneAreLeft()
        {
            int penalized;
            using (Host host = Drill.Start(7))
            {
                penalized = Drill.Stat("RRT_TimesPenalized");
                // Changing these options switches the difficulty to Custom, as asserted below;
                // with one target per rail and the rail 3 toggle pressed, two targets start.
                host.Execute("type targetEnduranceSlider 2");
                host.Execute("type targetCountPerRailSlider 1");
                host.Execute("press rail3ActiveToggle");
                host.Execute("press enablePenalties");
                Assert.Equal(DrillDifficulty.Custom, Manager.config.drillDifficulty);
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => Manager.IsActive, 2f));
                Assert.Equal(2, Manager.targets.Count);

                RrtTarget target = Manager.targets[0];
                Vector3 start = target.transform.position;
                host.Run(0.5f);
                // After half a second a target has moved along x but kept its height.
                Assert.NotEqual(start.x, target.transform.position.x);
                Assert.Equal(start.y, target.transform.position.y);
                // With endurance 2, the first hit leaves the target active and the second tips it.
                Drill.Click(host, target.visualBody.transform.position);
                Assert.True(target.isActive);
                Drill.Click(host, target.visualBody.transform.position);
                Assert.False(target.isActive);
                host.Run(0.3f);
                // A tipped target's anchor ends within one degree of this rotation.
                Assert.True(Quaternion.Angle(Quaternion.Euler(-90f, 0f, 180f), target.anchor.transform.rotation) < 1f);

                // A miss with penalties on adds one second of penalty time.
                Drill.Click(host, new Vector3(0f, 4.5f, 8f));
                // Allows at most 20 shots, each after a wait of up to 2 s for an active target or
                // the end of the round, so a stuck round fails the end-menu check instead of
                // looping.
                for (int shot = 0; shot < 20 && host.RunUntil(() => !Manager.IsActive || Manager.targets.Any(t => t.isActive), 2f) && Manager.IsActive; shot++)
                {
                    Drill.Click(host, Manager.targets.First(t => t.isActive).visualBody.transform.position);
                }
                Assert.True(host.RunUntil(Drill.Shown<RrtEndMenuManager>, 2f));
                // Two targets with two hits each make 4 hits.
                Assert.Equal(4, Analysis.data.totalHits);
                Assert.Equal(1f, Analysis.data.penaltyTime);

                host.Execute("press analysisBtn");
                Assert.Contains("Penalties: 1.00s", Drill.Text("generalDataText"));
                host.Execute("type analysisModeSelector 1");
                host.Execute("press inspectNextBtn");
                host.Execute("press inspectNextBtn");
                // After stepping through the shots, only the preview target remains.
                Assert.Single(Object.FindObjectsOfType<RrtTarget>());
            }
            // Checked after the host is disposed, against the value read before the round.
            Assert.Equal(penalized + 1, Drill.Stat("RRT_TimesPenalized"));
        }

        [Fact]
        public void AnalysisRefusedAfterARoundWithoutHitsLeavesNoPreviewTargetBehind()
        {
            using (Host host = Drill.Start(7))
            {
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => Manager.IsActive, 2f));
                // The only shot misses, so the round ends without a hit.
                Drill.Click(host, new Vector3(0f, 4.5f, 8f));
                host.Execute("press instaExitBTN");
                Assert.True(host.RunUntil(Drill.Shown<RrtEndMenuManager>, 2f));
                host.Execute("press analysisBtn");
                Assert.Equal("There was not a single hit. You can not analyze misses", Drill.Text("Popup(Clone)"));
                // One frame lets destroyed objects go before they are counted.
                host.Frame();
                Assert.Empty(Object.FindObjectsOfType<RrtTarget>());
            }
        }
    }
}
