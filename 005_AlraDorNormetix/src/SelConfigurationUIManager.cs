/*
 * Sets up the sliders for wave count, target count, target variety and target scale. Each slider
 * pushes its value into the manager under a string key through ChangeValueInManager. Listeners are
 * added before the ranges and defaults are set. Assigning Slider.value raises onValueChanged when
 * the value changes, so the defaults also reach the manager. UpdateUIFromSettings writes stored
 * settings back into the sliders in the same way.
 */
using AlraDor.NormetixCore;
using Michsky.MUIP;
using UnityEngine;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(CanvasGroup))]
    public class SelConfigurationUIManager : DrillConfigurationPenalties<SelManager, SelTarget,
        SelConfigurationUIManager, SelAnalysisManager, SelAnalyzableObject, SelEndMenuManager, SelConfigurationData,
        SelAnalysisUIManager, SelAnalysisManager.SelAnalysisData, SelGameUI, DrillWithPenaltyStatistics>
    {
        [SerializeField] SliderManager waveCountSlider;
        [SerializeField] SliderManager targetCountSlider;
        [SerializeField] SliderManager targetVarietySlider;
        [SerializeField] SliderManager targetScale;

        protected override void Init()
        {
            base.Init();

            waveCountSlider.usePercent = false;
            waveCountSlider.useRoundValue = true;
            waveCountSlider.mainSlider.wholeNumbers = true;
            // The slider value is a float. The cast truncates it, which is exact here because
            // wholeNumbers is on.
            waveCountSlider.mainSlider.onValueChanged.AddListener(val =>
                ChangeValueInManager("_waveCount", (int)val));
            // Range 1 to 10 waves, default 5.
            waveCountSlider.mainSlider.maxValue = 10;
            waveCountSlider.mainSlider.minValue = 1;
            waveCountSlider.mainSlider.value = 5;
            waveCountSlider.UpdateUI();

            targetCountSlider.usePercent = false;
            targetCountSlider.useRoundValue = true;
            targetCountSlider.mainSlider.wholeNumbers = true;
            targetCountSlider.mainSlider.onValueChanged.AddListener(val =>
                ChangeValueInManager("_targetCount", (int)val));
            // Range 5 to 15 targets, default 10.
            targetCountSlider.mainSlider.maxValue = 15;
            targetCountSlider.mainSlider.minValue = 5;
            targetCountSlider.mainSlider.value = 10;
            targetCountSlider.UpdateUI();

            targetVarietySlider.usePercent = false;
            targetVarietySlider.useRoundValue = true;
            targetVarietySlider.mainSlider.wholeNumbers = true;
            targetVarietySlider.mainSlider.onValueChanged.AddListener(val =>
                ChangeValueInManager("_targetVariety", (int)val));
            // Range 2 to 4, default 4.
            targetVarietySlider.mainSlider.maxValue = 4;
            targetVarietySlider.mainSlider.minValue = 2;
            targetVarietySlider.mainSlider.value = 4;
            targetVarietySlider.UpdateUI();

            // Target scale is the only slider without whole numbers, so it passes a float from 1
            // to 2, default 1.
            targetScale.usePercent = false;
            targetScale.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("_targetScale", val));
            targetScale.mainSlider.maxValue = 2;
            targetScale.mainSlider.minValue = 1;
            targetScale.mainSlider.value = 1;
            targetScale.UpdateUI();
        }

        /// <summary>
        /// Settings are copied into the sliders after the base settings are applied, and each
        /// slider's UpdateUI refreshes its display.
        /// </summary>
        public override void UpdateUIFromSettings(SelConfigurationData settings)
        {
            base.UpdateUIFromSettings(settings);

            targetCountSlider.mainSlider.value = settings.TargetCount;
            targetCountSlider.UpdateUI();
            targetVarietySlider.mainSlider.value = settings.TargetVariety;
            targetVarietySlider.UpdateUI();
            waveCountSlider.mainSlider.value = settings.WaveCount;
            waveCountSlider.UpdateUI();
            targetScale.mainSlider.value = settings.TargetScale;
            targetScale.UpdateUI();
        }
    }
}
