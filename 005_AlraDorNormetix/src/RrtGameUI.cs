/*
 * Binds the rail drill's types to the generic game UI base; its Init override is empty and does
 * not call base.Init.
 */
namespace AlraDor.Normetix
{
    public class RrtGameUI : DrillGameUIBase<RrtManager, RrtTarget, RrtConfigurationManager, RrtAnalysisManager,
        RrtAnalysisObject, RrtEndMenuManager, RrtManager.RrtConfigurableConfig, RrtAnalysisUIManager, RrtAnalysisManager.RrtAnalysisData, RrtGameUI, DrillWithPenaltyStatistics>
    {
        protected override void Init()
        {
        }
    }
}
