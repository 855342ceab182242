/*
 * Adds a target-endurance slider to the penalty drill configuration menu. The slider takes whole
 * values from 1 to 5 and writes each change into the targetEndurance field of the configuration
 * data by name. It is set back from stored data when settings are loaded into the UI.
 */
using Michsky.MUIP;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace AlraDor.Normetix
{
  public class CqbConfigurationManager : DrillConfigurationPenalties<CqbManager, CqbTargetBase, CqbConfigurationManager, CqbAnalysisManager, CqbAnalyzableObject, CqbEndMenu, CqbConfigurationData, CqbAnalysisUIManager, CqbAnalysisManager.CqbAnalysisData, CqbGameUI,CqbStatistics>
  {
    [SerializeField]
    public SliderManager targetHitsRequiredSlider;

    protected override void Init()
    {
      base.Init();
      targetHitsRequiredSlider.mainSlider.minValue = 1;
      targetHitsRequiredSlider.mainSlider.maxValue = 5;
      targetHitsRequiredSlider.mainSlider.value = 1;
      targetHitsRequiredSlider.mainSlider.wholeNumbers = true;
      targetHitsRequiredSlider.mainSlider.onValueChanged.AddListener((x) =>
      {
        // The slider reports a float, and the cast to int loses nothing because wholeNumbers is
        // set.
        ChangeValueInManager(nameof(CqbConfigurationData.targetEndurance), (int)x);
      });
    }

    public override void UpdateUIFromSettings(CqbConfigurationData data)
    {
      base.UpdateUIFromSettings(data);
      targetHitsRequiredSlider.mainSlider.value = data.targetEndurance;
      targetHitsRequiredSlider.UpdateUI();
    }
  }

  [Serializable]
  public class CqbConfigurationData : DrillConfigurationPenaltiesData
  {
    public int targetEndurance;
  }
}
