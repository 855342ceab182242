/*
 * Plays a custom CAS round in scene 11 in which each target takes two hits and a miss costs a
 * penalty, and checks the downs, the statistics and the analysis tools (stepping, show all, hit
 * lines, replay). It then restarts for a shorter round, to check that the analysis figures start
 * from that round's own first shot, and ends by reconfiguring, starting, quitting and going back
 * to the main menu.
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
    public class DrillCasTests
    {
        /// <summary>
        /// Null while no CasManager is loaded.
        /// </summary>
        private static CasManager Manager => Object.FindObjectOfType<CasManager>();

        /// <summary>
        /// Reads the private analysis manager's data.
        /// </summary>
        private static CasAnalysisManager.CasAnalysisData Data => ((CasAnalysisManager)Registry.GetField(Manager, "analysisManager")).data;

        [Fact]
        public void CustomRoundByHotkeyDownsEachTargetAfterItsEnduranceWithMissPenaltyThenEndMenuRunsAgain()
        {
            using (Host host = Drill.Start(11))
            {
                int misses = Drill.Stat("CAS_TotalMisses");
                // Two targets, two hits each, penalties on: any change from a preset turns the
                // label to Custom.
                host.Execute("type targetCountSlider 2");
                host.Execute("type enduranceSlider 2");
                host.Execute("press enablePenalties");
                Assert.Equal("Custom", Drill.Text("difficultySelectorLabel"));

                host.Execute("action StartGame");
                Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
                // Only root targets count; CasTarget components on child objects are left out.
                CasTarget[] targets = Object.FindObjectsOfType<CasTarget>().Where(t => t.transform.parent == null).ToArray();
                Assert.Equal(2, targets.Length);
                // A miss at an empty point, which the analysis charges as a 1.00 s penalty.
                Drill.Click(host, new Vector3(0f, 5f, 10f));
                // With endurance 2 the first hit leaves the target up and the second brings it
                // down.
                Drill.Click(host, targets[0].transform.position);
                Assert.False(targets[0].IsDown);
                Drill.Click(host, targets[0].transform.position);
                Assert.True(targets[0].IsDown);
                Drill.Click(host, targets[1].transform.position);
                Drill.Click(host, targets[1].transform.position);
                // A custom round goes straight to the end menu with no name prompt.
                Assert.True(host.RunUntil(Drill.Shown<CasEndMenuManager>, 2f));
                Assert.Null(Object.FindObjectOfType<ScoreBoardNameSelectionManager>());
                Assert.Equal(misses + 1, Drill.Stat("CAS_TotalMisses"));

                host.Execute("press analysisBtn");
                Assert.Contains("Total hits: 4", Drill.Text("generalDataText"));
                Assert.Contains("Penalties: 1.00s", Drill.Text("generalDataText"));
                var analysis = (CasAnalysisManager)Registry.GetField(Manager, "analysisManager");
                Assert.Equal("Analyzed shot: 2", Drill.Text("analyzedHitText"));
                host.Execute("press inspectNextBtn");
                Assert.Equal("Analyzed shot: 3", Drill.Text("analyzedHitText"));
                host.Execute("press inspectAllBtn");
                // Show all activates every selected analysis object.
                Assert.All((List<CasAnalysisObject>)Registry.GetField(analysis, "selectedAnalyzables"), a => Assert.True(a.gameObject.activeSelf));
                host.Execute("press hitlinesBtn");
                Assert.Equal(3, ((List<GameObject>)Registry.GetField(analysis, "hitLines")).Count);
                // Replay ends within 1 s of stepping to the next shot.
                host.Execute("press replayBtn");
                Assert.True(analysis.ReplayIsActive);
                host.Execute("press inspectNextBtn");
                Assert.True(host.RunUntil(() => !analysis.ReplayIsActive, 1f));
                // GameObject.Find sees only active objects, so the average hit button is hidden
                // here.
                Assert.Null(GameObject.Find("averageHitBtn"));
                host.Execute("press exit");
                host.Execute("press restartBtn");
                Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
                // A second, shorter round: its analysis shows its own figures from its first shot.
                CasTarget next = Object.FindObjectsOfType<CasTarget>().First(t => t.transform.parent == null && !t.IsDown);
                // Two hits down one standing target; the round is quit, and its analysis opens on
                // shot 1 with 2 shots in total.
                Drill.Click(host, next.transform.position);
                Drill.Click(host, next.transform.position);
                host.Execute("press instaExitBTN");
                Assert.True(host.RunUntil(Drill.Shown<CasEndMenuManager>, 2f));
                host.Execute("press analysisBtn");
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzedHitText"));
                Assert.Contains("Total shots: 2", Drill.Text("generalDataText"));
                host.Execute("press exit");
                host.Execute("press reconfigureBtn");
                Assert.True(Drill.Shown<CasConfigurationManager>());
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
                host.Execute("press instaExitBTN");
                Assert.True(host.RunUntil(Drill.Shown<CasEndMenuManager>, 3f));
                host.Execute("press loadMainMenuBtn");
                // The main menu loads as build index 1.
                Assert.True(host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1, 5f));
            }
        }
    }
}
