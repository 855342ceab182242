/*
 * Binds the generic drill in-game UI to the close-quarters drill types; its Init override is
 * empty, so the base Init body does not run.
 */
using AlraDor;
using AlraDor.Normetix;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlraDor.Normetix
{
  public class CqbGameUI : DrillGameUIBase<CqbManager, CqbTargetBase, CqbConfigurationManager, CqbAnalysisManager, CqbAnalyzableObject, CqbEndMenu, CqbConfigurationData, CqbAnalysisUIManager, CqbAnalysisManager.CqbAnalysisData, CqbGameUI, CqbStatistics>
  {
    protected override void Init()
    {
    }
  }
}
