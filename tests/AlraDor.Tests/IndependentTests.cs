/*
 * Tests menus and services outside the drills: sign-in with accounts taken from an environment
 * variable, backend connection and consent at start, view and overlay navigation, saved and
 * tampered statistics, CSV scoreboards and save systems, the custom target editor, and the demo
 * objects of the Independent scene. Find and Text come from the static imports. Each test puts
 * back the static state it changes, such as event handlers, environment variables, settings and
 * files, in finally or after its host, because static state outlives a test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlraDor.API;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDorHost;
using Backend;
using Cinemachine;
using Michsky.MUIP;
using MoreMountains.Feedbacks;
using NormetixServices;
using TMPro;
using Tayx.Graphy;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static AlraDor.Tests.CoreTests;
using static AlraDor.Tests.MenuTests;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class IndependentTests
    {
        /// <summary>
        /// A view counts as shown only at an alpha of exactly 1.
        /// </summary>
        private static bool Shown(string view) => Find<CanvasGroup>(view).alpha == 1f;

        [Fact]
        public void AnAccountFromTheSettingSignsInAfterWrongAndEmptyPasswordsAndShowsItsProfile()
        {
            // A fresh name for each run, made of 8 hex characters of a GUID.
            string user = "w4-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Entries are name:password pairs separated by commas, and the login below uses the
            // second one.
            Environment.SetEnvironmentVariable("ALRADOR_ACCOUNTS", "someone:else," + user + ":secret");
            try
            {
                using (var host = new Host("MainMenu"))
                {
                    // One frame lets the menu start before any button is pressed.
                    host.Frame();
                    host.Execute("press userInfoBtn");
                    host.Run(0.1f);
                    // Logging out requires a new login, as asserted.
                    host.Execute("press logoutBTN");
                    Assert.True(host.RunUntil(() => Find<RectTransform>("LoginVisuals").gameObject.activeSelf, 2f));
                    Assert.True(AuthenticationHandler.Instance.RequiresRelogin);
                    host.Execute($"type usernameInput {user}");
                    host.Execute("type passwordInput wrong");
                    host.Execute("press loginBtn");
                    // A wrong password for a known user gives this error.
                    Assert.True(host.RunUntil(() => Text("errorMessageText") == "Wrong password.", 2f));
                    // Typing with no value empties the password, so the empty-field error follows.
                    host.Execute("type passwordInput");
                    host.Execute("press loginBtn");
                    Assert.True(host.RunUntil(() => Text("errorMessageText") == "Username and password must not be empty.", 2f));
                    host.Execute("type passwordInput secret");
                    // Enter submits the form just as the login button does.
                    host.Execute("action Enter");
                    Assert.True(host.RunUntil(() => !Find<RectTransform>("LoginVisuals").gameObject.activeSelf, 2f));
                    Assert.False(AuthenticationHandler.Instance.RequiresRelogin);
                    host.Execute("press userInfoBtn");
                    Assert.True(host.RunUntil(() => Text("usernameText") == "Username: " + user, 2f));
                    // A signed-in profile hides the offline visuals.
                    Assert.False(Find<RectTransform>("offlineVisuals").gameObject.activeSelf);
                }
            }
            finally
            {
                // Cleared so that later hosts see no extra accounts.
                Environment.SetEnvironmentVariable("ALRADOR_ACCOUNTS", null);
            }
        }

        [Fact]
        public void ServicesAtStartReportTheConnectionAlertAnOutdatedVersionAndTheMainMenuAsksConsentUntilAnswered()
        {
            // Starts a running server at the configured address, with a newer version than the
            // client's.
            BackendServer.Start(BackendServer.Address);
            APIConfig.ChangeURL(BackendServer.Address);
            BackendServer.Version = "9.9.9";
            // Without this key the main menu asks for consent.
            PPSaveSystemManager.Remove("consentFilled");
            int connected = 0, failed = 0;
            string outdated = null;
            // The handlers are kept in locals so that the same delegates can be removed in
            // finally.
            HIBackendManager.OnGeneralEvent onConnected = () => connected++;
            HIBackendManager.OnGeneralEvent onFailed = () => failed++;
            HIBackendManager.OnNewVersion onOutdated = v => outdated = v;
            HIBackendManager.e_OnConnectionEstablished += onConnected;
            HIBackendManager.e_OnConnectionFailed += onFailed;
            HIBackendManager.e_OnOutdatedVersionDetected += onOutdated;
            try
            {
                using (var host = new Host(0))
                {
                    // The host must report one connection and the server's version as outdated.
                    Assert.True(host.RunUntil(() => connected == 1 && outdated == "9.9.9", 5f));
                    Assert.True(HIBackendManager.ConsentIsRequested && HIBackendManager.NewVersionAlert);
                    host.Execute("press hideWarningBTN");
                    // Hiding the warning moves on to build index 1, where the consent window
                    // opens.
                    Assert.True(host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1 && Shown("HelpImproveWindow"), 5f));
                    host.Execute("press disagreeBTN");
                    host.Run(0.3f);
                    Assert.False(Shown("HelpImproveWindow") || HIBackendManager.ConsentIsRequested || HIBackendManager.CollectAnalysisData);
                    // Disagreeing stores consent as filled and analysis collection as off.
                    Assert.Equal(new[] { 1, 0 }, new[] { PPSaveSystemManager.GetInt("consentFilled"), PPSaveSystemManager.GetInt("analysisCollectingEnabled") });
                }
                BackendServer.Version = "1.0.0";
                // The second start meets a failing server; the alert is reset so the version is
                // not reported again.
                BackendServer.Functional = false;
                HIBackendManager.ResetNewVersionAlert();
                using (var host = new Host(0))
                {
                    Assert.True(host.RunUntil(() => failed == 1, 5f));
                    // No new connection is made, so the count stays at the first one.
                    Assert.Equal(1, connected);
                    host.Execute("press hideWarningBTN");
                    Assert.True(host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1, 3f));
                    host.Run(0.3f);
                    // Consent was stored in the first run, so it is not asked again, and no
                    // version alert shows after the reset.
                    Assert.False(Shown("HelpImproveWindow") || HIBackendManager.ConsentIsRequested || HIBackendManager.NewVersionAlert);
                    Assert.True(HIBackendManager.FilledDataColleting);
                }
            }
            finally
            {
                HIBackendManager.e_OnConnectionEstablished -= onConnected;
                HIBackendManager.e_OnConnectionFailed -= onFailed;
                BackendServer.Functional = true;
                HIBackendManager.e_OnOutdatedVersionDetected -= onOutdated;
                BackendServer.Version = "1.0.0";
                HIBackendManager.ResetNewVersionAlert();
            }
        }

        [Fact]
        public void BackReturnsToThePreviousViewOverlaysStackInOrderAndTheExitKeyClosesTheTopOverlay()
        {
            using (var host = new Host("Independent"))
            {
                // Counts pause-menu starts, to show that Exit opens the pause menu only once no
                // overlay is left.
                int pauses = 0;
                UIManager.OnPauseMenuStart onPause = () => pauses++;
                UIManager.e_OnPauseMenuStart += onPause;
                try
                {
                    Assert.True(Shown("StatisticsOverview"));
                    // Opening these views hides the statistics overview behind them.
                    foreach (string show in new[] { "startEditor", "showUserInfo", "showVersion", "showDetectionArea" }) host.Execute("press " + show);
                    Assert.False(Shown("StatisticsOverview"));
                    Assert.True(Shown("CustomTargetEditor") && Shown("UserInfo") && Shown("DetectionAreaSelector"));
                    // The version window is hidden directly rather than through Exit.
                    UIManager.Hide<VersionCheckWindow>();
                    // Overlays get sorting orders in the order they were opened: UserInfo at 16
                    // and the detection area above it at 17.
                    Assert.Equal(new[] { 16, 17 }, new[] { "UserInfo", "DetectionAreaSelector" }.Select(v => Find<Canvas>(v).sortingOrder));

                    host.Execute("action Exit");
                    // Each Exit closes the top overlay, first the detection area and then the user
                    // info.
                    host.Execute("action Exit");
                    Assert.False(Shown("DetectionAreaSelector") || Shown("UserInfo"));
                    // The editor is not closed by these Exits.
                    Assert.True(Shown("CustomTargetEditor"));
                    host.Execute("press showVersion");
                    // With the other overlays closed, the version window takes the freed order 16.
                    Assert.Equal(16, Find<Canvas>("VersionCheckWindow").sortingOrder);
                    host.Execute("action Exit");
                    // Closing an overlay does not start the pause menu.
                    Assert.Equal(0, pauses);
                    host.Execute("press exitEditorBNT");
                    Assert.True(Shown("StatisticsOverview"));
                    host.Execute("action Exit");
                    // With no overlay left and the overview back, Exit starts the pause menu once.
                    Assert.Equal(1, pauses);
                }
                finally
                {
                    UIManager.e_OnPauseMenuStart -= onPause;
                }
            }
        }

        [Fact]
        public void ARoundReachesTheDiskAtQuitTheMainMenuOverviewShowsItWithNoDataForMissingKeysAndWipesAfterConfirmation()
        {
            // Statistics saving is switched on for this test.
            StatisticsSaveSystem.SetStatisticsState(true);
            int played, penalized;
            using (Host host = Drill.Start(4))
            {
                // Read after the start, so the checks are relative to the totals already saved.
                played = Drill.Stat("APT_TimesPlayed");
                penalized = Drill.Stat("APT_TimesPenalized");
                host.Execute("type targetLimiterSlider 1");
                host.Execute("press enablePenalties");
                host.Execute("press startGameBtn");
                // Two misses change one entry twice before the round's changes are saved.
                Assert.True(host.RunUntil(() => DrillAptTests.Manager.IsActive, 3f));
                Drill.Click(host, new Vector3(0f, 3f, 7f));
                DrillAptTests.ShootRound(host, true);
                // Waits until the round's statistics are counted in memory.
                Assert.True(host.RunUntil(() => Drill.Stat("APT_TimesPlayed") == played + 1, 3f));
                Assert.Equal(penalized + 2, Drill.Stat("APT_TimesPenalized"));
                // quit returns false, and the host is disposed after it; the played count must
                // then be on disk.
                Assert.False(host.Execute("quit"));
            }
            // The saved data, read after the host has closed, includes the round.
            Assert.Equal(played + 1, Drill.Saved()["APT_TimesPlayed"]);

            using (var host = new Host("MainMenu"))
            {
                host.Frame();
                host.Execute("press scoreboardBtn");
                host.Execute("press Board_statisticsBTN");
                host.Execute("press aptBtn");
                host.Run(0.4f);
                // The APT page lists times played first.
                Assert.Equal(new[] { "Stats for: APT", "Times played", (played + 1).ToString() }, new[] { Text("generalTextTMP"), Text("StatName0"), Text("StatValue0") });
                host.Execute("press ctsBtn");
                host.Run(0.4f);
                // CTS has no saved keys, so its values read No data.
                Assert.Equal(new[] { "Stats for: CTS", "No data", "No data" }, new[] { Text("generalTextTMP"), Text("StatValue0"), Text("StatValue2") });

                host.Execute("press wipeDataBtn");
                Assert.True(ConfirmationWindowManager.IsActive);
                // Exit closes the confirmation without wiping, so the key stays saved.
                host.Execute("action Exit");
                host.Run(0.1f);
                Assert.False(ConfirmationWindowManager.IsActive);
                Assert.True(Drill.Saved().ContainsKey("APT_TimesPlayed"));
                host.Execute("press wipeDataBtn");
                host.Execute("press confirmButton");
                // Confirming wipes every saved statistic and returns the overview to General.
                Assert.True(host.RunUntil(() => Text("generalTextTMP") == "Stats for: General", 2f));
                Assert.Empty(Drill.Saved());
            }
        }

        [Fact]
        public void ACategoryWithATamperedValueStartsAgainFromItsDefaults()
        {
            StatisticsSaveSystem.SetStatisticsState(true);
            // Stores a string under a key that the category reads as an int.
            StatisticsSaveSystem.SaveDataToStatistics("General_TimesCalibrated", "tampered");
            var general = new GeneralStatisticsCategory();
            // The category starts again from its defaults, so the count is 0.
            Assert.Equal(0, general.GetInt(GeneralStatisticsCategory.TIMES_CALIBRATED));
            // The stored value also reads 0, so the default was written back.
            Assert.Equal(0, StatisticsSaveSystem.GetObjectFromStatistics<int>("General_TimesCalibrated"));
        }

        [Fact]
        public void CsvTablesGenericSavesAndPlayerPrefsAreWrittenAndReadBack()
        {
            // A unique temp path, so runs never share a file.
            string path = Path.Combine(Path.GetTempPath(), "w4-" + Guid.NewGuid().ToString("N") + ".csv");
            var table = new ScoreBoardFile(path);
            table.AddRow(new object[] { "Ann", 12.5f, 30, "today" });
            table.AddRow(new object[] { "Bob", 11f, 40, "today" });
            // The rows are now header, Cid, Ann and Bob.
            table.InsertRow(1, new object[] { "Cid", 9f, 50, "now" });
            table.RemoveRow(2);
            var reread = new ScoreBoardFile(path);
            Assert.Equal(new[] { "Name", "Time", "Points", "TimeCreated" }, reread.GetRowValues(0));
            // After RemoveRow(2), row 2 reads an empty name and Bob stays at row 3; a new instance
            // on the same path reads this back from the file.
            Assert.Equal(new[] { "Cid", "", "Bob" }, new[] { 1, 2, 3 }.Select(r => reread.GetRowValues(r)[0]));
            table.Delete();
            // Delete removes the file itself.
            Assert.False(File.Exists(path));

            string save = GenericSaveSystem.GetPath("w4test.es3");
            GenericSaveSystem.Save(new List<int> { 1, 2 }, "numbers", save);
            Assert.Equal(new List<int> { 1, 2 }, GenericSaveSystem.Load<List<int>>("numbers", save));
            // A key that was never saved loads as null.
            Assert.Null(GenericSaveSystem.Load<List<int>>("missing", save));
            File.Delete(save);

            PPSaveSystemManager.SaveData("w4Float", 1.5f);
            Assert.Equal(1.5f, PPSaveSystemManager.GetFloat("w4Float"));
            // The value is stored in PlayerPrefs under the PPS_ prefix.
            Assert.True(PlayerPrefs.HasKey("PPS_w4Float"));
            PPSaveSystemManager.Remove("w4Float");
            // After removal, reading throws instead of returning a default.
            Assert.Throws<KeyNotFoundException>(() => PPSaveSystemManager.GetFloat("w4Float"));
            // A double is refused with TypeAccessException.
            Assert.Throws<TypeAccessException>(() => PPSaveSystemManager.SaveData("w4Double", 1.5));
        }

        [Fact]
        public void TheRangesCustomTargetButtonOpensTheEditorWhoseJpgSizedBySlidersBecomesTheTarget()
        {
            // The image file for the editor, written to the temp folder.
            string jpg = Path.Combine(Path.GetTempPath(), "w4-target.jpg");
            File.WriteAllBytes(jpg, new byte[] { 0xFF, 0xD8, 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x10, 0x00, 0x20, 0x01, 0x01, 0x11, 0x00, 0xFF, 0xD9 });
            GameObject updated = null;
            // The handler is kept so it can be removed in finally.
            CustomTargetManager.OnCustomTargetUpdated onUpdated = t => updated = t;
            CustomTargetManager.e_OnCustomTargetUpdated += onUpdated;
            try
            {
                using (Host host = Drill.Start(3))
                {
                    // The range's custom target button opens the editor.
                    host.Execute("press customTargetBTN");
                    Assert.True(Shown("CustomTargetEditor"));
                    host.Execute("file " + jpg);
                    host.Execute("press loadTargetBTN");
                    Transform spawn = GameObject.Find("CustomTargetSpawn").transform;
                    // Loading the chosen file places exactly one child under the spawn point.
                    Assert.True(host.RunUntil(() => spawn.childCount == 1, 2f));
                    GameObject target = spawn.GetChild(0).gameObject;
                    var texture = (Texture2D)target.GetComponent<Renderer>().material.mainTexture;
                    Assert.Equal(new[] { 32, 16 }, new[] { texture.width, texture.height });
                    // The scale before any slider is changed.
                    Assert.Equal(new Vector3(2f, 3f, 0.1f), target.transform.localScale);

                    host.Execute("type xDimensionSlider 25");
                    // Setting x to 25 gives a scale of 1.5 by 2 and also moves the y slider to 25.
                    Assert.Equal(new Vector3(1.5f, 2f, 0.1f), target.transform.localScale);
                    Assert.Equal(25f, Find<SliderManager>("yDimensionSlider").mainSlider.value);
                    host.Execute("press exitEditorBNT");
                    // Leaving the editor raises the update event with the sized target.
                    Assert.NotNull(updated);
                    Assert.Equal(new Vector3(1.5f, 2f, 0.1f), updated.transform.localScale);
                    // The analysis camera point sits 4 units up, compared to three decimals.
                    Assert.Equal(4f, updated.transform.Find("AnalysisCameraPosition").localPosition.y, 3);
                    Assert.False(Shown("CustomTargetEditor"));
                    // The range now uses the custom target.
                    Assert.StartsWith("CustomTarget", ((Component)Registry.GetField(Object.FindObjectOfType<ShootingRangeManager>(), "currentTarget")).name);
                }
            }
            finally
            {
                CustomTargetManager.e_OnCustomTargetUpdated -= onUpdated;
                File.Delete(jpg);
            }
        }

        [Fact]
        public void RagdollLoopFeedbackPerformanceOverlayAnalyticsAndCameraRail()
        {
            using (var host = new Host("Independent"))
            {
                // All rigidbodies in the scene, checked together as the ragdoll bones.
                Rigidbody[] bones = Object.FindObjectsOfType<Rigidbody>();
                // The scene starts animated, with the bones kinematic and without gravity.
                Assert.True(bones.All(b => b.isKinematic && !b.useGravity) && Object.FindObjectOfType<Animator>().enabled);
                host.Execute("press ragdollOn");
                // Ragdoll on hands the bones to physics, with colliders, gravity and joint
                // collision on, and stops the animator.
                Assert.True(bones.All(b => !b.isKinematic && b.useGravity && b.GetComponent<Collider>().enabled) && !Object.FindObjectOfType<Animator>().enabled);
                Assert.True(Object.FindObjectOfType<CharacterJoint>().enableCollision);
                host.Execute("press ragdollOff");
                // Ragdoll off makes the bones kinematic again and turns their colliders off.
                Assert.True(bones.All(b => b.isKinematic && !b.GetComponent<Collider>().enabled));

                var player = Find<MMF_Player>("LoopFeedback");
                host.Execute("press startLoop");
                // The loop feedback is still playing after half a second and has stopped half a
                // second after stopLoop.
                host.Run(0.5f);
                Assert.True(player.IsPlaying);
                host.Execute("press stopLoop");
                host.Run(0.5f);
                Assert.False(player.IsPlaying);

                GraphyManager graphy = Object.FindObjectOfType<GraphyManager>();
                host.Execute("press togglePerformanceGraph");
                host.Execute("press togglePerformanceInfo");
                // After one press of each toggle, the FPS and advanced modules are off.
                Assert.Equal(GraphyManager.ModuleState.OFF, graphy.FpsModuleState);
                Assert.Equal(GraphyManager.ModuleState.OFF, graphy.AdvancedModuleState);
                host.Execute("press togglePerformanceGraph");
                // A second press of the graph toggle sets the RAM module to full.
                Assert.Equal(GraphyManager.ModuleState.FULL, graphy.RamModuleState);
                host.Execute("press togglePerformanceInfo");

                var output = new StringWriter();
                TextWriter console = Console.Out;
                // The console is captured so the analytics lines can be counted.
                Console.SetOut(output);
                try
                {
                    host.Execute("press analyticsEvent");
                    host.Execute("press logAnalytics");
                }
                finally
                {
                    Console.SetOut(console);
                }
                // Exactly one line logs the pressed control with one parameter.
                Assert.Single(output.ToString().Split('\n'), l => l.Contains("ControlPressed 1 params."));

                host.Execute("press startTrack");
                var carts = Object.FindObjectsOfType<CinemachineDollyCart>();
                host.Run(0.5f);
                // Half a second after startTrack, the carts read position 0 in normalized units.
                Assert.True(carts.All(c => c.m_Position == 0f && c.m_PositionUnits == CinemachinePathBase.PositionUnits.Normalized));
                host.Run(1f);
                // A second later they move at speed 0.5, have passed position 0 and lie to the
                // right of x -5.
                Assert.True(carts.All(c => c.m_Speed == 0.5f && c.m_Position > 0f && c.transform.position.x > -5f));
            }
        }
    }
}
