/*
 * Sets up the main menu scene by showing the main menu view and reacting to sign-out,
 * outdated-version and license-found events, which Awake subscribes and OnDestroy removes. Start
 * shows the first notices from state held by other managers.
 */
using NormetixServices;
using TMPro;
using UnityEngine;
using AlraDor.Independent;

namespace AlraDor.Normetix
{
    public class MainMenuManager : MonoBehaviour
    {
        [SerializeField] bool useLogging = true;
        [SerializeField] bool showNewVersion = true;
        /// <summary>
        /// Static, so the version window opens at most once per run, across scene loads.
        /// </summary>
        static bool checkedForVersion = true;
        [SerializeField] VersionCheckWindow versionCheckWindow;
        /// <summary>
        /// Static, so the development-build popup appears once per run.
        /// </summary>
        static bool warnedDevBuild = false;
        [SerializeField] GameObject notLicensesNotification;
        [SerializeField] HelpImporveNORMETIXWindow consentWindow;

        bool checkForEULA;
        void Awake()
        {
            AuthenticationHandler.e_OnSignedOut += LoginFormManager.ShowLogin;
            HIBackendManager.e_OnOutdatedVersionDetected += CheckVersions;
            LicenseManager.e_OnLicenseFound += LicenseFound;

        }
        void OnDestroy()
        {
            AuthenticationHandler.e_OnSignedOut -= LoginFormManager.ShowLogin;
            HIBackendManager.e_OnOutdatedVersionDetected -= CheckVersions;
            LicenseManager.e_OnLicenseFound -= LicenseFound;

        }
        void Start()
        {
            checkForEULA = true;

            UIManager.Show<MainMenuUIManager>();
            if (Debug.isDebugBuild)
            {
                if (!warnedDevBuild)
                {
                    warnedDevBuild = true;
                    PopupManager.CreateTMPPopup("DEVELOPEMENT BUILD DO NOT SHIP!",TextAlignmentOptions.Center,5f);
                }
            }
            // The notification stays up until LicenseFound hides it.
            if(!LicenseManager.IsLicensed)
            {
                notLicensesNotification.SetActive(true);
            }
            // Covers a version alert raised before this scene subscribed to the event.
            if (HIBackendManager.NewVersionAlert) CheckVersions(HIBackendManager.ServerVersion);
            if (HIBackendManager.ConsentIsRequested) consentWindow.Show();
        }

        /// <summary>
        /// Opens the studio web page in the default browser.
        /// </summary>
        public void VisitWeb()
        {
            Application.OpenURL("https://www.studio.example");
        }

        /// <summary>
        /// Clears the alert first so it does not trigger again on a later scene load, then shows
        /// the local and server versions if this run has not shown them yet.
        /// </summary>
        private void CheckVersions(string newVersion)
        {
            HIBackendManager.ResetNewVersionAlert();
            if (showNewVersion && checkedForVersion)
            {
                checkedForVersion = false;
                UIManager.Show<VersionCheckWindow>();
                versionCheckWindow.SetVersions(Application.version, newVersion);
            }

        }

        private void EULAResponse(bool agreed)
        {
        }


        // Update is called once per frame
        void Update()
        {

        }

        private void LicenseFound()
        {
            notLicensesNotification.SetActive(false);
        }
    }
}
