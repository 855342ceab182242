/*
 * Runs a quick-draw drill twice. In the first run a shot fired during the hold ends the round as
 * too early. In the second, a custom fast run from a fixed seed gets one hit in the shootout and
 * then loses its next round on time. Both runs must reach the scoreboard file and the play count.
 */
using System.IO;
using AlraDor.Normetix;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class DrillQdrTests
    {
        private static QdrManager Manager => Object.FindObjectOfType<QdrManager>();

        /// <summary>
        /// Reads the private state field on every access, so the waits see it change.
        /// </summary>
        private static QdrManager.QdrState State => (QdrManager.QdrState)Registry.GetField(Manager, "state");

        /// <summary>
        /// Clicks aim 1.15 units above the first target's origin.
        /// </summary>
        private static Vector3 Body => Manager.targets[0].transform.position + new Vector3(0f, 1.15f, 0f);

        [Fact]
        public void ShotDuringTheHoldLosesAHitInTheShootoutWinsTheRoundAndRunningOutOfTimeLoses()
        {
            string board = Drill.Board("QDR", 1, false);
            // Cleared so that the name check below only finds this run's entry.
            File.Delete(board);
            using (Host host = Drill.Start(12))
            {
                int played = Drill.Stat("QDR_TimesPlayed");
                host.Execute("type difficultySelector 1");
                Assert.Equal(0, Manager.config.timeModeIndex);
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => State == QdrManager.QdrState.OnHold, 5f), State + " " + Manager.IsActive + " " + Drill.Text("difficultySelectorLabel"));
                // The drill is still on hold, so this shot ends the round with a popup and no
                // points.
                Drill.Click(host, Body);
                Assert.False(Manager.IsActive);
                Assert.Equal("Shooter shot too early!!!", Drill.Text("Popup(Clone)"));
                Drill.EnterName(host, "Early");
                Assert.Contains("Early,", File.ReadAllText(board));
                Assert.Equal("Points: 0", Drill.Text("pointText"));

                // The fast queue (a custom run), with short holds from a fixed seed.
                host.Execute("press reconfigureBtn");
                host.Execute("type timeModeSelector 1");
                // Seeded just before the start so the random holds repeat and the shootout arrives
                // within 9 s.
                Random.InitState(2175);
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => State == QdrManager.QdrState.Shootout, 9f));
                Drill.Click(host, Body);
                Assert.Equal("Round: 2", Drill.Text("roundIndicatorText"));
                Assert.Equal("Time to beat: 1.2s", Drill.Text("timeToBeatText"));
                // No hit lands in the second round, which ends on its own; the click after it
                // comes too late to count.
                Assert.True(host.RunUntil(() => !Manager.IsActive, 10f));
                Drill.Click(host, Body);
                Assert.True(host.RunUntil(Drill.Shown<QdrEndMenuManager>, 2f));
                Assert.Equal("Points: 1", Drill.Text("pointText"));

                host.Execute("press analysisBtn");
                string figures = Drill.Text("generalDataText");
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzedHitText"));
                Assert.Contains("Total hits: 1", figures);
                Assert.Contains("Late by ", figures);
                // The early round and the custom run both count as played.
                Assert.Equal(played + 2, Drill.Stat("QDR_TimesPlayed"));
            }
        }
    }
}
