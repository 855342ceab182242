/*
 * Tests a throwing-target drill: targets are thrown after a delay, and each is either hit or
 * falls. The round ends once all three are gone, with hits and misses counted. The second test
 * checks that a clay with custom gravity keeps its hit height when replayed in the analysis, even
 * after the mode is switched away and back.
 */
using System.Linq;
using AlraDor.Normetix;
using AlraDor.Utility;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class DrillTtrTests
    {
        [Fact]
        public void ThrownTargetsAreHitOrFallAndTheRoundEndsWhenAllAreGone()
        {
            using (var host = new Host("TtrDrill"))
            {
                // A short run lets the scene start before the manager is looked up.
                host.Run(0.1f);
                var manager = Object.FindObjectOfType<TtrManager>();
                host.Execute("type targetCountSlider 3");
                host.Execute("type spawnDelaySlider 3");
                host.Execute("press startGameBtn");
                host.Run(0.5f);
                // Half a second in, nothing has been thrown.
                Assert.Empty(manager.targets);
                Assert.True(host.RunUntil(() => manager.IsActive, 2f));
                // Waits until the first target is in the air above y 0, so the click can hit it.
                Assert.True(host.RunUntil(() => manager.activeTargets.Count > 0 && manager.activeTargets[0].transform.position.y > 0f, 2f));
                Drill.Click(host, manager.activeTargets[0].transform.position);
                // The other two targets fall unhit and end the round within 4 s.
                Assert.True(host.RunUntil(() => !manager.IsActive, 4f));

                var data = ((TtrAnalysisManager)Registry.GetField(manager, "analysisManager")).data;
                Assert.Equal(3, manager.targets.Count);
                Assert.Equal(1, data.totalTargetsHit);
                // Of three targets, one was hit and two fell.
                Assert.Equal(2, data.totalTargetsMissed);
                Assert.True(host.RunUntil(Drill.Shown<TtrEndMenuManager>, 2f));

                var analysis = (TtrAnalysisManager)Registry.GetField(manager, "analysisManager");
                host.Execute("press analysisBtn");
                host.Execute("press inspectNextBtn");
                // The analysis camera follows the preview target's follow transform.
                Assert.Equal(analysis.previewTarget.GetComponent<TtrTarget>().follow.transform, ((Cinemachine.CinemachineVirtualCamera)Registry.GetField(analysis, "analysisVCam")).Follow);
                host.Execute("press exit");
                // Leaving the analysis returns to the end menu.
                Assert.True(Drill.Shown<TtrEndMenuManager>());

                // Left in MultiTarget, the view opens again in SingleTarget, and its label says so.
                host.Execute("press analysisBtn");
                host.Execute("type modeSelector 1");
                host.Execute("press exit");
                host.Execute("press analysisBtn");
                Assert.Equal("SingleTarget", Drill.Text("modeSelectorLabel"));
            }
        }

        [Fact]
        public void AShotClayWithCustomGravityStaysWhereItWasHitInTheAnalysis()
        {
            using (var host = new Host("TtrDrill"))
            {
                host.Run(0.1f);
                var manager = Object.FindObjectOfType<TtrManager>();
                // Added to the prefab before the start, so every thrown clay carries the custom
                // gravity.
                manager.TargetPrefabs[0].gameObject.AddComponent<CustomGravity>().useCustomGravity = true;
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => manager.activeTargets.Count > 0 && manager.activeTargets[0].transform.position.y > 0f, 4f));
                Transform clay = manager.activeTargets[0].transform;
                Drill.Click(host, clay.position);
                // The height right after the hit is the reference for the analysis checks.
                float hitHeight = clay.position.y;
                host.Execute("click 1700 900");
                host.Execute("press instaExitBTN");
                Assert.True(host.RunUntil(Drill.Shown<TtrEndMenuManager>, 2f));
                host.Execute("press analysisBtn");

                // The analysis turns the clay's custom gravity off; enabled again, it keeps still.
                host.Execute("type modeSelector 1");
                host.Run(0.5f);
                // Compared to two decimal places.
                Assert.Equal(hitHeight, clay.position.y, 2);
                host.Execute("type modeSelector 0");
                host.Execute("type modeSelector 1");
                host.Run(0.5f);
                // The clay is still active after the mode is switched back.
                Assert.True(clay.gameObject.activeSelf);
                Assert.Equal(hitHeight, clay.position.y, 2);
            }
        }
    }
}
