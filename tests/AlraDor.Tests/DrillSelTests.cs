/*
 * Tests a sample-target drill over three waves. Each wave first shows a sample, then a set in
 * which exactly three targets share the sample's name and are valid. ShootWave waits for both,
 * checks that match and shoots the valid targets, optionally after one wrong target. The totals,
 * the penalty and the per-wave analysis are checked afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using AlraDor.Normetix;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class DrillSelTests
    {
        private static SelManager Manager => Object.FindObjectOfType<SelManager>();

        /// <summary>
        /// Only activated targets count as the current wave.
        /// </summary>
        private static List<SelTarget> Wave => Object.FindObjectsOfType<SelTarget>().Where(t => t.isActivated).ToList();

        // Waits for the wave after the sample, checks the sample against the three valid targets,
        // shoots one wrong target (if asked) and the valid ones; the first valid target's position.
        private static Vector3 ShootWave(Host host, bool wrongFirst)
        {
            // The type pattern rejects a C# null, and the Unity comparison rejects a destroyed
            // target.
            Assert.True(host.RunUntil(() => Registry.GetField(Manager, "_showedTarget") is SelTarget s && s != null, 3f));
            string sample = ((SelTarget)Registry.GetField(Manager, "_showedTarget")).name;
            Assert.True(host.RunUntil(() => Wave.Count > 0, 2f));
            List<SelTarget> valid = Wave.Where(t => t.isValidTarget).ToList();
            Assert.Equal(3, valid.Count);
            Assert.All(valid, t => Assert.Equal(sample, t.name));
            // No invalid target may share the sample's name.
            Assert.DoesNotContain(Wave.Where(t => !t.isValidTarget), t => t.name == sample);
            Vector3 first = valid[0].transform.position;
            if (wrongFirst) Drill.Click(host, Wave.First(t => !t.isValidTarget).transform.position);
            foreach (SelTarget t in valid) Drill.Click(host, t.transform.position);
            return first;
        }

        [Fact]
        public void WavesOfSampleTargetsWithPenaltyEndInAnalysisPerWave()
        {
            using (var host = Drill.Start(5))
            {
                host.Execute("type waveCountSlider 3");
                host.Execute("press startGameBtn");
                var firsts = new[] { ShootWave(host, true), ShootWave(host, false), ShootWave(host, false) };
                // Not all three waves put their first valid target in the same place.
                Assert.True(firsts.Distinct().Count() > 1);
                Assert.True(host.RunUntil(Drill.Shown<SelEndMenuManager>, 2f));

                var analysis = (SelAnalysisManager)Registry.GetField(Manager, "analysisManager");
                // One wrong hit comes from the first wave, and 3 valid hits in each of 3 waves
                // make 9.
                Assert.Equal(1f, analysis.data.wrongTargetsHit);
                Assert.Equal(9f, analysis.data.correctTargetsHit);
                // The single wrong hit costs 2 s.
                Assert.Equal(2f, analysis.data.penaltyTime);
                host.Execute("press analysisBtn");
                // Average wave time is the total time divided by the 3 waves, shown with two
                // decimals.
                Assert.Contains("Average wave time: " + (analysis.data.time / 3).ToString("F2") + "s", Drill.Text("generalDataText"));
                Assert.Contains("Penalties: 2.00s", Drill.Text("generalDataText"));
                host.Execute("press nextWave");
                host.Execute("type modeSelector 1");
                host.Execute("press nextWave");
                host.Execute("press inspectNextBtn");
                Assert.Equal("Wave: 3", Drill.Text("analyzedWaveText"));
                // Moving through the waves and modes must leave no destroyed target in the
                // analysis list.
                Assert.DoesNotContain((List<SelTarget>)Registry.GetField(analysis, "targets"), t => t == null);
            }
        }
    }
}
