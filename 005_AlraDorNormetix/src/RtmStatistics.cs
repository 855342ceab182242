/*
 * Adds a flawless-round counter to the penalty statistics. It is registered at 0, and RtmManager
 * increments it when a multi-target round ends with no missed shots.
 */
namespace AlraDor.Normetix
{
    public class RtmStatistics : DrillWithPenaltyStatistics
    {
        public const string FLAWLESS_ROUND = "FlawlessRound";

        protected override void AddAllEntry()
        {
            base.AddAllEntry();

            AddEntry(FLAWLESS_ROUND, 0);
        }
    }
}
