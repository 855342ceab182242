
/*
 * The target-thrower drill's in-game UI type, closing DrillGameUIBase over the drill's types. Its
 * Init override is empty and does not call base.Init.
 */
namespace AlraDor.Normetix
{
    public class TtrGameUI : DrillGameUIBase<TtrManager, TtrTarget, TtrConfigurationUIManager, TtrAnalysisManager, 
        TtrAnalyzableObject, TtrEndMenuManager, TtrManager.TtrConfigurableData,
        TtrAnalysisUIManager, TtrAnalysisManager.TtrAnalysisData, TtrGameUI, DrillWithDifficultyStatistics>
    {
        protected override void Init()
        {
            
        }
    }
}
