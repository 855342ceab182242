// Scene 0, the loader: the core services kept for the whole run, the program's start-up (analytics),
// the seizure warning that gates the main menu, and the end-user agreement.
using System;
using System.Linq;
using System.Reflection;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using Michsky.MUIP;
using Normetix.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace AlraDorHost
{
    public static partial class Registry
    {
        /// <summary>
        /// Builds scene 0 in a fixed order: the camera, an inactive canvas, the run's core
        /// services, the agreement and warning views, and then the three managers on their own
        /// objects once the canvas is active.
        /// </summary>
        private static void BuildLoader()
        {
            MainCamera(new Vector3(0f, 1f, -10f));
            Canvas canvas = UIBasics("LoaderCanvas");
            // Core activates its own object before it returns, so the core services are awake
            // before any view or manager of this scene wakes.
            Core();

            var eula = View<EndUserAgreementUIMenu>(canvas.transform, "EULA");
            Widgets(eula);
            var warning = View<SeizureWarningLATRASUI>(canvas.transform, "SeizureWarning");
            var text = Label(warning.transform, "WarningText", "Photosensitive seizure warning");
            // The label is not a raycast target, so it never takes clicks meant for the UI behind
            // it.
            text.raycastTarget = false;
            // Half the screen width centres the text; on a 1920-pixel-wide screen it sits at x =
            // 960, 700 pixels up.
            text.transform.position = new Vector3(Screen.width / 2f, 700f, 0f);
            ((TMPro.TMP_Text)GetField(eula, "agreement")).text = "End-user licence agreement";
            Button hide = Part<Button>("hideWarningBTN", warning.transform);
            hide.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 80f);
            hide.transform.position = new Vector3(Screen.width / 2f, 300f, 0f);
            // The Image gives the button a graphic to raycast against, so it can be clicked.
            hide.gameObject.AddComponent<Image>();
            hide.gameObject.AddComponent<ButtonGraphicsInteractor>();
            // Clicking the button hides the seizure warning through InvokeHide.
            hide.onClick.AddListener(warning.InvokeHide);
            // The canvas is activated only now, after every view and widget is placed and filled,
            // so the views wake together.
            canvas.gameObject.SetActive(true);

            // These managers are created after the canvas is active, so they wake with the views
            // already built and filled.
            new GameObject("EndUserAgreement").AddComponent<EndUserAgreement>();
            new GameObject("LoaderManager").AddComponent<LoaderManager>();
            new GameObject("StartupManager").AddComponent<StartupManager>();
        }

        // SoundManager keeps its object for the whole run, so the other services of the run, the settings
        // pages (set up once, by GameHandler's start) and the diagnostics overlay sit on it.
        private static void Core()
        {
            var core = new GameObject("Core");
            // The object stays inactive while it is filled, so no component on it wakes before its
            // fields are set; Core activates it at the end.
            core.SetActive(false);
            var sounds = new SoundData();
            // Two shoot sounds are created, each with a clip of 44100 samples, one channel, at
            // 44100 Hz, so each is one second long.
            foreach (string name in new[] { "Shot 1", "Shot 2" })
            {
                var sound = ScriptableObject.CreateInstance<AudioClipSettingSO>();
                sound.audio = new AudioClipSettings { Name = name, VolumeType = VolumeType.Shoot, Clip = AudioClip.Create(name, 44100, 1, 44100, false) };
                sounds.shootSounds.Add(sound);
            }
            // SoundManager gets its sound list while its object is still inactive.
            SetField(core.AddComponent<SoundManager>(), "_soundData", sounds);
            core.AddComponent<GameHandler>();
            core.AddComponent<GameEventCaller>();
            core.AddComponent<ShootingHandler>();
            // The capture camera is parented under the core object and kept inactive;
            // CinematicsManager receives it as cameraToSpawn.
            var capture = new GameObject("CaptureCamera");
            capture.AddComponent<Camera>();
            capture.transform.SetParent(core.transform);
            capture.SetActive(false);
            var cinematics = core.AddComponent<CinematicsManager>();
            SetField(cinematics, "cameraToSpawn", capture);
            SetField(cinematics, "minMaxSpeed", new Vector2(1f, 10f));

            Transform pages = new GameObject("SettingsPages").transform;
            pages.SetParent(core.transform);
            // The general settings type is fetched by its full name from the assembly that holds
            // SettingsManager, not through typeof.
            Type general = typeof(SettingsManager).Assembly.GetType("Assets._Scripts.NormetixCore.Settings.GeneralSettingsManager");
            foreach (Type page in new[] { general, typeof(SoundSettings), typeof(RenderingSettingsManager), typeof(DimensionsSettingsManager), typeof(DizzyModeSettingsManager) })
            {
                var go = new GameObject(page.Name);
                go.transform.SetParent(pages);
                Component menu = go.AddComponent(page);
                // Widget names are prefixed with the page name, so the five pages' widgets get
                // distinct object names.
                Widgets(menu, page.Name + "_");
                // Widgets does not create CustomDropdown, so each private dropdown field on the
                // page gets its own child object and an empty label here.
                foreach (FieldInfo f in page.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(CustomDropdown)))
                {
                    var dropdown = Part<CustomDropdown>(page.Name + "_" + f.Name, go.transform);
                    dropdown.selectedText = Label(dropdown.transform, "Label", "");
                    f.SetValue(menu, dropdown);
                }
            }

            var diagnostics = Part<DiagnosticsUIManager>("Diagnostics", core.transform);
            Widgets(diagnostics);
            // The assistant field is a plain GameObject, so Widgets has already given it a child
            // object.
            var assistant = (GameObject)GetField(diagnostics, "assistant");
            // Every field whose name ends in Text, and frameID, is moved under the assistant
            // except activeShooterProfileText, so hiding the assistant hides all of them together.
            foreach (FieldInfo f in typeof(DiagnosticsUIManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.Name.EndsWith("Text") || f.Name == "frameID"))
            {
                // Passing false to SetParent keeps each text's local layout after the move.
                if (f.Name != "activeShooterProfileText") ((Component)f.GetValue(diagnostics)).transform.SetParent(assistant.transform, false);
            }
            assistant.SetActive(false);
            // Activating the core object wakes every component on it with its fields already set.
            core.SetActive(true);
        }
    }
}
