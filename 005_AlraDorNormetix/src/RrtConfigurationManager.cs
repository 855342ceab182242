/*
 * Builds the rail drill's settings panel and keeps it in step with the drill's config. Init sets
 * each slider, toggle and selector to a range and a starting value. It gives each one a listener
 * that sends the new value to the manager's ChangeValuesInData under a key matching an
 * RrtConfigurableConfig field name. UpdateUIFromSettings goes the other way and writes a loaded
 * config back into the same controls. RrtManager.OnDataLoaded calls it once loading is done.
 * Velocity is the one value that is scaled, by ten in each direction, between the slider and the
 * config.
 */
using System;
using UnityEngine;
using Michsky.MUIP;

namespace AlraDor.Normetix
{
    /// <summary>
    /// The base class's type arguments name the rail drill's manager, target, config and analysis
    /// types, so UpdateUIFromSettings receives an RrtConfigurableConfig.
    /// </summary>
    public class RrtConfigurationManager : DrillConfigurationPenalties<RrtManager, RrtTarget, RrtConfigurationManager, RrtAnalysisManager, RrtAnalysisObject, RrtEndMenuManager, RrtManager.RrtConfigurableConfig, RrtAnalysisUIManager, RrtAnalysisManager.RrtAnalysisData, RrtGameUI, DrillWithPenaltyStatistics>
    {
        [SerializeField] private SliderManager targetEnduranceSlider;
        [SerializeField] private SliderManager targetCountPerRailSlider;
        [SerializeField] private SliderManager targetVelocitySlider;
        [SerializeField] private CustomToggle randomizeVelocity;
        [SerializeField] private HorizontalSelector barrierTypeSelector;
        [SerializeField] private CustomToggle rail1ActiveToggle;
        [SerializeField] private CustomToggle rail2ActiveToggle;
        [SerializeField] private CustomToggle rail3ActiveToggle;


        private bool initializedFeedbacks = false;
        private int indexOfCurrentRail;

        protected override void Init()
        {
            base.Init();

            // SETUP Target slider
            targetCountPerRailSlider.usePercent = false;
            // With usePercent off and whole numbers on, the slider sends plain counts, and the
            // listener casts them to int, so a slider at 5 arrives as targetPerRail 5.
            targetCountPerRailSlider.mainSlider.wholeNumbers = true;
            targetCountPerRailSlider.mainSlider.value = 5;
            targetCountPerRailSlider.mainSlider.minValue = 1;
            targetCountPerRailSlider.mainSlider.maxValue = 10;
            targetCountPerRailSlider.mainSlider.onValueChanged.AddListener(x => manager.ChangeValuesInData("targetPerRail", (int) x));
            targetCountPerRailSlider.UpdateUI();


            targetEnduranceSlider.usePercent = false;
            targetEnduranceSlider.mainSlider.wholeNumbers = true;
            targetEnduranceSlider.mainSlider.minValue = 1;
            targetEnduranceSlider.mainSlider.maxValue = 5;
            targetEnduranceSlider.mainSlider.value = 1;
            // Endurance becomes each target's remainingHits when a rail activates, so a value of 3
            // means a target falls on its third hit.
            targetEnduranceSlider.mainSlider.onValueChanged.AddListener(x => manager.ChangeValuesInData("targetEndurance", (int) x));
            targetEnduranceSlider.UpdateUI();


            // SETUP Target slider
            targetVelocitySlider.usePercent = false;
            targetVelocitySlider.mainSlider.wholeNumbers = true;
            targetVelocitySlider.mainSlider.minValue = 5;
            targetVelocitySlider.mainSlider.maxValue = 25;
            targetVelocitySlider.mainSlider.value = 15;
            // The slider works in tenths: 5..25 maps to 0.5..2.5 through x / 10f, and the starting
            // value of 15 sends a velocity of 1.5.
            targetVelocitySlider.mainSlider.onValueChanged.AddListener(x => manager.ChangeValuesInData("targetVelocity", x / 10f));
            targetVelocitySlider.UpdateUI();

            randomizeVelocity.toggleObject.isOn = false;
            // When this is on, each target spawned afterwards gets a speed drawn within 0.25 of
            // targetVelocity, with 0.5 as the lowest speed.
            randomizeVelocity.toggleObject.onValueChanged.AddListener(x => manager.ChangeValuesInData("randomizeVelocity", x));
            randomizeVelocity.UpdateState();


            // Items are rebuilt from the BarrierType enum names in declaration order, so the
            // selector index equals the enum value and index 0 means None.
            barrierTypeSelector.items.Clear();

            foreach (var name in Enum.GetNames(typeof(RrtManager.BarrierType)))
            {
                var item = new HorizontalSelector.Item() {itemTitle = name};
                barrierTypeSelector.items.Add(item);
            }

            barrierTypeSelector.index = 0;
            // The raw index is sent as barrierIndex, and RrtManager.SpawnBarrier turns index k
            // into the barrier object at position k-1 in each rail group.
            barrierTypeSelector.onValueChanged.AddListener(x => manager.ChangeValuesInData("barrierIndex", x));

            // All three rail toggles start on, and their keys decide which of the three rails
            // RrtManager.SpawnTargets fills.
            rail1ActiveToggle.toggleObject.isOn = true;
            rail1ActiveToggle.toggleObject.onValueChanged.AddListener(x => manager.ChangeValuesInData("rail1Active", x));
            rail1ActiveToggle.UpdateState();

            rail2ActiveToggle.toggleObject.isOn = true;
            rail2ActiveToggle.toggleObject.onValueChanged.AddListener(x => manager.ChangeValuesInData("rail2Active", x));
            rail2ActiveToggle.UpdateState();

            rail3ActiveToggle.toggleObject.isOn = true;
            rail3ActiveToggle.toggleObject.onValueChanged.AddListener(x => manager.ChangeValuesInData("rail3Active", x));
            rail3ActiveToggle.UpdateState();
        }

        /// <summary>
        /// Assigning a Unity slider value or a toggle isOn raises its onValueChanged when the value
        /// changes. These assignments therefore also pass through the listeners set up in Init and
        /// send the same values back to the manager.
        /// </summary>
        public override void UpdateUIFromSettings(RrtManager.RrtConfigurableConfig data)
        {
            base.UpdateUIFromSettings(data);

            targetCountPerRailSlider.mainSlider.value = data.targetPerRail;
            targetCountPerRailSlider.UpdateUI();

            randomizeVelocity.toggleObject.isOn = data.randomizeVelocity;
            randomizeVelocity.UpdateState();

            barrierTypeSelector.index = data.barrierIndex;
            barrierTypeSelector.UpdateUI();

            // This reverses the Init scaling, so a saved velocity of 2 becomes slider value 20.
            targetVelocitySlider.mainSlider.value = data.targetVelocity * 10;

            targetEnduranceSlider.mainSlider.value = data.targetEndurance;

            indexOfCurrentRail = 0;

            // The difficulty enum value is used directly as the selector index.
            difficultySelector.index = (int) data.drillDifficulty;

            difficultySelector.UpdateUI();
            
            rail1ActiveToggle.toggleObject.isOn = data.rail1Active;
            rail1ActiveToggle.UpdateState();
            
            rail2ActiveToggle.toggleObject.isOn = data.rail2Active;
            rail2ActiveToggle.UpdateState();
            
            rail3ActiveToggle.toggleObject.isOn = data.rail3Active;
            rail3ActiveToggle.UpdateState();
            
        }
    }
}
