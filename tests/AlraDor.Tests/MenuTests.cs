/*
 * Drives the main menu, settings, calibration, pause menu, drill loading, leaderboard, statistics
 * and dizzy-mode scenes through a Host by firing button presses and input actions, then checks
 * what the scenes show on screen and hold in their static managers. Text and Shown find scene
 * objects by name, and Answer replies to a confirmation window. Tests share the scene state,
 * PlayerPrefs and static managers. Several of them undo what they change, such as the offsets, the
 * shooter index, the culture and the shoot-to-start setting, so later tests begin from the same
 * state.
 */
using System.Linq;
using AlraDor.API;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDorHost;
using Cinemachine;
using Michsky.LSS;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using Xunit;

namespace AlraDor.Tests
{
    /// <summary>
    /// In the shared xUnit collection these classes never run in parallel, because they all drive
    /// the same engine and static managers.
    /// </summary>
    [Collection("Engine")]
    public class MenuTests
    {
        /// <summary>
        /// Returns the text of the first TMP_Text with that object name. First throws if no such
        /// text object exists, so a missing label fails the test at once.
        /// </summary>
        internal static string Text(string name) => Object.FindObjectsOfType<TMP_Text>().First(t => t.name == name).text;

        /// <summary>
        /// A view counts as shown only when its canvas group alpha is exactly 1, so a view still
        /// fading in or out reads as hidden.
        /// </summary>
        private static bool Shown(string view) => Object.FindObjectsOfType<ViewBase>().First(v => v.name == view).cg.alpha == 1f;

        // Answers the open confirmation window with its Enter (confirm) or Escape (cancel) key.
        private static void Answer(Host host, bool confirm)
        {
            // Fails early if no confirmation window is open, rather than sending a key that
            // nothing would handle.
            Assert.True(ConfirmationWindowManager.IsActive);
            InputHost.TriggerAction(confirm ? "Enter" : "Escape");
            // Runs 0.1 seconds so the window can act on the answer before the caller checks the
            // outcome.
            host.Run(0.1f);
        }

        [Fact]
        public void MainMenuShowsLicenceNoticeVersionWindowPagesSettingsUserInfoAndExitsAfterConfirmation()
        {
            // Points the API at the local backend with a newer server version, so the version
            // check finds a mismatch and opens its window.
            Backend.BackendServer.Start(Backend.BackendServer.Address);
            APIConfig.ChangeURL(Backend.BackendServer.Address);
            Backend.BackendServer.Version = "9.9.9";
            using (var host = new Host("Loader"))
            {
                host.Run(0.1f);
                host.Execute("press hideWarningBTN");
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 3f));
                Assert.True(host.RunUntil(() => Shown("VersionCheckWindow"), 5f));
                // The window's texts below must still show 9.9.9, the server version read at the
                // check and not the backend's current one.
                Backend.BackendServer.Version = "1.0.0";
                Assert.Equal(new[] { "1.0.0", "9.9.9" }, new[] { Text("clientVersionText"), Text("serverVersionText") });
                Assert.False(LicenseManager.IsLicensed);
                Assert.Equal("No licence: NORMETIX Hub not connected", Text("NotLicensedNotice"));
                // The Exit action closes the version window at once, with no wait.
                host.Execute("action Exit");
                Assert.False(Shown("VersionCheckWindow"));

                // Moving to page two slides page one left by one full screen width.
                host.Execute("press nextMenuBtn");
                Assert.True(GameObject.Find("DrillPage2").activeInHierarchy);
                Assert.Equal(-Screen.width, GameObject.Find("DrillPage1").transform.position.x);
                // While Settings is open the UI sound is muted, and closing it with exitBTN
                // unmutes it.
                host.Execute("press showSettings");
                Assert.True(Shown("Settings") && SoundManager.Instance.Data.MuteUI);
                host.Execute("press exitBTN");
                Assert.False(Shown("Settings") || SoundManager.Instance.Data.MuteUI);
                host.Execute("press userInfoBtn");
                Assert.True(host.RunUntil(() => Shown("UserInfo"), 2f));
                host.Execute("press closeBTN");
                Assert.True(Shown("MainMenu"));

