/*
 * Plays the CQB arenas in scenes 13 and 14 by clicking the targets under each Sector object in
 * turn. It checks that the preset run clears sectors in order and goes on the board, that a
 * restarted custom run gets live targets, and that hitting a no-shoot target fails the run without
 * a board.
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
    public class DrillCqbTests
    {
        private static CqbManager Manager => Object.FindObjectOfType<CqbManager>();

        /// <summary>
        /// Every CqbTargetBase must have a parent; a root target would make this throw.
        /// </summary>
        private static CqbTargetBase[] Sector(int n) => Object.FindObjectsOfType<CqbTargetBase>().Where(t => t.transform.parent.name == "Sector" + n).ToArray();

        [Fact]
        public void Arena1SectorsAreClearedInTurnAndThePresetRunGoesOnTheBoard()
        {
            // Difficulty 2's board is cleared so the preset run places and the name prompt
            // appears.
            Drill.ClearBoard("CQB1", 2);
            using (Host host = Drill.Start(13))
            {
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
                foreach (int sector in new[] { 1, 2 })
                {
                    // Sector n starts with n-1 sectors cleared, so they fall in order.
                    Assert.Equal(sector - 1, (int)Registry.GetField(Manager, "clearedSectors"));
                    foreach (CqbTargetBase target in Sector(sector)) Drill.Click(host, target.transform.position);
                    // 0.5 s gives the camera time to move on to the next sector.
                    host.Run(0.5f);
                }
                Drill.EnterName(host, "Cee");
                Assert.True(host.RunUntil(Drill.Shown<CqbEndMenu>, 2f));
                Assert.Contains("Cee,", File.ReadAllText(Drill.Board("CQB1", 2, true)));
                host.Execute("press analysisBtn");
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzedHitText"));
            }
        }

        [Fact]
        public void ARestartRightAfterARunWhoseSectorsFellDuringTheirBlendsKeepsTheSecondRunsTargets()
        {
            using (Host host = Drill.Start(13))
            {
                // Three hits a target: a custom run, so the end menu follows without a board.
                host.Execute("type targetHitsRequiredSlider 3");
                foreach (int run in new[] { 1, 2 })
                {
                    host.Execute(run == 1 ? "press startGameBtn" : "press restartBtn");
                    Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
                    // Each sector's targets fall while the camera still moves to it.
                    foreach (int sector in new[] { 1, 2 })
                    {
                        foreach (CqbTargetBase target in Sector(sector))
                        {
                            // The message names the run and sector, showing which target was
                            // already down.
                            Assert.True(target.IsAlive, "run " + run + " sector " + sector);
                            // Three clicks match the three hits each target requires.
                            for (int i = 0; i < 3; i++) Drill.Click(host, target.transform.position);
                        }
                        host.Run(0.5f);
                    }
                    // The end menu must show within 1 s in both runs.
                    Assert.True(host.RunUntil(Drill.Shown<CqbEndMenu>, 1f), "run " + run);
                }
            }
        }

        [Fact]
        public void Arena2NoShootTargetHitFailsTheRunWithoutBoard()
        {
            using (Host host = Drill.Start(14))
            {
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
                // One shot at the no-shoot target stops the round and shows the failure text, with
                // no name prompt.
                Drill.Click(host, GameObject.Find("NoShootTarget").transform.position);
                Assert.True(host.RunUntil(Drill.Shown<CqbEndMenu>, 2f));
                Assert.False(Manager.IsActive);
                Assert.Null(Object.FindObjectOfType<ScoreBoardNameSelectionManager>());
                Assert.Contains(Object.FindObjectsOfType<TMPro.TMP_Text>(), t => t.text == "Failed. No shoot target was shot!");
            }
        }
    }
}
