/*
 * Cas in-game UI built from the generic game-UI base with the Cas type set.
 */
using UnityEngine;
using AlraDor.Normetix;
using Michsky.MUIP;
using Febucci.UI;
using Febucci.UI.Core;
using TMPro;
using Sirenix.OdinInspector;

public class CasGameUI : DrillGameUIBase<CasManager, CasTarget, CasConfigurationManager, CasAnalysisManager, CasAnalysisObject, CasEndMenuManager, CasManager.CasConfigurationData, CasAnalysisUIManager, CasAnalysisManager.CasAnalysisData, CasGameUI, DrillWithPenaltyStatistics>
{
    /// <summary>
    /// Empty override; base.Init is not called.
    /// </summary>
    protected override void Init()
    {
        
    }
}
