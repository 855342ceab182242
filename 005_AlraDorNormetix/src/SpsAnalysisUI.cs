/*
 * Analysis screen of the speed-shooting drill; it binds the shared drill analysis UI to this
 * drill's types and adds no behaviour of its own.
 */
using AlraDor.Independent;
using AlraDor.Normetix;
using TMPro;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SpsAnalysisUI : DrillAnalysisUIBase<SpsManager, SpsTarget, SpsConfigurationUIManager, SpsAnalysisManager, SpsAnalyzableObject, SpsEndMenuManager, SpsManager.SpsConfigurationData, SpsAnalysisUI, SpsAnalysisManager.SpsAnalysisData, SpsGameUI, DrillWithDifficultyStatistics>
    {

        protected override void Init()
        {
            base.Init();
        }
    }
}
