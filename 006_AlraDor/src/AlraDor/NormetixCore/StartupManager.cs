/*
 * Runs one-time startup work the first time any instance starts: it shows the seizure warning,
 * raises e_OnPerformStartupEvent, then initializes analytics.
 */
using UnityEngine;
using AlraDor.Independent;

namespace AlraDor.NormetixCore
{
    public class StartupManager : MonoBehaviour
    {

        public static event OnPerformStartup e_OnPerformStartupEvent;
        /// <summary>
        /// Static, so later scenes with another StartupManager skip the startup work.
        /// </summary>
        public static bool PerformedStartup { get; private set; }
        // Start is called before the first frame update
        void Start()
        {
            if (!PerformedStartup)
            {
                PerformStartup();
                PerformedStartup = true;

                AnalyticsManager.InitializeAnalytics(true);
            }
        }

        void PerformStartup()
        {
            SeizureWarningUI.ShowWarning();
            e_OnPerformStartupEvent?.Invoke();
        }

        public delegate void OnPerformStartup();
    }

}
