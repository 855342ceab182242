/*
 * Runs an FBQ course in scene 15 with shoot-to-start turned on: a shot starts the first stage, the
 * button starts the next, and 25 shots a stage are scored out of 50. The full course scores 45/50
 * and passes both levels; a restarted course quit after five hits fails both. The setting is
 * turned back off in the finally block.
 */
using AlraDor.Normetix;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class DrillFbqTests
    {
        private static FbqManager Manager => Object.FindObjectOfType<FbqManager>();

        /// <summary>
        /// Assumes a single FbqTarget in the scene.
        /// </summary>
        private static Vector3 Target => Object.FindObjectOfType<FbqTarget>().transform.position;

        [Fact]
        public void CourseStartedByShotRunsStagesInOrderAndShowsPassLevel()
        {
            using (Host host = Drill.Start(15))
            {
                // The general setting persists between tests, so it is switched back off in the
                // finally block.
                SettingsManager.OnValueChange("shootToStart", true, SettingsManager.SettingType.General);
                try
                {
                    // Changing the target turns the label to Custom; the defaults button then
                    // restores the preset.
                    host.Execute("press changeTargetBtn");
                    Assert.Equal("Custom", Drill.Text("difficultySelectorLabel"));
                    host.Execute("press goDefaultValsBtn");
                    // A shot at an empty point starts the course when shoot-to-start is on.
                    Drill.Click(host, new Vector3(0f, 5f, 30f));
                    Assert.True(host.RunUntil(() => Manager.IsActive, 2f));
                    Assert.Equal("STAGE 1-1", Drill.Text("stageTitleText"));
                    Assert.Equal("3 yards", Drill.Text("stageDistance"));
                    foreach (string next in new[] { "STAGE 2-1", null })
                    {
                        // The first stage starts by a shot, the next (shots blocked for 2 s after a stage) by the button.
                        if (next != null) Drill.Click(host, new Vector3(0f, 5f, 30f));
                        else host.Execute("press continueToNextStageBtn");
                        // 25 shots a stage: the second stage ends with five misses.
                        for (int shot = 0; shot < 25; shot++) Drill.Click(host, next == null && shot >= 20 ? new Vector3(0f, 5f, 30f) : Target);
                        // The title must move on to STAGE 2-1 within 3 s.
                        if (next != null) Assert.True(host.RunUntil(() => Drill.Text("stageTitleText") == next, 3f));
                    }
                    Assert.True(host.RunUntil(() => Object.FindObjectOfType<ScoreBoardNameSelectionManager>() != null, 2f));
                    host.Execute("press skipBtn");
                    Assert.True(host.RunUntil(Drill.Shown<FbqEndMenu>, 2f));
                    // 25 hits in stage 1 plus 20 in stage 2 give 45/50, which is 90%.
                    Assert.Equal("45/50 - 90%", Drill.Text("scoreText"));
                    Assert.Equal("Instructor: PASSED", Drill.Text("instructorPassText"));
                    Assert.Equal("Normal: PASSED", Drill.Text("normalPassText"));

                    host.Execute("press analysisBtn");
                    Assert.Contains("Total hits: 45", Drill.Text("generalDataText"));

                    // A course stopped after five hits fails both levels.
                    host.Execute("press exit");
                    host.Execute("press restartBtn");
                    Assert.True(host.RunUntil(() => Manager.IsActive, 2f));
                    // After a restart the button starts the stage, and 5 hits before quitting give
                    // 5/50, which is 10%.
                    host.Execute("press continueToNextStageBtn");
                    for (int shot = 0; shot < 5; shot++) Drill.Click(host, Target);
                    host.Execute("press instaExitBTN");
                    Assert.True(host.RunUntil(Drill.Shown<FbqEndMenu>, 4f));
                    Assert.Equal("5/50 - 10%", Drill.Text("scoreText"));
                    Assert.Equal("Instructor: FAILED", Drill.Text("instructorPassText"));
                    Assert.Equal("Normal: FAILED", Drill.Text("normalPassText"));
                }
                finally
                {
                    SettingsManager.OnValueChange("shootToStart", false, SettingsManager.SettingType.General);
                }
            }
        }
    }
}
