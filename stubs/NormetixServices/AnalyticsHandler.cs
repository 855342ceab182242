// Stand-in for the analytics service client (NormetixServices.AnalyticsHandler): records and prints events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NormetixServices
{
    public static class AnalyticsHandler
    {
        public enum CustomEvents { timeOnDrill, Time_On_Panel }

        public enum CustomParameters { drillname, timeinscene, Panel_Name, Time_On_Panel }

        private static readonly List<AnalyticsEvent> sentEvents = new List<AnalyticsEvent>();

        public static IReadOnlyList<AnalyticsEvent> SentEvents => sentEvents;

        public static void SendCustomEvent(string eventName, string[] parameterNames, object[] values)
        {
            if (parameterNames.Length != values.Length)
                throw new ArgumentException("Each parameter needs one value.");
            var parameters = new Dictionary<string, object>();
            for (int i = 0; i < parameterNames.Length; i++)
                parameters[parameterNames[i]] = values[i];
            sentEvents.Add(new AnalyticsEvent(eventName, parameters));
            Debug.Log("Analytics event " + eventName + ": " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
        }
    }

    public class AnalyticsEvent
    {
        public readonly string Name;
        public readonly IReadOnlyDictionary<string, object> Parameters;

        public AnalyticsEvent(string name, IReadOnlyDictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }
    }
}
