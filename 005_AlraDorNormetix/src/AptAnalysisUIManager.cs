/*
 * Sets up the two-item analysis mode selector for the Apt drill and forwards the chosen index to
 * the analysis manager's SwitchMode.
 */
using Febucci.UI;
using Febucci.UI.Core;
using AlraDor.Normetix.AppearingTargets;
using Michsky.MUIP;
using QFSW.QC;
using Sirenix.OdinInspector;
using UnityEngine;
using AlraDor.Normetix;
using UnityEngine.UI;


public class AptAnalysisUIManager : DrillAnalysisUIBase<AptManager, AptTarget, AptConfigurationUIManager, AptAnalysisManager, AptAnalysisObject, AptPostGameAnalysisUIManager, AptManager.AptGameConfig, AptAnalysisUIManager, AptAnalysisManager.AptAnalysisData, AptGameUI, DrillWithPenaltyStatistics>
{
    [SerializeField] private HorizontalSelector analysisModeSelector;
    
    protected override void Init()
    {
        base.Init();
        // The list is cleared first, so any items set in the inspector are replaced; index 0 is
        // Multi target and index 1 is Single target, and these indices are what SwitchMode
        // receives.
        analysisModeSelector.items.Clear();
        analysisModeSelector.items.Add(new HorizontalSelector.Item()
        {
            itemTitle = "Multi target",
        });
        analysisModeSelector.items.Add(new HorizontalSelector.Item()
        {
            itemTitle = "Single target"
        });

        // Setting index directly picks Multi target as the start mode without going through the
        // onValueChanged listener, which is only added on the next line.
        analysisModeSelector.index = 0;
        analysisModeSelector.onValueChanged.AddListener((i) =>
        {
            analysisManager.SwitchMode(i);
        });
        analysisModeSelector.UpdateUI();
    }

    /// <summary>
    /// Keeps the selector in step with the mode SwitchMode set, without raising onValueChanged, so
    /// SwitchMode is not called again.
    /// </summary>
    public void UpdateAnalysisMode(int index)
    {
        analysisModeSelector.index = index;
        analysisModeSelector.UpdateUI();
    }

}
