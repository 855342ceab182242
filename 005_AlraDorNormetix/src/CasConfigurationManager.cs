/*
 * Binds three sliders to the Cas drill settings: Init fixes each slider's range and default and
 * forwards changes to ChangeValueInManager under a setting name, and UpdateUIFromSettings moves
 * the sliders to loaded settings.
 */
using UnityEngine;
using AlraDor.Normetix;
using Michsky.MUIP;

public class CasConfigurationManager : DrillConfigurationPenalties<CasManager, CasTarget, CasConfigurationManager, CasAnalysisManager, CasAnalysisObject, CasEndMenuManager, CasManager.CasConfigurationData, CasAnalysisUIManager, CasAnalysisManager.CasAnalysisData, CasGameUI, DrillWithPenaltyStatistics>
{
    [SerializeField] private SliderManager targetCountSlider;
    [SerializeField] private SliderManager enduranceSlider;
    [SerializeField] private SliderManager scaleSlider;

    protected override void Init()
    {
        base.Init();
        
        // Range and start value are set before the listener is added, so the default of 6 is not
        // pushed to the manager here.
        targetCountSlider.mainSlider.minValue = 1f;
        targetCountSlider.mainSlider.maxValue = 20f;
        targetCountSlider.mainSlider.value = 6f;
        targetCountSlider.mainSlider.wholeNumbers = true;
        // wholeNumbers keeps x whole, so the int cast loses nothing; for example 7.0 becomes 7.
        targetCountSlider.mainSlider.onValueChanged.AddListener((x) =>
        {
            ChangeValueInManager("targetCount", (int)x);
        });
        
        // Scale stays a float from 0.5 to 1.2 and is sent unchanged.
        scaleSlider.mainSlider.minValue = 0.5f;
        scaleSlider.mainSlider.maxValue = 1.2f;
        scaleSlider.mainSlider.value = 1f;
        scaleSlider.mainSlider.wholeNumbers = false;
        scaleSlider.mainSlider.onValueChanged.AddListener((x) =>
        {
            ChangeValueInManager("targetScale", x);
        });
        
        enduranceSlider.mainSlider.minValue = 1f;
        enduranceSlider.mainSlider.maxValue = 5f;
        enduranceSlider.mainSlider.value = 1f;
        enduranceSlider.mainSlider.wholeNumbers = true;
        enduranceSlider.mainSlider.onValueChanged.AddListener((x) =>
        {
            ChangeValueInManager("targetEndurance", (int)x);
        });
    }

    public override void UpdateUIFromSettings(CasManager.CasConfigurationData data)
    {
        base.UpdateUIFromSettings(data);
        // With the listeners already attached, a value that differs from the slider's current one
        // raises onValueChanged and is sent back to the manager.
        targetCountSlider.mainSlider.value = data.targetCount;
        targetCountSlider.UpdateUI();
        scaleSlider.mainSlider.value = data.targetScale;
        scaleSlider.UpdateUI();
        enduranceSlider.mainSlider.value = data.targetEndurance;
        enduranceSlider.UpdateUI();
    }
}
