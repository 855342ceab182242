/*
 * Extends the difficulty statistics with two penalty entries: a count of penalties starting at
 * integer 0 and the summed penalty time starting at float 0. DrillWithPenalties raises them by 1
 * and by the penalty time.
 */
namespace AlraDor.Normetix
{
    public class DrillWithPenaltyStatistics : DrillWithDifficultyStatistics
    { 
        public const string TIMES_PENALIZED_STATS      = "TimesPenalized";
        public const string TOTAL_PENALTY_TIME_STATS  = "TotalPenaltyTime";

        protected override void AddAllEntry()
        {
            base.AddAllEntry();
            base.AddEntry(DrillWithPenaltyStatistics.TIMES_PENALIZED_STATS, 0);
            base.AddEntry(DrillWithPenaltyStatistics.TOTAL_PENALTY_TIME_STATS,0f);
        }

        public DrillWithPenaltyStatistics() : base() { }

        public DrillWithPenaltyStatistics(string categoryPrefix)
            : base(categoryPrefix)
        {
           
        }
    }
}
