/*
 * Plays a two-player match with two shots each and shoots into each player's lane through that
 * player's camera. It then checks the end menu, the analysis tabs and the saved win statistic.
 * Manager is looked up in the scene on every use, so each check sees the live instance.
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
    public class DrillMpcTests
    {
        private static MpcManager Manager => Object.FindObjectOfType<MpcManager>();

        // A shot on that player's half of the screen, at a point of their lane.
        private static void Shoot(Host host, int player, Vector3 lanePoint) =>
            Drill.Click(host, lanePoint, (Camera)Registry.GetField(Manager, player == 1 ? "player1Camera" : "player2Camera"));

        [Fact]
        public void EachPlayerShootsOnTheirHalfTheGameEndsWhenBothAreDownAndTheWinnerIsCounted()
        {
            int won;
            using (var host = Drill.Start(8))
            {
                // Read before the round, so the final check counts only this match's win, whatever
                // total was saved before.
                won = Drill.Stat("MPC_Player2TimesWon");
                host.Execute("type numberOfShootsSlider 2");
                host.Execute("type targetDistanceSlider 4");
                host.Execute("press startGameBtn");
                host.Run(0.3f);
                // 0.3 s after the start the countdown still reads 1, and the round is not yet
                // active.
                Assert.Equal("1", Drill.Text("player1Countdown"));
                Assert.True(host.RunUntil(() => Manager.IsActive, 2f));

                Vector3 lane1 = Manager.targets[0].transform.position, lane2 = Manager.targets[1].transform.position;
                Assert.Equal(new Vector3(-20f, 1.5f, 4f), lane1);
                Shoot(host, 1, lane1);
                // This point is off the lane target, so it is player 1's miss and their second and
                // last shot.
                Shoot(host, 1, new Vector3(-20f, 3f, 30f));
                Assert.False(Manager.IsPlayer1Playing);
                // Player 1 has used both shots, so this extra shot is not counted and their total
                // stays at 2.
                Shoot(host, 1, lane1);
                // Hits 0.2 off the centre; with the centre hit below it gives player 2 their 15
                // points, against 10 for player 1's single centre hit.
                Shoot(host, 2, lane2 + new Vector3(0.2f, 0f, 0f));
                Assert.True(Manager.IsActive);
                Shoot(host, 2, lane2);
                Assert.False(Manager.IsActive);

                Assert.True(host.RunUntil(Drill.Shown<MpcEndMenuManager>, 2f));
                // Accuracy is hits over shots, so 1 of 2 gives 50.00%.
                Assert.Equal(new[] { "2", "1", "1", "50.00%", "10" }, new[] { "player1TotalShoots", "player1TotalHits", "player1TotalMisses", "player1Accuracy", "player1TotalPoints" }.Select(Drill.Text));
                Assert.Equal(new[] { "2", "2", "0", "100.00%", "15" }, new[] { "player2TotalShoots", "player2TotalHits", "player2TotalMisses", "player2Accuracy", "player2TotalPoints" }.Select(Drill.Text));

                host.Execute("press analysisBtn");
                host.Execute("press hitlinesBtn");
                Assert.Equal(2, ((List<GameObject>)Registry.GetField(Registry.GetField(Manager, "analysisManager"), "hitLines")).Count);
                host.Execute("press showDataTabBTN");
                Assert.Equal("1", Drill.Text("Player1_0Points"));
                // Each data-tab row counts shots per point value: player 1's miss falls under 0
                // and player 2's off-centre hit under 5.
                Assert.Equal("1", Drill.Text("Player2_5Points"));
                // Player 1's second shot, the miss, is listed in red.
                Assert.Contains("2:<color=\"red\"> ", Drill.Text("Player1TimeText"));
                Assert.DoesNotContain("MISSED", Drill.Text("Player2TimeText"));
            }
            // Counted when the analysis is final, saved when the scene closes.
            Assert.Equal(won + 1, Drill.Stat("MPC_Player2TimesWon"));
        }
    }
}
