/*
 * Adds a two-entry mode selector to the RRT analysis UI; its indexes match RrtAnalysisModes, with
 * 0 for single target and 1 for multi target. User changes go to AnalysisModeChange, and hiding
 * the UI leaves the analysis view. UpdateModeSelector keeps the selector in step when the manager
 * changes mode.
 */
using System;
using Febucci.UI;
using Michsky.MUIP;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class
        RrtAnalysisUIManager : DrillAnalysisUIBase<RrtManager, RrtTarget, RrtConfigurationManager,
            RrtAnalysisManager, RrtAnalysisObject, RrtEndMenuManager, RrtManager.RrtConfigurableConfig, RrtAnalysisUIManager, RrtAnalysisManager.RrtAnalysisData, RrtGameUI, DrillWithPenaltyStatistics>
    {
        [SerializeField] private HorizontalSelector analysisModeSelector;

        protected override void Init()
        {
            base.Init();
            
            analysisModeSelector.items.Clear();
            analysisModeSelector.items.Add
                (new HorizontalSelector.Item() {itemTitle = "Single target"});
            analysisModeSelector.items.Add
                (new HorizontalSelector.Item() {itemTitle = "Multi target"});
            analysisModeSelector.index = 0;
            analysisModeSelector.UpdateUI();

            analysisModeSelector.onValueChanged.AddListener(x =>
            {
                analysisManager.AnalysisModeChange(x);
            });
        }

        protected override void OnHide()
        {
            base.OnHide();
            
            analysisManager.ExitAnalysisView();
        }

        public void UpdateModeSelector(int index)
        {
            if (analysisModeSelector.index != index)
            {
                analysisModeSelector.index = index;
                // Invoking the listener calls AnalysisModeChange with the mode already set, so it
                // returns without a second change.
                analysisModeSelector.onValueChanged?.Invoke(index);
            }

            analysisModeSelector.UpdateUI();
        }
    }
}
