/*
 * Configuration panel for the speed-shooting drill, forwarding its time and distance sliders to
 * the drill manager.
 */
using TMPro;
using UnityEngine;

using UnityEngine.UI;

using Michsky.MUIP;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Events;

namespace AlraDor.Normetix
{
    public class SpsConfigurationUIManager : DrillConfigurationBase<SpsManager, SpsTarget, SpsConfigurationUIManager, SpsAnalysisManager, SpsAnalyzableObject, SpsEndMenuManager, SpsManager.SpsConfigurationData, SpsAnalysisUI, SpsAnalysisManager.SpsAnalysisData, SpsGameUI, DrillWithDifficultyStatistics>
    {

        [SerializeField]
        SliderManager timeSlider;
        [SerializeField]
        SliderManager distanceSlider;

        /// <summary>
        /// Time ranges from 1 to 7 with a default of 3, distance from 0 to 10 with a default of 0.
        /// The listeners are added before the defaults are set, so a default that differs from the
        /// slider's value reaches the manager at once; distance changes also move the preview
        /// target.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            timeSlider.mainSlider.onValueChanged.AddListener(delegate { ChangeValueInManager("time", timeSlider.mainSlider.value); });
            timeSlider.mainSlider.minValue = 1;
            timeSlider.mainSlider.maxValue = 7;
            timeSlider.mainSlider.value = 3;
            timeSlider.UpdateUI();

            distanceSlider.mainSlider.onValueChanged.AddListener(delegate { ChangeValueInManager("distance", distanceSlider.mainSlider.value); });
            distanceSlider.mainSlider.onValueChanged.AddListener(delegate { manager.UpdateTargetDistance(); });
            distanceSlider.mainSlider.minValue = 0;
            distanceSlider.mainSlider.maxValue = 10;
            distanceSlider.mainSlider.value = 0;
            distanceSlider.UpdateUI();
        }

        /// <summary>
        /// Setting a slider's value clamps it to the slider's range and fires its listeners, so
        /// loaded values flow back to the manager as well.
        /// </summary>
        public override void UpdateUIFromSettings(SpsManager.SpsConfigurationData data)
        {
            distanceSlider.mainSlider.value = data.distance;
            distanceSlider.UpdateUI();
            timeSlider.mainSlider.value = data.time;
            timeSlider.UpdateUI();
        }
    }
}
