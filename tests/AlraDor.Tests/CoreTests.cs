/*
 * Drives the running game through a Host to check three core paths: the first start (EULA, seizure
 * warning, autosave, then the main menu), the shot pipeline from clicks and device hits to
 * hittables, redirectors, character body parts and UI, and the hotkeys that switch shooters, clear
 * offsets and toggle capture mode. Each test owns a Host in a using block, so its scene is torn
 * down at the end. Static state a test changes (held input actions, canShoot, time scale, the
 * calibration profile, shot event handlers) is put back in a finally block, because the tests of
 * the Engine collection run one after another against the same statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlraDor.Independent;
using AlraDor.NormetixCore;
using AlraDorHost;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    // A class of the scene's kind: it takes only hits redirected to it.
    [ShootInteractOptions(ShootInteractOptionsAttribute.InteractionOptions.RedirectsOnly)]
    public class RedirectOnlyTarget : PointsHittable
    {
    }

    /// <summary>
    /// In the Engine collection, so xUnit never runs these tests at the same time as the drill test
    /// classes, which use the same engine statics.
    /// </summary>
    [Collection("Engine")]
    public class CoreTests
    {
        /// <summary>
        /// Searches inactive objects as well (the true argument) and returns the first whose name
        /// matches; First throws when nothing matches, which fails the calling test at that point.
        /// </summary>
        internal static T Find<T>(string name) where T : Component =>
            Object.FindObjectsOfType<T>(true).First(c => c.name == name);

        /// <summary>
        /// A view counts as shown only when its cg alpha is exactly 1, so a view part way through a
        /// fade counts as hidden.
        /// </summary>
        private static bool Shown(string view) => Find<ViewBase>(view).cg.alpha == 1f;

        /// <summary>
        /// Builds a bare hittable of type T at a world position, optionally under a parent, for the
        /// shot tests to click at.
        /// </summary>
        private static T Hittable<T>(string name, Vector3 position, Transform parent = null) where T : IHittable
        {
            var go = new GameObject(name);
            // The parent is set before the position, so the object ends up at the given world
            // point whatever the parent's own transform is.
            go.transform.SetParent(parent);
            go.transform.position = position;
            // The box collider gives the object a volume, so a click at its position has something
            // to strike.
            go.AddComponent<BoxCollider>();
            T hittable = go.AddComponent<T>();
            // canBeHit is forced to true, so the new object accepts hits whatever value the
            // component starts with.
            Registry.SetField(hittable, "canBeHit", true);
            return hittable;
        }

        [Fact]
        public void StartShowsTheWarningAsksForTheEulaKeepsTheServicesAndTheWarningButtonLoadsTheMainMenu()
        {
            // Without a stored answer the game treats the start as a first one and puts the EULA
            // prompt up.
            PlayerPrefs.DeleteKey(EndUserAgreement.EULA_KEY);
            var launcher = new AlraDor.HiBridge();
            // The bridge is opened before the Host starts, and the finally block closes it even
            // when an assertion fails.
            launcher.OpenBridge();
            try
            {
                using var host = new Host(0);
                Assert.True(Shown("EULA"));
                // One frame later the seizure warning is active and shown, and the startup
                // settings (a 120 target frame rate, loaded settings data) are in place.
                host.Frame();
                Assert.True(SeizureWarningUI.isActive && Shown("SeizureWarning"));
                Assert.Equal(120, Application.targetFrameRate);
                Assert.NotNull(SettingsManager.Data);

                StatisticsSaveSystem.Initialize();
                string stats = GenericSaveSystem.GetPath(@"Stats\statistics.txt");
                // The statistics file is deleted and the autosave interval cut to 0.1 s, so
                // running 0.2 s must write it again: 0.2 is past at least one 0.1 s tick.
                ES3.DeleteFile(stats);
                Registry.SetField(Object.FindObjectOfType<GameHandler>(), "timeToAutosave", 0.1f);
                host.Run(0.2f);
                Assert.True(ES3.FileExists(stats));

                // Hiding the warning leaves the EULA prompt showing beneath it.
                host.Execute("press hideWarningBTN");
                Assert.True(Shown("EULA"));
                // Pressing agree before the have-read toggle is ticked does not accept the
                // agreement; only the second press, after the toggle, does.
                host.Execute("press agreeBTN");
                Assert.False(EndUserAgreement.AgreedToEULA);
                host.Execute("press haveReadToggle");
                host.Execute("press agreeBTN");
                Assert.True(EndUserAgreement.AgreedToEULA);
                Assert.Equal(EndUserAgreement.EULA_AGREED, PlayerPrefs.GetInt(EndUserAgreement.EULA_KEY));
                // Acceptance loads build index 1, which must happen within 3 s and bring a
                // GameHandler and a ShootingHandler with it.
                Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 3f));
                Assert.NotNull(Object.FindObjectOfType<GameHandler>());
                Assert.NotNull(ShootingHandler.Instance);

                // A value of 7 sent through the launcher reads back as 0 once the Host is
                // disposed, and the bridge held by BridgeHandler then throws
                // ObjectDisposedException; the using block disposes the Host a second time on
                // exit.
                launcher.SendModuleStartInfo(7);
                host.Dispose();
                Assert.Equal(0, launcher.GetModuleStartInfo());
                Assert.Throws<ObjectDisposedException>(() => BridgeHandler.HsrBridge.GetModuleStartInfo());
            }
            finally
            {
                launcher.CloseBridge();
            }
        }

        [Fact]
        public void ClicksHitTargetsAndTheDeepestBodyPartShotsPressUiAndUnlicensedDeviceHitsAreDropped()
        {
            // Records every shot event as (hit, valid, shot object), in the order they fire.
            var shots = new List<Tuple<bool, bool, ShootingHandler.ShootObject>>();
            ShootingHandler.OnShootDelegate record = (hit, valid, shot) => shots.Add(Tuple.Create(hit, valid, shot));
            using (var host = new Host(0))
            {
                host.Frame();
                ShootingHandler.e_OnShootEvent += record;
                // canShoot is a static switch; the finally block sets it back to false.
                ShootingHandler.canShoot = true;
                try
                {
                    // Layout: a plain target at the origin; a redirect-only target with a
                    // PointsHittable child at x -3; a second plain target; and a redirector at x
                    // -6 whose redirections list both the redirect-only target and the plain one.
                    var target = Hittable<TargetBase>("Target", new Vector3(0f, 1f, 0f));
                    var redirected = Hittable<RedirectOnlyTarget>("Redirected", new Vector3(-3f, 1f, 5f));
                    var points = Hittable<PointsHittable>("Points", new Vector3(-3f, 1f, 0f), redirected.transform);
                    var notRedirected = Hittable<TargetBase>("NotRedirected", new Vector3(-3f, 4f, 5f));
                    var redirector = Hittable<HitRedirector>("Redirector", new Vector3(-6f, 1f, 0f));
                    Registry.SetField(redirector, "redirections", new List<IHittable> { redirected, notRedirected });

                    var character = new GameObject("Character").transform;
                    // The character stays inactive while its parts and receiver are added and the
                    // handler is attached; Unity runs the receiver's Awake only when the object is
                    // activated, so by then the body parts exist.
                    character.gameObject.SetActive(false);
                    var body = Hittable<CharacterHitRedirector>("Body", new Vector3(3f, 1f, 0f), character);
                    Registry.SetField(body, "bodyPart", BodyPart.Body);
                    // The head sits 0.5 nearer on z and is nested under the body, so a click at
                    // its point must report Head alone and not Body as well.
                    Registry.SetField(Hittable<CharacterHitRedirector>("Head", new Vector3(3f, 1f, -0.5f), body.transform), "bodyPart", BodyPart.Head);
                    var receiver = character.gameObject.AddComponent<CharacterHitReceiver>();
                    var parts = new List<BodyPart>();
                    receiver.e_OnHitEvent += parts.Add;
                    character.gameObject.SetActive(true);

                    Drill.Click(host, target.transform.position);
                    // A direct hit stores one hit object, fires one event marked hit and valid,
                    // and that event carries the very object the target stored.
                    Assert.Single(target.hitObjects);
                    Assert.True(shots.Single().Item1 && shots.Single().Item2);
                    Assert.Same(target.hitObjects[0], shots.Single().Item3);

                    // A hit on the child lands on the child only; it does not reach its
                    // redirect-only parent.
                    Drill.Click(host, points.transform.position);
                    Assert.Single(points.hitObjects);
                    Assert.Empty(redirected.hitObjects);
                    // The redirector forwards the hit to the redirect-only target, while the plain
                    // TargetBase in the same list gets nothing.
                    Drill.Click(host, redirector.transform.position);
                    Assert.Single(redirected.hitObjects);
                    Assert.Empty(notRedirected.hitObjects);

                    Drill.Click(host, new Vector3(3f, 1f, -0.5f));
                    Assert.Equal(BodyPart.Head, Assert.Single(parts));

                    shots.Clear();
                    // A shot at half the screen width and 300 px up lands on UI: the seizure
                    // warning is hidden afterwards, and the recorded event carries no shot object.
                    ShootingHandler.Instance.DllShoot(new Vector2(Screen.width / 2f, 300f));
                    Assert.False(Shown("SeizureWarning"));
                    Assert.Null(shots.Single().Item3);

                    shots.Clear();
                    // The frame id is read before the device hit so it can be compared with the
                    // debug readout later.
                    int frame = DiagnosticsManager.DiagnosticsData.lastFrameID;
                    // Without a license the device hit is dropped, and no shot event fires.
                    host.Execute("hit 320 240");
                    host.Frame();
                    Assert.False(LicenseManager.IsLicensed);
                    Assert.Empty(shots);
                    // Control and Shift held with the Debugging action bring up the frameID text
                    // with the frame id read before the hit.
                    host.Execute("hold Control");
                    host.Execute("hold Shift");
                    host.Execute("action Debugging");
                    host.Frame();
                    Assert.Equal("FrameID:" + frame, Find<TMPro.TMP_Text>("frameID").text);
                    Assert.True(Find<TMPro.TMP_Text>("frameID").gameObject.activeInHierarchy);
                }
                finally
                {
                    // Releasing the held actions here keeps Control and Shift from leaking into
                    // the next test.
                    InputHost.SetActionValue("Control", null);
                    InputHost.SetActionValue("Shift", null);
                    ShootingHandler.e_OnShootEvent -= record;
                    ShootingHandler.canShoot = false;
                }
            }
        }

        [Fact]
        public void CtrlDigitsSwitchTheShooterOffsetsArePerShooterAndCaptureModeBlocksShots()
        {
            using (var host = new Host(0))
            {
                host.Frame();
                while (CalibrationHandler.ShooterOffsets.Count < 3) CalibrationHandler.AddPlayer();
                // Profile 0 is selected first so the shooter-switch checks start from a known
                // index; the loop above makes sure at least three shooters exist.
                CalibrationHandler.ChangeCalibrationProfile(0);
                ShootingHandler.canShoot = true;
                var target = Hittable<TargetBase>("Target", new Vector3(0f, 1f, 0f));
                try
                {
                    // A digit action alone does not switch shooters; it takes Control held down.
                    host.Execute("action No3");
                    Assert.Equal(0, CalibrationHandler.PrimaryCalibrationProfileIndex);
                    host.Execute("hold Control");
                    // With Control held, No3 selects index 2 (zero-based) and announces the change
                    // as shooter 3.
                    host.Execute("action No3");
                    Assert.Equal(2, CalibrationHandler.PrimaryCalibrationProfileIndex);
                    Assert.Contains(Object.FindObjectsOfType<TMPro.TMP_Text>(), t => t.text == "Shooter 3 is now active");
                    // A digit one past the shooter count, e.g. No4 with three shooters, leaves the
                    // selection at 2.
                    host.Execute($"action No{CalibrationHandler.ShooterOffsets.Count + 1}");
                    Assert.Equal(2, CalibrationHandler.PrimaryCalibrationProfileIndex);

                    // Offsets are stored per shooter index; ClearOffsets resets each one to zero
                    // but keeps the same number of shooters.
                    CalibrationHandler.SetOffset(2, new Vector2(5f, -3f));
                    Assert.Equal(new Vector2(5f, -3f), CalibrationHandler.GetOffset(2));
                    int count = CalibrationHandler.ShooterOffsets.Count;
                    CalibrationHandler.ClearOffsets();
                    Assert.Equal(count, CalibrationHandler.ShooterOffsets.Count);
                    Assert.Equal(Vector2.zero, CalibrationHandler.GetOffset(2));

                    // Control is still held, so these actions run with both Control and Shift
                    // down.
                    host.Execute("hold Shift");
                    host.Execute("action ResetRotation");
                    host.Execute("action CaptureMode");
                    Assert.True(CinematicsManager.CinematicsModeActive);
                    // Capture mode adds a cloned capture camera, which is found by its clone name.
                    Transform capture = Object.FindObjectsOfType<Camera>().First(c => c.name == "CaptureCamera(Clone)").transform;
                    Vector3 start = capture.position;
                    // Time is frozen at scale 0, yet the capture camera still moves and turns over
                    // the next 0.2 s, so its motion does not depend on scaled time.
                    host.Execute("action LockTimeScale");
                    Assert.Equal(0f, Time.timeScale);
                    host.Execute("hold CinematicsCamMovement 0 0 1");
                    host.Execute("hold CinematicsCamRotation 0 1");
                    host.Run(0.2f);
                    // The movement and rotation values are set back to zero before the checks, so
                    // the camera stops.
                    host.Execute("hold CinematicsCamMovement 0 0 0");
                    host.Execute("hold CinematicsCamRotation 0");
                    Assert.True(capture.position.z > start.z && capture.eulerAngles.y > 0f);
                    // While capture mode is on, a click at the target reaches nothing.
                    Drill.Click(host, target.transform.position);
                    Assert.Empty(target.hitObjects);
                    // Unlocking time and leaving capture mode bring the scale back to 1, and the
                    // next click hits again.
                    host.Execute("action LockTimeScale");
                    host.Execute("action CaptureMode");
                    Assert.False(CinematicsManager.CinematicsModeActive);
                    Assert.Equal(1f, Time.timeScale);
                    Drill.Click(host, target.transform.position);
                    Assert.Single(target.hitObjects);
                }
                finally
                {
                    InputHost.SetActionValue("Control", null);
                    InputHost.SetActionValue("Shift", null);
                    // Profile 0 is restored, as is time scale 1, so the next test starts from the
                    // same state as this one.
                    CalibrationHandler.ChangeCalibrationProfile(0);
                    ShootingHandler.canShoot = false;
                    Time.timeScale = 1f;
                }
            }
        }
    }
}
