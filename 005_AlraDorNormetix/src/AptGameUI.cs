/*
 * Apt drill in-game UI, built entirely from the shared generic game-UI base with the Apt type set.
 */
using Febucci.UI;
using Febucci.UI.Core;
using AlraDor.Normetix.AppearingTargets;
using Michsky.MUIP;
using TMPro;
using UnityEngine;
using AlraDor.Normetix;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class AptGameUI : DrillGameUIBase<AptManager, AptTarget, AptConfigurationUIManager, AptAnalysisManager, AptAnalysisObject, AptPostGameAnalysisUIManager, AptManager.AptGameConfig, AptAnalysisUIManager, AptAnalysisManager.AptAnalysisData, AptGameUI, DrillWithPenaltyStatistics>
{

    /// <summary>
    /// Empty override; base.Init is not called from here.
    /// </summary>
    protected override void Init()
    {
        
    }
}
