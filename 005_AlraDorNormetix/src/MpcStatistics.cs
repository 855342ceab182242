/*
 * Adds three match-result counters to the difficulty statistics. AddAllEntry registers each one at
 * 0 after the base entries, and MpcManager.DrillEndStatistics increments exactly one of them per
 * finalized match.
 */
namespace AlraDor.Normetix
{
    public class MpcStatistics : DrillWithDifficultyStatistics
    {
        public const string PLAYER_1_TIMES_WON = "Player1TimesWon";
        public const string PLAYER_2_TIMES_WON = "Player2TimesWon";
        public const string TIMES_DRAW = "TimesDraw";

        public MpcStatistics(string categoryPrefix) : base(categoryPrefix)
        {
        }

        public MpcStatistics() : base()
        {
        }

        protected override void AddAllEntry()
        {
            base.AddAllEntry();
            AddEntry(PLAYER_1_TIMES_WON, 0);
            AddEntry(PLAYER_2_TIMES_WON, 0);
            AddEntry(TIMES_DRAW, 0);
        }

    }
}
