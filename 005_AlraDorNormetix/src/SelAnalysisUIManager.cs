/*
 * Adds wave navigation and a mode selector on top of the shared analysis UI. The Next and Prev
 * buttons change the wave in the analysis manager and then refresh the wave label. The label is
 * also refreshed through e_OnNewWaveAnalyzed. The selector's index is cast straight to SelModes.
 */
using System;
using AlraDor.NormetixCore;
using Michsky.MUIP;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace AlraDor.Normetix
{
    public class SelAnalysisUIManager : DrillAnalysisUIBase<SelManager, SelTarget, SelConfigurationUIManager,
        SelAnalysisManager, SelAnalyzableObject, SelEndMenuManager, SelConfigurationData, SelAnalysisUIManager,
        SelAnalysisManager.SelAnalysisData, SelGameUI, DrillWithPenaltyStatistics>
    {
        [SerializeField] ButtonManager nextWave;

        [SerializeField] ButtonManager prevWave;

        [SerializeField] TMP_Text analyzedWaveText;

        [SerializeField] HorizontalSelector modeSelector;

        private void Awake()
        {
            // The event is static, so the subscription is removed in OnDestroy. Otherwise a
            // destroyed instance would stay subscribed.
            base.Awake();
            SelAnalysisManager.e_OnNewWaveAnalyzed += UpdateForNewWave;
        }

        private void OnDestroy()
        {
            base.OnDestroy();
            SelAnalysisManager.e_OnNewWaveAnalyzed -= UpdateForNewWave;
        }

        protected override void Init()
        {
            base.Init();
            nextWave.checkForDoubleClick = false;
            // Listeners run in the order they were added, so the label reads the index after it
            // has changed.
            nextWave.onClick.AddListener(() => analysisManager.NextAnalyzedWave());
            nextWave.onClick.AddListener(() => UpdateForNewWave());
            prevWave.checkForDoubleClick = false;
            prevWave.onClick.AddListener(() => analysisManager.PrevAnalyzedWave());
            prevWave.onClick.AddListener(() => UpdateForNewWave());

            // The order of the items has to match SelModes: index 0 is MultiTarget and index 1 is
            // SingleTarget.
            modeSelector.items.Clear();
            modeSelector.items.Add(new HorizontalSelector.Item() { itemTitle = "Multi target" });
            modeSelector.items.Add(new HorizontalSelector.Item() { itemTitle = "Single target" });
            modeSelector.index = 0;
            modeSelector.UpdateUI();
            modeSelector.onValueChanged.AddListener(x => analysisManager.SwitchMode((SelAnalysisManager.SelModes)x));
        }

        void UpdateForNewWave()
        {
            // The stored index starts at 0, but the label starts at 1, so index 0 shows "Wave: 1".
            analyzedWaveText.SetText("Wave: " + (analysisManager.GetCurrentlyAnalyzedWaveIndex() + 1), true);
        }

        public void UpdateModeSelector(int index)
        {
            // Leaves the selector alone when it already shows the mode the manager switched to.
            if(modeSelector.index == index)
                return;
            
            modeSelector.index = index;
            modeSelector.UpdateUI();
        }
    }
}
