// Stand-in for the analytics service client (NormetixServices.AnalyticsHandler): prints events.
using System;
using System.Linq;
using UnityEngine;

namespace NormetixServices
{
    public static class AnalyticsHandler
    {
        public enum CustomEvents { timeOnDrill, Time_On_Panel }

        public enum CustomParameters { drillname, timeinscene, Panel_Name, Time_On_Panel }

        public static void SendCustomEvent(string eventName, string[] parameterNames, object[] values)
        {
            if (parameterNames.Length != values.Length)
                throw new ArgumentException("Each parameter needs one value.");
            Debug.Log("Analytics event " + eventName + ": " + string.Join(", ", parameterNames.Select((n, i) => n + "=" + values[i])));
        }
    }
}
