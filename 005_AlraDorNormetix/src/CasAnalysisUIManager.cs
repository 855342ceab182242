/*
 * Cas analysis UI, which only binds the Cas type set to the generic DrillAnalysisUIBase and adds
 * no members of its own.
 */
using Febucci.UI;
using Febucci.UI.Core;
using Michsky.MUIP;
using QFSW.QC;
using Sirenix.OdinInspector;
using UnityEngine;
using AlraDor.Normetix;
using UnityEngine.UI;

public class CasAnalysisUIManager : DrillAnalysisUIBase<CasManager, CasTarget, CasConfigurationManager, CasAnalysisManager, CasAnalysisObject, CasEndMenuManager, CasManager.CasConfigurationData, CasAnalysisUIManager, CasAnalysisManager.CasAnalysisData, CasGameUI, DrillWithPenaltyStatistics>
{

}
