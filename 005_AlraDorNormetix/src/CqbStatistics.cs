/*
 * Close-quarters drill statistics that add nothing to the penalty statistics base.
 */
namespace AlraDor.Normetix
{
  public class CqbStatistics : DrillWithPenaltyStatistics
  {
  }
}