                // A cancelled exit leaves the game running, and only the confirmed second try sets
                // Quitting.
                host.Execute("press exitGameBtn");
                Answer(host, false);
                Assert.False(host.Quitting);
                host.Execute("press exitGameBtn");
                Answer(host, true);
                Assert.True(host.Quitting);
            }
        }

        [Fact]
        public void SettingsViewShowsHubStateResetsDefaultsAndWipesAllDataAfterConfirmation()
        {
            using (var host = new Host("MainMenu"))
            {
                host.Frame();
                host.Execute("press showSettings");
                Assert.Equal("Range 1 version: 1.0.0", Text("versionText"));
                Assert.Equal("NORMETIX Hub not connected", Text("consoleConnectedText"));
                host.Execute("press openCreditsBTN");
                Assert.True(host.RunUntil(() => host.Print().Contains("creditsText"), 1f));
                host.Execute("press closeCreditsBTN");
                Assert.True(host.RunUntil(() => !host.Print().Contains("creditsText"), 1f));
                // Switches dizzy mode on through the same change handler the settings widgets use,
                // so the reset to defaults below has a value to undo.
                SettingsManager.OnValueChange("isEnabled", true, SettingsManager.SettingType.DizzyMode);
                host.Execute("press defaultBTN");
                Answer(host, true);
                Assert.False(SettingsManager.Data.DizzyMode.IsEnabled);

                // Writes a PlayerPrefs key and a file under the save path, so the wipe can be
                // checked to remove both.
                PlayerPrefs.SetInt("menuTest", 1);
                string file = GenericSaveSystem.GetPath("wipe.txt");
                System.IO.File.WriteAllText(file, "x");
                host.Execute("press resetSavedDataBTN");
                // Cancelling the wipe keeps the file, and confirming it removes the file and the
                // key and quits within 2 seconds.
                Answer(host, false);
                Assert.True(System.IO.File.Exists(file));
                host.Execute("press resetSavedDataBTN");
                Answer(host, true);
                Assert.True(host.RunUntil(() => host.Quitting, 2f));
                Assert.False(System.IO.File.Exists(file) || PlayerPrefs.HasKey("menuTest"));
                // Switches the statistics state back on after the wipe, because later tests in the
                // collection read the statistics counters.
                StatisticsSaveSystem.SetStatisticsState(true);
            }
        }

        [Fact]
        public void CalibrationGivesTheMeanOfTheBestShotsMinusTheCentreAndOpensTheDetectionAreaWindow()
        {
            using (var host = new Host("Calibration"))
            {
                host.Frame();
                // Uses the best 2 of the 3 shots. The shots at (980, 560) and (1000, 580) average
                // to (990, 570), and an offset of 30/30 means a centre of (960, 540). The far shot
                // at (1300, 900) is left out.
                host.Execute("type _useBestShootsSlider 2");
                host.Execute("press _startButton");
                foreach (string shot in new[] { "click 980 560", "click 1300 900", "click 1000 580" }) host.Execute(shot);
                Assert.Equal("Evaluated Offset -> X: 30 Y: 30", Text("offsetCalculatorText"));
                // Pressed twice, set-offset keeps (30, 30) for shooter index 0 and does not add
                // the offset on top of itself.
                host.Execute("press _setIffsetBtn");
                Assert.Equal(new Vector2(30f, 30f), CalibrationHandler.GetOffset(0));
                host.Execute("press _setIffsetBtn");
                Assert.Equal(new Vector2(30f, 30f), CalibrationHandler.GetOffset(0));
                Assert.StartsWith("Shooter 1 offset -> X: 30 Y: 30", Text("currentPlayer1OffsetText"));

                // While the detection area window is open, StartGame starts nothing. After Any
                // closes it, StartGame starts a run, and the _forceEnd object appears.
                host.Execute("press _detectionAreaSelector");
                Assert.True(Shown("DetectionAreaSelector"));
                host.Execute("action StartGame");
                Assert.False(GameObject.Find("_forceEnd") != null);
                host.Execute("action Any");
                Assert.False(Shown("DetectionAreaSelector"));
                host.Execute("action StartGame");
                Assert.True(GameObject.Find("_forceEnd") != null);
                // Clears the offsets set above, so no calibration offset is left for later tests.
                host.Execute("press _resetOffsets");
            }
        }

        [Fact]
        public void PauseMenuFreezesTimeResumesOpensSettingsSwitchesShooterAndLoadsTheMainMenu()
        {
            using (var host = new Host("Calibration"))
            {
                host.Frame();
                // A second shooter is added, so the pause menu's profile selector can choose index
                // 1.
                host.Execute("press addPlayerBtn");
                host.Execute("action Exit");
                Assert.True(Shown("PauseMenu") && PauseMenuManager.IsPauseMenuOn);
                // The pause menu stops time with a time scale of 0. Resuming and loading the main
                // menu both set it back to 1.
                Assert.Equal(0f, Time.timeScale);
                host.Execute("press resumeBTN");
                Assert.Equal(1f, Time.timeScale);
                host.Execute("action Exit");
                host.Execute("press showSettingsBTN");
                Assert.True(Shown("Settings"));
                host.Execute("press exitBTN");
                Assert.True(Shown("PauseMenu"));
                // Choosing the second profile in the pause menu sets the primary calibration
                // profile index to 1, and that index stays set when the scene changes.
                host.Execute("type profileSelector 1");
                Assert.Equal(1, CalibrationHandler.PrimaryCalibrationProfileIndex);
                host.Execute("press loadMainMenuBTN");
                Assert.Equal(1f, Time.timeScale);
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 2f));

                // The next scene's pause menu opens on the shooter still active.
                host.Frame();
                host.Execute("press spsBTN");
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 9, 2f));
                host.Execute("action Exit");
                Assert.Equal("Shooter 2", Text("profileSelectorLabel"));
                Assert.Equal(1, CalibrationHandler.PrimaryCalibrationProfileIndex);
                // Sets the shooter back to index 0 so later tests start on the first shooter.
                host.Execute("type profileSelector 0");
                host.Execute("press resumeBTN");
            }
        }

        [Fact]
        public void DrillButtonLoadsItsSceneAndTheHotkeyReturnsToTheMainMenu()
        {
            using (var host = new Host("MainMenu"))
            {
                // Scene 10 has no drill in this code: the shot handler's scene event throws, and the run goes on.
                host.Frame();
                // The drill button sits on the second menu page, so the page is turned first.
                host.Execute("press nextMenuBtn");
                host.Execute("press ctsBTN");
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 10, 2f));
                // Without Control held, the LoadMainMenu action leaves the scene where it is. With
                // Control held, the action returns to build index 1.
                host.Execute("action LoadMainMenu");
                Assert.Equal(10, SceneManager.GetActiveScene().buildIndex);
                host.Execute("hold Control");
                host.Execute("action LoadMainMenu");
                host.Execute("hold Control 0");
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 2f));
                // The loading screen is found in the main menu before the drill button is pressed.
                // Its title shows the drill's name while the scene at build index 4 loads.
                LoadingScreen loading = Object.FindObjectOfType<LoadingScreen>();
                host.Frame();
                host.Execute("press aptBTN");
                Assert.Equal("AptDrill", loading.titleObj.text);
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 4, 2f));
            }
        }

        [Fact]
        public void LeaderboardShowsTheScoreboardFileSorted()
        {
            using (var host = new Host("MainMenu"))
            {
                host.Frame();
                // Empties the RRT category at index 2 before two time records are written to it
                // directly. The board must then list them fastest first, no matter the order they
                // were written in.
                ScoreBoardManager.ClearCategory("RRT", 2);
                var board = new ScoreBoardManager.LeaderBoard("RRT", true, false, 2, true);
                board.RegisterNewRecord("Slow", 20.5f, 10f, ScoreBoardManager.ScoreboardCategory.Time);
                board.RegisterNewRecord("Fast", 12.25f, 30f, ScoreBoardManager.ScoreboardCategory.Time);
                host.Execute("press scoreboardBtn");
                host.Execute("press Board_rrtBTN");
                host.Frame();
                Assert.Equal("Running Rail Targets - Time", Text("Board_categoryTitle"));
                // The cloned row texts run rank, name, time in order, and times show two decimals
                // with an "s" suffix, so 20.5 becomes 20.50s.
                var rows = Object.FindObjectsOfType<TMP_Text>().Where(t => t.name == "Board_textObject(Clone)").Select(t => t.text).ToList();
                Assert.Equal(new[] { "1.", "Fast", "12.25s", "2.", "Slow", "20.50s" }, rows);

                // Opened again on a machine set to a locale with a decimal comma, the rows do not load; the file keeps them.
                var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // Under a culture with a decimal comma, reopening the board must leave the stored
                // file untouched. The finally block puts the thread's culture back even if a press
                // throws, so later tests keep the culture they started with.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
                try
                {
                    host.Execute("press Board_aptBTN");
                    host.Execute("press Board_rrtBTN");
                    host.Run(0.5f);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
                // The file keeps dot-decimal values, such as 20.5 as written rather than 20.50.
                // Backslashes in the path are turned into forward slashes before the read.
                string stored = System.IO.File.ReadAllText(ScoreBoardManager.GeneratePath("RRT", 2, true).Replace('\\', '/'));
                Assert.Contains("Fast,12.25,30", stored);
                Assert.Contains("Slow,20.5,10", stored);
            }
        }

        [Fact]
        public void GeneralStatisticsCountOpeningsAndTheTimeSpent()
        {
            // Reads the counters before the host starts, so the host's own opening and its 0.5
            // seconds of run time show up as the difference.
            var before = new GeneralStatisticsCategory();
            int opened = before.GetInt(GeneralStatisticsCategory.TIMES_OPENED);
            float hours = before.GetFloat(GeneralStatisticsCategory.TOTAL_TIME_SPEND);
            using (var host = new Host("MainMenu"))
            {
                host.Run(0.5f);
            }
            var after = new GeneralStatisticsCategory();
            Assert.Equal(opened + 1, after.GetInt(GeneralStatisticsCategory.TIMES_OPENED));
            // The total time is kept in hours. Multiplying the difference by 3600 gives seconds,
            // which must fall between 0.4 and 2 for a 0.5 second run.
            Assert.InRange((after.GetFloat(GeneralStatisticsCategory.TOTAL_TIME_SPEND) - hours) * 3600f, 0.4f, 2f);
        }

        [Fact]
        public void DizzyModeSwitchedOnShakesTheViewWhileADrillRunsAndFadesOutAtItsEnd()
        {
            using (Host host = CoreSettingsTests.Start(11))
            {
                host.Execute("press DizzyModeSettingsManager_dizzyModeToggle");
                Assert.True(SettingsManager.Data.DizzyMode.IsEnabled);
                // The dizzy camera's Perlin noise gain and the post-processing volume weight are
                // the two sides of the effect. Both read 1 while it runs and 0 after the fade-out.
                var shake = GameObject.Find("DizzyModeCamera").GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
                Volume volume = Object.FindObjectOfType<Volume>();
                // Setting the time scale to 20 makes the drill's timed start and end go by within
                // the 2 second waits. It is set again at 269 because the pause menu's resume put
                // it back to 1.
                Time.timeScale = 20f;
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => volume.weight == 1f, 2f));
                Assert.Equal(1f, shake.m_AmplitudeGain);
                host.Execute("press instaExitBTN");
                Assert.True(host.RunUntil(() => volume.weight == 0f && shake.m_AmplitudeGain == 0f, 2f));

                // Switched off from the pause menu's settings while the effect is on: it still fades out at the round's end.
                Assert.True(host.RunUntil(() => host.Print().Contains("restartBtn"), 2f));
                host.Execute("press restartBtn");
                Assert.True(host.RunUntil(() => volume.weight == 1f, 2f));
                host.Execute("action Exit");
                host.Execute("press showSettingsBTN");
                host.Execute("press DizzyModeSettingsManager_dizzyModeToggle");
                Assert.False(SettingsManager.Data.DizzyMode.IsEnabled);
                host.Execute("press exitBTN");
                host.Execute("press resumeBTN");
                Time.timeScale = 20f;
                host.Execute("press instaExitBTN");
                Assert.True(host.RunUntil(() => volume.weight == 0f && shake.m_AmplitudeGain == 0f, 2f));
            }
        }
    }
}
