/*
 * Boots shared services and runs a periodic autosave. Awake starts the bridge, license and
 * viewport rendering services and caps the frame rate at 120. Start then initializes settings,
 * calibration and the HI backend, and Update counts down unscaled time to save statistics every
 * 300 seconds. On quit it clears the launcher's start info and closes the bridge connection.
 */
using UnityEngine;
using AlraDor.Independent;
using QFSW.QC;

namespace AlraDor.NormetixCore
{
    public class GameHandler : MonoBehaviour
    {
        private GameHandler instance;

        private delegate void OnApplicationEvent();

        private event OnApplicationEvent e_OnApplicationQuit;

        private delegate void OnAutosave();

        private event OnAutosave e_OnAutosave;


        const float AUTOSAVE_INTERVAL = 300;
        float timeToAutosave;
        private void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;


            BridgeHandler.Init();
            LicenseManager.Init();
            // ViewportRenderingManager subscribes to rendering setting changes here, in Awake,
            // before SettingsManager.Init runs in Start.
            ViewportRenderingManager.Init();
            Application.quitting += this.Application_quitting;
            Application.targetFrameRate = 120;

            timeToAutosave = AUTOSAVE_INTERVAL;
        }

        void Start()
        {
            SettingsManager.Init();
            CalibrationHandler.Init();
            HIBackendManager.StartHIServices();
        }

        void Update()
        {
            // Unscaled time keeps the countdown running even when the time scale is 0.
            timeToAutosave -= Time.unscaledDeltaTime;
            if (timeToAutosave <= 0)
            {
                timeToAutosave = AUTOSAVE_INTERVAL;
                e_OnAutosave?.Invoke();
                StatisticsSaveSystem.SaveStatistics();
            }
        }
        private void OnApplicationQuit()
        {
            BridgeHandler.SetModuleStartInfo(0);//Sets the information for the launcher
            BridgeHandler.Terminate();//Terminates the connection to the launcher
            e_OnApplicationQuit?.Invoke();
        }

        private void Application_quitting()
        {
        }


        [CommandDescription("Returns build version of NORMETIX build")]
        public static string GetGameVersion()
        {
            return Application.version;
        }
    }
}
