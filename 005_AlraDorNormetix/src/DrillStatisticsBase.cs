/*
 * Declares the general statistics kept for every drill. AddAllEntry seeds five entries under the
 * keys below: a play count, total time, shots, hits and misses.
 */
using AlraDor.Independent;
using AlraDor.Normetix;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class DrillStatisticsBase : StatisticsCategory 
    {

        public const string TIMES_PLAYED = "TimesPlayed";
        public const string TOTAL_TIME_SPEND = "TotalTimeSpent";
        public const string TOTAL_SHOTS = "TotalShots";
        public const string TOTAL_HITS = "TotalHits";
        public const string TOTAL_MISSES = "TotalMisses";

        public DrillStatisticsBase(string categoryPrefix) : base(categoryPrefix)
        {
        }

        public DrillStatisticsBase() : base()
        {
        }

        protected override void AddAllEntry()
        {
            base.AddEntry(TIMES_PLAYED, 0);
            // Time spent is seeded as a float, and the counts are seeded as ints.
            base.AddEntry(TOTAL_TIME_SPEND, 0.0f);
            base.AddEntry(TOTAL_SHOTS, 0);
            base.AddEntry(TOTAL_HITS, 0);
            base.AddEntry(TOTAL_MISSES, 0);
        }
    }
}
