/*
 * Review screen that lets the player switch between recorded stages with a horizontal selector.
 * Each time the screen is shown, the selector is refilled from the stage records in list order and
 * stage 0 is selected, so each selector position equals SelectStage's record index.
 */
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class FbqAnalysisUIManager : DrillAnalysisUIBase<FbqManager, FbqTarget,
            FbqConfigurationManager,
            FbqAnalysisManager,
            FbqAnalysisObject,
            FbqEndMenu,
            FbqConfigurationManager.FbqConfigurationData,
            FbqAnalysisUIManager,
            FbqAnalysisManager.FbqAnalysisData,
            FbqGameUI,
            FbqStatistics>
    {

        [SerializeField]
        private Michsky.MUIP.HorizontalSelector stageSelector;

        protected override void Init()
        {
            base.Init();

            // Changes made through the selector reach the same handler that OnShow uses for the
            // first stage.
            stageSelector.onValueChanged.AddListener((int x) => { 
            
                OnStageSelected(x);
            });
        }

        protected override void OnShow()
        {
            base.OnShow();

            FillStageSelector();

            stageSelector.index = 0;
            stageSelector.UpdateIndicators();

            // Selecting index 0 requires at least one stage record to exist.
            OnStageSelected(0);
            
        }

        public void FillStageSelector()
        {
            stageSelector.items.Clear();

            

            foreach(var stage in this.analysisManager.data.stageAnalysisData)
            {
                var item = new Michsky.MUIP.HorizontalSelector.Item();
                
               
                item.itemTitle = stage.stageName;
                stageSelector.items.Add(item);
            }

            stageSelector.index = 0;
            stageSelector.UpdateUI();
        }

        public void OnStageSelected(int index)
        {
            this.analysisManager.SelectStage(index);
            // The time text is requested only after SelectStage has switched the reviewed stage.
            timesText.SetText(this.analysisManager.RequestInitialTimeText(), true);
        }
    }
}
