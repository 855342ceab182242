/*
 * Collects analytics events in memory behind a global switch. InitializeAnalytics sets the switch,
 * and InvokeEvent records an event only while the switch is on. LogAllEvents writes one summary
 * line per recorded event to the Unity console.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AlraDor.Independent
{
    public static class AnalyticsManager
    {
        public static bool _analyticsEnabled = false;
        public static bool AnalyticsEnabled => _analyticsEnabled;

        public static void InitializeAnalytics(bool enable)
        {
            _analyticsEnabled = enable;
        }

        public static void InvokeEvent(AnalyticsEventActivationObject activator)
        {
            // Events sent while the switch is off are dropped, not queued; the switch is off until
            // InitializeAnalytics(true) is called.
            if(!_analyticsEnabled)
                return;
            
            // Entries are never removed, so each later LogAllEvents call prints the earlier events
            // again.
            activators.Add(activator);
        }

        public static void LogAllEvents()
        {
            StringBuilder builder = new StringBuilder();

            foreach(AnalyticsEventActivationObject activator in activators)
            {
                // For an event named Jump with two parameters this appends "Jump 2 params.".
                builder.AppendLine(activator.EventName + " " + activator.NumberOfParams + " params.");
            }

            Debug.Log(builder.ToString());
        }

        //Private members
        private static List<AnalyticsEventActivationObject> activators = new List<AnalyticsEventActivationObject>();
    }
}
