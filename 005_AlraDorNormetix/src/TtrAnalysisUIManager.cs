/*
 * Builds the analysis screen's mode selector. Init fills a HorizontalSelector with one item per
 * AnalysisMode name and forwards each chosen index to TtrAnalysisManager.ChangeMode, and OnShow
 * resets the selector to the first mode before the base view is shown.
 */
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.Events;

namespace AlraDor.Normetix
{
    public class TtrAnalysisUIManager : 
        DrillAnalysisUIBase<TtrManager, TtrTarget, TtrConfigurationUIManager, TtrAnalysisManager, 
    TtrAnalyzableObject, TtrEndMenuManager, TtrManager.TtrConfigurableData,
        TtrAnalysisUIManager, TtrAnalysisManager.TtrAnalysisData, 
        TtrGameUI, DrillWithDifficultyStatistics>
    {
        
        [SerializeField] private HorizontalSelector modeSelector;
        protected override void Init()
        {
            base.Init();
            modeSelector.items.Clear();
            // Enum.GetNames returns names ordered by value, so each item's index equals the enum
            // value that ChangeMode casts it to.
            foreach(string s in System.Enum.GetNames(typeof(TtrAnalysisManager.AnalysisMode)))
                modeSelector.items.Add(new HorizontalSelector.Item(){itemTitle = s});
            
            
            modeSelector.onValueChanged.AddListener((int x)=>{analysisManager.ChangeMode(x);});
        }

        /// <summary>
        /// Index 0 is SingleTarget, which is the mode StartAnalysisView opens in, so the selector is
        /// set back to it at every opening.
        /// </summary>
        protected override void OnShow()
        {
            modeSelector.index = 0;
            modeSelector.UpdateUI();
            base.OnShow();
        }
    }
}
