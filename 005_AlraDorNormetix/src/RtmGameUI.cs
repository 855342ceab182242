/*
 * Binds the drill's types into the generic in-game UI base. Init is overridden with an empty body,
 * so this type adds no setup of its own.
 */
using UnityEngine;
namespace AlraDor.Normetix
{
    public class RtmGameUI: DrillGameUIBase<
        RtmManager,
        RtmTarget,
        RtmConfigurationManager,
        RtmAnalysisManager,
        RtmAnalysisObject,
        RtmEndMenuManager,
        RtmConfig,
        RtmAnalysisUIManager,
        RtmAnalysisManager.RtmAnalysisBasicStats,
        RtmGameUI,
        RtmStatistics>
    {
        protected override void Init()
        {

        }

    }
}
