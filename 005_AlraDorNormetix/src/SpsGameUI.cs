/*
 * In-game display of the speed-shooting drill's remaining time, which SpsManager passes to
 * UpdateTime every frame while the drill is active.
 */
using AlraDor.Normetix;
using System;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SpsGameUI : DrillGameUIBase<SpsManager, SpsTarget, SpsConfigurationUIManager, SpsAnalysisManager, SpsAnalyzableObject, SpsEndMenuManager, SpsManager.SpsConfigurationData, SpsAnalysisUI, SpsAnalysisManager.SpsAnalysisData, SpsGameUI, DrillWithDifficultyStatistics>
    {
        [SerializeField] TMP_Text countdownTimer;

        /// <summary>
        /// Left empty, so the base class's Init does not run for this UI.
        /// </summary>
        protected override void Init()
        {
        }

        internal void UpdateTime(float time)
        {
            time = Math.Max(time, 0);
            // Shows whole seconds and hundredths; 2.457 s becomes "2:45". Negative time shows as
            // zero.
            countdownTimer?.SetText(((int)time).ToString() + ":" + ((int)(time % 1 * 100)).ToString("00"));
        }
    }
}
