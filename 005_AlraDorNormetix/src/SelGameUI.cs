/*
 * Ties the shared game UI base to this drill's types. Init is overridden with an empty body and
 * does not call base.Init.
 */
using AlraDor.NormetixCore;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SelGameUI : DrillGameUIBase<SelManager, SelTarget, SelConfigurationUIManager, SelAnalysisManager,
        SelAnalyzableObject, SelEndMenuManager, SelConfigurationData, SelAnalysisUIManager,
        SelAnalysisManager.SelAnalysisData, SelGameUI, DrillWithPenaltyStatistics>
    {
        protected override void Init()
        {
        }
    }
}
