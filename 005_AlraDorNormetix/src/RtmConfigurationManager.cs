/*
 * Builds the drill's settings menu. Init sets the movement toggle, velocity, target-count and
 * hits-required sliders, and the mode selector, each with its range and default. Each control is
 * wired so a change is written into the config through manager.ChangeValuesInData.
 * UpdateUIFromSettings pushes a given RtmConfig back into those controls. RtmManager calls it on
 * Start and after data loads, so the menu shows the current settings.
 */
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AlraDor.Normetix
{
    public class RtmConfigurationManager : DrillConfigurationPenalties<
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
        #region Init functions

        protected override void Init()
        {
            base.Init();


            //target move
            targetMoveTgl.toggleObject.onValueChanged.AddListener(
                (bool val) =>
                {
                    // Each key passed to ChangeValuesInData is the name of the RtmConfig field it
                    // sets.
                    manager.ChangeValuesInData("moveTargets", val);
                }
                );

            targetMoveTgl.toggleObject.isOn = true;
            targetMoveTgl.UpdateState();

            //target velocity
            targetVelocitySlider.usePercent = false;
            // Velocity is a fraction from 0 to 1 with a default of 0.5. The listener is attached
            // before the value is assigned, so a value change fires it and writes the default into
            // the config.
            targetVelocitySlider.mainSlider.wholeNumbers = false;
            targetVelocitySlider.mainSlider.maxValue = 1;
            targetVelocitySlider.mainSlider.minValue = 0;
            targetVelocitySlider.mainSlider.value = .5f;
            targetVelocitySlider.mainSlider.onValueChanged.AddListener(
                (float val) =>
                {
                    manager.ChangeValuesInData("targetVelocity", val);
                }
                );
            targetVelocitySlider.UpdateUI();

            //spawned target count
            targetCountSlider.usePercent = false;
            // Whole numbers from 1 to 20 with a default of 10. The float from the slider is
            // already integral, so the cast turns 10f into 10 exactly.
            targetCountSlider.mainSlider.wholeNumbers = true;
            targetCountSlider.mainSlider.maxValue = 20;
            targetCountSlider.mainSlider.minValue = 1;
            targetCountSlider.mainSlider.value = 10;
            targetCountSlider.mainSlider.onValueChanged.AddListener(
                (float val) =>
                {
                    manager.ChangeValuesInData("spawnTargetCount", (int)val);
                }
                );
            targetCountSlider.UpdateUI();

            //target hit count
            hitsRequiredSlider.usePercent = false;
            // Each target needs between 1 and 5 hits, with a default of 1.
            hitsRequiredSlider.mainSlider.wholeNumbers = true;
            hitsRequiredSlider.mainSlider.maxValue = 5;
            hitsRequiredSlider.mainSlider.minValue = 1;
            hitsRequiredSlider.mainSlider.value =1;
            hitsRequiredSlider.mainSlider.onValueChanged.AddListener(
                (float val) =>
                {
                    manager.ChangeValuesInData("hitsRequired", (int)val);
                }
                );
            hitsRequiredSlider.UpdateUI();


            // Multi target comes first here, matching RTMDrillMode (MultiTarget 0, SingleTarget
            // 1), so the index casts directly. The analysis selector uses the opposite order.
            modeSelector.items.Clear();
            modeSelector.defaultIndex = 0;
            modeSelector.index = 0;
            modeSelector.items.Add(new HorizontalSelector.Item
            {
                itemTitle = "Multi target"
            }
            );
            modeSelector.items.Add(new HorizontalSelector.Item
            {
                itemTitle = "Single target",
            }
            );
            modeSelector.onValueChanged.AddListener(
                (int i) =>
            {
                manager.ChangeValuesInData("mode", (RTMDrillMode)i);
            });
            modeSelector.UpdateUI();
        }
        /// <summary>
        /// Each control is assigned and then refreshed. The difficulty and mode selectors take
        /// their enum values as indices.
        /// </summary>
        public override void UpdateUIFromSettings (RtmConfig data)
        {
            base.UpdateUIFromSettings(data);
            targetMoveTgl.toggleObject.isOn = data.moveTargets;
            targetMoveTgl.UpdateState();
            targetVelocitySlider.mainSlider.value = data.targetVelocity;
            targetVelocitySlider.UpdateUI();
            targetCountSlider.mainSlider.value = data.spawnTargetCount;
            targetCountSlider.UpdateUI();
            hitsRequiredSlider.mainSlider.value = data.hitsRequired;
            hitsRequiredSlider.UpdateUI();
            difficultySelector.index = (int)data.DrillDifficulty;
            difficultySelector.UpdateUI();
            modeSelector.index = (int)data.mode;
            modeSelector.UpdateUI();

        }

        #endregion Init functions

        [UnityEngine.SerializeField]
        private CustomToggle targetMoveTgl;
        [UnityEngine.SerializeField]
        private SliderManager targetVelocitySlider;
        [UnityEngine.SerializeField]
        private SliderManager targetCountSlider;
        [UnityEngine.SerializeField]
        private SliderManager hitsRequiredSlider;



        [UnityEngine.SerializeField]
        private HorizontalSelector modeSelector;
    }
}
