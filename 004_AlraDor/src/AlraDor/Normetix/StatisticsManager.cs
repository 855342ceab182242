/*
 * Holds a save name and a mutable record of play totals: time spent, shots, hits and misses. The
 * class is marked Obsolete, pointing callers to a newer statistics system.
 */
using AlraDor.Normetix;

namespace AlraDor.Normetix
{
    [System.Obsolete("Not used anymore. Use newer Statistics system")]
    public static class StatisticsManager
    {
        private const string STATISTICS_SAVE_NAME = "StatisticsData";

        public class StatisticsData
        {
            private float totalTimeSpent;
            private int totalShots;
            private int totalHits;
            private int totalMisses;

            /// <summary>
            /// Sets every total to zero, which is also the default for each field.
            /// </summary>
            public StatisticsData()
            {
                totalTimeSpent = 0.0f;
                totalShots = 0;
                totalHits = 0;
                totalMisses = 0;
            }

            public float TotalTimeSpent { get => totalTimeSpent; set => totalTimeSpent = value; }
            public int TotalShots { get => totalShots; set => totalShots = value; }
            public int TotalHits { get => totalHits; set => totalHits = value; }
            /// <summary>
            /// Named TotalMissed, but it reads and writes the totalMisses field.
            /// </summary>
            public int TotalMissed { get => totalMisses; set => totalMisses = value; }
        }
    }
}
