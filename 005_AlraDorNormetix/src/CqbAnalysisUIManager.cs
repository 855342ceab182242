/*
 * Binds the generic drill analysis UI to the close-quarters drill types and adds no behavior.
 */
namespace AlraDor.Normetix
{
  public class CqbAnalysisUIManager : DrillAnalysisUIBase<CqbManager, CqbTargetBase, CqbConfigurationManager, CqbAnalysisManager, CqbAnalyzableObject, CqbEndMenu, CqbConfigurationData, CqbAnalysisUIManager, CqbAnalysisManager.CqbAnalysisData, CqbGameUI,CqbStatistics>
  {
  }
}
