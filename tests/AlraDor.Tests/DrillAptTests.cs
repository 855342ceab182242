/*
 * Holds the helpers every drill test uses and the APT drill tests run in scene 4. Drill starts a
 * drill scene with its defaults, turns world points into click commands, reads texts and views,
 * and handles scoreboard files and the name prompt. DrillAptTests reads the manager and its
 * private analysis data, and ShootRound plays a round to the end by clicking each target that
 * appears. The tests check the preset and custom rounds, their analysis figures and statistics,
 * the decoy mode's penalties, and that a round left for the main menu leaves nothing behind for
 * the next visit.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.Normetix.AppearingTargets;
using AlraDorHost;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    // What the drill tests share: starting a drill scene, clicking at objects, reading texts.
    internal static class Drill
    {
        /// <summary>
        /// Starts the Host at the given build index and lets it run 0.1 s before the defaults
        /// button is pressed.
        /// </summary>
        public static Host Start(int scene)
        {
            var host = new Host(scene);
            host.Run(0.1f);
            // The saved configuration of an earlier run gives way to the defaults.
            host.Execute("press goDefaultValsBtn");
            return host;
        }

        // A shot at that point as the camera (the main one unless named) sees it.
        public static void Click(Host host, Vector3 world, Camera camera = null)
        {
            // WorldToScreenPoint gives pixel coordinates with the origin at the bottom left; the
            // depth it returns is dropped.
            Vector3 p = (camera ?? Camera.main).WorldToScreenPoint(world);
            // Invariant culture keeps the decimal point a dot under any locale, e.g. 512.5 rather
            // than 512,5.
            host.Execute(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", p.x, p.y));
        }

        /// <summary>
        /// Only active texts are searched; when several share a name the last one found wins, and
        /// it throws when there is none.
        /// </summary>
        public static string Text(string name) => Object.FindObjectsOfType<TMP_Text>().Last(t => t.name == name).text;

        /// <summary>
        /// True when any view of type T is fully opaque; false while every one of them is hidden or
        /// part way through a fade.
        /// </summary>
        public static bool Shown<T>() where T : ViewBase => Object.FindObjectsOfType<T>().Any(v => v.cg.alpha == 1f);

        public static T Widget<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(t => t.name == name);

        // A board's CSV file as the save stand-in keeps it.
        public static string Board(string key, int difficulty, bool time) => ScoreBoardManager.GeneratePath(key, difficulty, time).Replace('\\', '/');

        // The board's CSV files removed, so a run places in the top ten.
        public static void ClearBoard(string key, int difficulty)
        {
            // File.Delete does nothing when the file is absent, so clearing a board that was never
            // written passes.
            File.Delete(Board(key, difficulty, true));
            File.Delete(Board(key, difficulty, false));
        }

        // Answers the name prompt with a name and leaves the board shown after it.
        public static void EnterName(Host host, string name)
        {
            // Waits up to 3 s for the name prompt, then up to 2 s for the board once the name is
            // saved.
            Assert.True(host.RunUntil(() => Object.FindObjectOfType<ScoreBoardNameSelectionManager>() != null, 3f));
            host.Execute("type inputField " + name);
            host.Execute("press saveBtn");
            Assert.True(host.RunUntil(Shown<ScoreBoardUIManager>, 2f));
            host.Execute("press continueButton");
        }

        /// <summary>
        /// Reads an integer counter from the statistics held in memory.
        /// </summary>
        public static int Stat(string token) => StatisticsSaveSystem.GetObjectFromStatistics<int>(token);

        // The figures as the statistics file holds them for the next start.
        public static Dictionary<string, object> Saved() => GenericSaveSystem.Load<Dictionary<string, object>>("normetix_statistics", GenericSaveSystem.GetPath(@"Stats\statistics.txt"));
    }

    [Collection("Engine")]
    public class DrillAptTests
    {
        /// <summary>
        /// Null while no AptManager is loaded, which the menu test uses to wait for the drill
        /// scene.
        /// </summary>
        internal static AptManager Manager => Object.FindObjectOfType<AptManager>();

        /// <summary>
        /// Reads the analysis manager from the private analysisManager field of AptManager.
        /// </summary>
        private static AptAnalysisManager.AptAnalysisData Data => ((AptAnalysisManager)Registry.GetField(Manager, "analysisManager")).data;

        /// <summary>
        /// Only activated targets count, so targets that are present but not yet activated are
        /// never clicked.
        /// </summary>
        private static List<AptTarget> Active => Object.FindObjectsOfType<AptTarget>().Where(t => t.IsActivated).ToList();

        // Shoots every target as it appears until the round ends, each shown to seen before its shot; one
        // miss beside them first unless told otherwise.
        internal static void ShootRound(Host host, bool missFirst = true, System.Action<AptTarget> seen = null)
        {
            // The miss is aimed at an empty point, so each round it plays counts exactly one shot
            // more than its hits.
            Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
            if (missFirst) Drill.Click(host, new Vector3(0f, 3f, 7f));
            // Each pass waits up to 3 s for a target or the end of the round; the loop stops when
            // the round has ended or the wait times out, and 30 passes at most keep it from
            // running forever.
            for (int i = 0; i < 30 && host.RunUntil(() => !Manager.IsActive || Active.Count > 0, 3f) && Manager.IsActive; i++)
            {
                seen?.Invoke(Active[0]);
                Drill.Click(host, Active[0].transform.position);
            }
        }

        [Fact]
        public void NormalPresetRoundEndsWithNameOnBoardAnalysisFiguresAndStatistics()
        {
            // Difficulty 2 is Normal; its board is cleared so the run places and the name prompt
            // appears.
            Drill.ClearBoard("APT", 2);
            using (Host host = Drill.Start(4))
            {
                // Counters are read before the round so the checks compare increments and not
                // totals.
                int played = Drill.Stat("APT_TimesPlayed");
                int shots = Drill.Stat("APT_TotalShots");
                // Choosing Easy, then moving the limiter, turns the label to Custom; choosing
                // Normal again restores the preset with no delay.
                host.Execute("type difficultySelector 1");
                Assert.Equal("Easy", Drill.Text("difficultySelectorLabel"));
                host.Execute("type targetLimiterSlider 4");
                Assert.Equal("Custom", Drill.Text("difficultySelectorLabel"));
                host.Execute("type difficultySelector 2");
                Assert.Equal(DrillDifficulty.Normal, Manager.config.drillDifficulty);
                Assert.Equal(0f, Manager.config.normDelay);

                host.Execute("press startGameBtn");
                // 0.3 s into the countdown it shows 1.
                host.Run(0.3f);
                Assert.Equal("1", Drill.Text("countdownText"));
                ShootRound(host);

                Drill.EnterName(host, "Dee");
                Assert.True(host.RunUntil(Drill.Shown<AptPostGameAnalysisUIManager>, 2f));
                Assert.Contains("Dee,", File.ReadAllText(Drill.Board("APT", 2, true)));
                // Five targets hit plus the one opening miss give 6 shots: 5 hits and 1 miss.
                Assert.Equal(6, Data.totalShots);
                Assert.Equal(1, Data.totalShotsMissed);
                Assert.Equal(5, Data.totalHits);
                Assert.StartsWith("Time: ", Drill.Text("timeText"));

                host.Execute("press analysisBtn");
                string figures = Drill.Text("generalDataText");
                Assert.Contains("Total shots: 6", figures);
                // 5 hits out of 6 shots is 83.33%.
                Assert.Contains("Hit percentage: 83.33%", figures);
                Assert.Equal(played + 1, Drill.Stat("APT_TimesPlayed"));
                Assert.Equal(shots + 6, Drill.Stat("APT_TotalShots"));
                // Stepping once and then showing all leaves the readout on shot 2.
                host.Execute("press inspectNextBtn");
                host.Execute("press inspectAllBtn");
                Assert.Equal("Analyzed shot: 2", Drill.Text("analyzedHitText"));

                // Reopened after Single target: it opens in Multi target on the round's own marks, and
                // Single target then inspects its copies.
                host.Execute("type analysisModeSelector 1");
                host.Execute("press exit");
                host.Execute("press analysisBtn");
                Assert.Equal("Multi target", Drill.Text("analysisModeSelectorLabel"));
                host.Execute("press inspectNextBtn");
                Assert.Equal("Analyzed shot: 2", Drill.Text("analyzedHitText"));
                host.Execute("type analysisModeSelector 1");
                host.Execute("press inspectNextBtn");
                Assert.Equal("Analyzed shot: 2", Drill.Text("analyzedHitText"));

                // A mode chosen again: Single target keeps one preview target, Multi target keeps the
                // round's own marks.
                Transform preview = (Transform)Registry.GetField(Registry.GetField(Manager, "analysisManager"), "previewSpawnPos");
                // Choosing Single target puts exactly one preview under the preview spawn point.
                host.Execute("type analysisModeSelector 1");
                host.Run(0.1f);
                Assert.Equal(1, preview.childCount);
                // Choosing Multi target twice must leave no destroyed mark in the analyzables
                // list.
                host.Execute("type analysisModeSelector 0");
                host.Execute("type analysisModeSelector 0");
                host.Run(0.1f);
                Assert.DoesNotContain(Data.analyzables, a => a == null);
                host.Execute("press inspectNextBtn");
                Assert.Equal("Analyzed shot: 2", Drill.Text("analyzedHitText"));
            }
            // Quitting from the drill: the times counted at the end reach the file.
            foreach (string time in new[] { "General_TotalTimeSpent", "APT_TotalTimeSpent" }) Assert.Equal(StatisticsSaveSystem.GetObjectFromStatistics<float>(time), Drill.Saved()[time]);
        }
        /// <summary>
        /// The multi target and no-shoot modes run with a limit of 3 targets and short delays.
        /// </summary>
        [Fact]
        public void MultiTargetAndNoShootModesEndAtTheLimitWithDecoyShotsAsMisses()
        {
            using (Host host = Drill.Start(4))
            {
                // Limit 3 with a 0.2 s delay in multi target mode: the round ends after 3 hits.
                host.Execute("type targetLimiterSlider 3");
                host.Execute("type multiTargetDelaySlider 0.2");
                host.Execute("type gameModeSelector 1");
                Assert.Equal(AptManager.AptGameMode.MultiTarget, Manager.config.gameMode);
                host.Execute("press startGameBtn");
                ShootRound(host);
                Assert.True(host.RunUntil(Drill.Shown<AptPostGameAnalysisUIManager>, 2f));
                Assert.Equal(3, Data.totalHits);

                // Mode 2 spawns a decoy 75% of the time and charges penalties; here the round is
                // played without an opening miss.
                host.Execute("press reconfigureBtn");
                host.Execute("type gameModeSelector 2");
                host.Execute("type clrSpawnDelay 0.2");
                host.Execute("type clrImpostorSpawnChance 75");
                host.Execute("press enablePenalties");
                host.Execute("press startGameBtn");
                int decoys = 0;
                // Each target is checked before its shot, so decoys counts the decoys that were
                // shot.
                ShootRound(host, false, t => decoys += t.isImpostor ? 1 : 0);
                Assert.True(host.RunUntil(Drill.Shown<AptPostGameAnalysisUIManager>, 2f));
                // Decoys count toward the limit of 3, and each shot decoy is recorded as a miss.
                Assert.Equal(3, Data.totalHits + decoys);
                Assert.Equal(decoys, Data.totalShotsMissed);
                // A shot decoy costs the miss (1 s) and the decoy penalty (2 s).
                Assert.Equal(decoys * 3f, Data.penaltyTime);
            }
        }

        /// <summary>
        /// Leaves a round part way for the main menu and checks that the next APT round starts with
        /// clean analysis data.
        /// </summary>
        [Fact]
        public void ARoundLeftForTheMainMenuLeavesTheNextVisitsShotsToItsOwnAnalysis()
        {
            using (Host host = Drill.Start(4))
            {
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => Manager.IsActive, 3f));
                // The miss in the first round must not show up in the second round's figures.
                Drill.Click(host, new Vector3(0f, 3f, 7f));
                host.Execute("action Exit");
                host.Execute("press loadMainMenuBTN");
                Assert.True(host.RunUntil(() => Object.FindObjectOfType<MainMenuManager>() != null, 3f));
                host.Frame();
                host.Execute("press aptBTN");
                // Manager is null until the APT scene has loaded again.
                Assert.True(host.RunUntil(() => Manager != null, 3f));
                host.Frame();
                host.Execute("press goDefaultValsBtn");
                host.Execute("press startGameBtn");
                ShootRound(host, false);
                // With no opening miss, the second round counts 5 shots and 5 hits; the earlier
                // miss is gone.
                Assert.Equal(5, Data.totalHits);
                Assert.Equal(5, Data.totalShots);
            }
        }
    }
}
