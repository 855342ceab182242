/*
 * Starts the backend checks from one entry point. A status request raises a success or failure
 * event. The saved data-collection consent is read. A version check records the server version and
 * raises an outdated-version event. Consent lives in two saved integers, and until both exist and
 * the consent flag is 1, ConsentIsRequested is true; ChangeDataCollectingState stores the answer
 * and clears the request. Neither network check is awaited, so StartHIServices returns before
 * their results arrive.
 */
using System.Threading.Tasks;
using AlraDor.API.Endpoints;
using UnityEngine;

namespace AlraDor.Independent
{
    public static class HIBackendManager
    {
        //Consts  
        private const string ANALYSIS_COLLECTION_KEY = "analysisCollectingEnabled";

        private const string COLLECTED_CONSENT = "consentFilled";

        //Static data
        private static string _serverVersion = "0.0.0";
        public static string ServerVersion => _serverVersion;

        private static bool _running = false;
        public static bool Running => _running;

        private static bool _filledDataColleting = false;
        public static bool FilledDataColleting => _filledDataColleting;

        private static bool _collectAnalysisData = false;
        public static bool CollectAnalysisData => _collectAnalysisData;

        private static bool _consentIsRequested = false;
        public static bool ConsentIsRequested => _consentIsRequested;

        public static bool _newVersionAlert = false;
        public static bool NewVersionAlert => _newVersionAlert;

        private static bool checkedVersion = false;

        //Delegates
        public delegate void OnGeneralEvent();

        public static event OnGeneralEvent e_OnConnectionEstablished;
        public static event OnGeneralEvent e_OnConnectionFailed;

        public delegate void OnNewVersion(string newVersion);

        public static event OnNewVersion e_OnOutdatedVersionDetected;

        #region Public Methods

        public static void StartHIServices()
        {
            // The discard starts the status check without waiting for it, so CheckDataCollecting
            // runs before the connection result is known.
            _ = AttemptConnection();
            CheckDataCollecting();
            CheckForUpdates();
        }

        #endregion

        #region Connection

        private static async Task AttemptConnection()
        {
            Debug.Log("Attempting connection to HI");
            VelmelioStatusResult result = await StatusEndpoints.CheckStatus();
            // A null result and a result that is not functional both count as failure.
            if (result != null && result.functional)
            {
                Debug.Log("Successfully connected to AlraDor services");
                e_OnConnectionEstablished?.Invoke();
            }
            else
            {
                Debug.Log("Failed to connect to AlraDor services");
                e_OnConnectionFailed?.Invoke();
            }
        }

        #endregion

        #region Versioning & Collecting

        private static void CheckDataCollecting()
        {
            // Consent is requested if either key has never been saved.
            if (!PPSaveSystemManager.HasKey(COLLECTED_CONSENT) || !PPSaveSystemManager.HasKey(ANALYSIS_COLLECTION_KEY))
            {
                RequestConsent();
                return;
            }

            if (PPSaveSystemManager.GetInt(COLLECTED_CONSENT) == 1)
                _filledDataColleting = true;
            else
            {
                // In this branch the method returns before the analysis key is read, so
                // CollectAnalysisData keeps its previous value.
                _filledDataColleting = false;

                RequestConsent();
                return;
            }

            if (PPSaveSystemManager.GetInt(ANALYSIS_COLLECTION_KEY) == 1)
                _collectAnalysisData = true;
            else
                _collectAnalysisData = false;
        }

        private static void RequestConsent()
        {
            _consentIsRequested = true;
        }

        /// <summary>
        /// Both keys are saved together with consent stored as 1. The next CheckDataCollecting
        /// therefore finds both keys and reads the stored choice instead of requesting consent
        /// again.
        /// </summary>
        public static void ChangeDataCollectingState(bool allowCollection)
        {
            _consentIsRequested = false;
            _collectAnalysisData = allowCollection;
            _filledDataColleting = true;

            PPSaveSystemManager.SaveInt(ANALYSIS_COLLECTION_KEY, _collectAnalysisData ? 1 : 0);
            PPSaveSystemManager.SaveInt(COLLECTED_CONSENT, _filledDataColleting ? 1 : 0);
        }

        /// <summary>
        /// Because this is async void, it cannot be awaited, and StartHIServices continues as soon
        /// as the request is sent.
        /// </summary>
        private static async void CheckForUpdates()
        {
            if (checkedVersion)
                return;

            NORMETIXCheckVersionResult result = await NORMETIXEndpoints.CheckVersion(Application.version);

            // The server version is stored even when the client is up to date.
            _serverVersion = result.serverVersion;

            if (!result.isUpToDate)
            {
                // The event fires before _newVersionAlert is set, so handlers that read
                // NewVersionAlert during it still see the previous value.
                e_OnOutdatedVersionDetected?.Invoke(result.serverVersion);
                _newVersionAlert = true;
            }
        }

        public static void ResetNewVersionAlert()
        {
            // Only the alert flag is cleared; ServerVersion keeps the last reported value.
            _newVersionAlert = false;
        }

        #endregion
    }
}
