/*
 * Adds a penalties on/off toggle to the drill configuration screen. On Init the toggle forwards
 * its state to the manager under the name "enablePenalties". UpdateUIFromSettings copies the
 * stored flag back into the toggle. The data class carries that flag next to the base target and
 * difficulty fields.
 */
using Michsky.MUIP;
using UnityEngine;
using AlraDor.Independent;
using AlraDor.NormetixCore;

namespace AlraDor.Normetix
{
    public abstract class DrillConfigurationPenalties<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu,
                ConfigData, AnalysisUI, AnalysisData, GameUI, DrillStatistics> :
        DrillConfigurationBase<Manager, Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, DrillStatistics>
        where Manager : DrillWithPenalties<Target, Config, Analysis, AnalyzableObj, EndMenu, ConfigData, AnalysisUI, AnalysisData, GameUI, DrillStatistics>
        where Target : TargetBase
        where Config : ViewBase
        where Analysis : DrillAnalysisWithPenalties<AnalyzableObj, AnalysisData, Target, AnalysisUI>
        where AnalyzableObj : DrillAnalyzableObject
        where EndMenu : DrillEndMenuBase
        where ConfigData : DrillConfigurationPenaltiesData, new()
        where AnalysisUI : ViewBase
        where AnalysisData : DrillAnalysisWithPenalties<AnalyzableObj, AnalysisData, Target, AnalysisUI>.DrillAnalysisDataPenalty, new()
        where GameUI : ViewBase
        where DrillStatistics : DrillWithPenaltyStatistics, new()
    {
        [SerializeField] protected CustomToggle enablePenalties;

        protected override void Init()
        {
            // Base wiring of the buttons and difficulty selector has to happen before the toggle
            // is hooked up.
            base.Init();

            // The key string matches the enablePenalties field declared in
            // DrillConfigurationPenaltiesData below.
            enablePenalties.toggleObject.onValueChanged.AddListener((x) => ChangeValueInManager("enablePenalties", x));
        }

        public override void UpdateUIFromSettings(ConfigData data)
        {
            // Overrides the abstract base method, so this runs after every difficulty change as
            // well.
            enablePenalties.toggleObject.isOn = data.enablePenalties;
            // UpdateState redraws the toggle after isOn has been set directly.
            enablePenalties.UpdateState();
        }
    }

    public class DrillConfigurationPenaltiesData : DrillConfigurationDataBase
    {
        public bool enablePenalties = false;

        /// <summary>
        /// Equality here looks only at the enablePenalties flag. The override does not call
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            DrillConfigurationPenaltiesData d = obj as DrillConfigurationPenaltiesData;
            if (d == null)
                return false;

            if (enablePenalties != d.enablePenalties)
                return false;

            return true;
        }
    }
}
