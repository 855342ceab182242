/*
 * Runs the settings screen for the appearing-targets drill. Init sets each control's range,
 * default and listener, and every listener passes its edit to ChangeValueInManager under a setting
 * name. UpdateUIFromSettings works the other way: it copies a stored config into the controls and
 * shows the panel for its mode. The three mode panels are kept in groups, and lastGroup records
 * the one on screen. Moving the mode selector cross-fades from lastGroup to the new panel, hides
 * the rest and reports the mode. Init has to run first, since it fills groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlraDor.Normetix;
using Michsky.MUIP;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace AlraDor.Normetix.AppearingTargets
{
    /// <summary>
    /// Fills the shared penalty-drill configuration base with this drill's own manager, target,
    /// analysis, UI and config types, including this class itself.
    /// </summary>
    public class AptConfigurationUIManager : DrillConfigurationPenalties<AptManager, AptTarget, AptConfigurationUIManager,
        AptAnalysisManager, AptAnalysisObject, AptPostGameAnalysisUIManager, AptManager.AptGameConfig,
        AptAnalysisUIManager, AptAnalysisManager.AptAnalysisData, AptGameUI, DrillWithPenaltyStatistics>
    {
        [SerializeField] private CanvasGroup _mainCanvasGroup;
        /// <summary>
        /// Maps each game mode to its settings panel. It is filled once in Init, and a mode missing
        /// here makes the two panel-switching methods fail.
        /// </summary>
        private Dictionary<AptManager.AptGameMode, CanvasGroup> groups = new();

        [SerializeField] private HorizontalSelector _gameModeSelector;
        [SerializeField] private SliderManager _shelfDistance;
        [SerializeField] private SliderManager _targetLimiterSlider;

        [SerializeField] private CanvasGroup _normalSettingsUI;

        [SerializeField] private CanvasGroup _multiTargetSettingsUI;

        [SerializeField] private CanvasGroup _coloredSettingsUI;

        [SerializeField] private SliderManager _delayBetweenSpawnsSlider;

        [SerializeField] private SliderManager _multiTargetDelaySlider;
        [SerializeField] private CustomToggle _mltDeactivateAfterTimeToggle;
        [SerializeField] private SliderManager _mltDeacticateAfterTimeSlider;

        [SerializeField] private CustomToggle _clrMultiSpawnToggle;
        [SerializeField] private SliderManager _clrImpostorSpawnChance;
        [SerializeField] private SliderManager _clrImpostorDecayTime;
        [SerializeField] private SliderManager _clrSpawnDelay;

        /// <summary>
        /// The first two MMF_CanvasGroup feedbacks in this player are retargeted on every mode
        /// change: index 0 to the outgoing panel, index 1 to the incoming one.
        /// </summary>
        [SerializeField] private MMF_Player settingsDipFeedback;
        /// <summary>
        /// The panel now shown. Init sets it to the Normal panel, and each mode switch replaces it.
        /// </summary>
        private CanvasGroup lastGroup;

        /// <summary>
        /// Each value is written to its control and then redrawn with UpdateUI or UpdateState.
        /// Writing a slider's value can fire the listeners from Init, which sends the same value
        /// back through ChangeValueInManager.
        /// </summary>
        public override void UpdateUIFromSettings(AptManager.AptGameConfig config)
        {
            base.UpdateUIFromSettings(config);
            _shelfDistance.mainSlider.value = config.shelfDistance;
            _shelfDistance.UpdateUI();
            _targetLimiterSlider.mainSlider.value = config.targetLimiter;
            _targetLimiterSlider.UpdateUI();
            // The index is the enum's integer value, so the enum order has to match the item order
            // added in Init.
            _gameModeSelector.index = (int)config.gameMode;
            _gameModeSelector.UpdateUI();
            _delayBetweenSpawnsSlider.mainSlider.value = config.normDelay;
            _delayBetweenSpawnsSlider.UpdateUI();
            _multiTargetDelaySlider.mainSlider.value = config.multiDelay;
            _multiTargetDelaySlider.UpdateUI();
            _mltDeactivateAfterTimeToggle.toggleObject.isOn = config.mltDeactivateAfterTime;
            _mltDeactivateAfterTimeToggle.UpdateState();
            _mltDeacticateAfterTimeSlider.mainSlider.value = config.mltDeactivateAfterTime100ms;
            _mltDeacticateAfterTimeSlider.UpdateUI();
            _clrImpostorSpawnChance.mainSlider.value = config.clrImpostorSpawnChance;
            _clrImpostorSpawnChance.UpdateUI();
            _clrImpostorDecayTime.mainSlider.value = config.clrImpostorDecayTime;
            _clrImpostorDecayTime.UpdateUI();
            _clrSpawnDelay.mainSlider.value = config.clrSpawnDealy;
            _clrSpawnDelay.UpdateUI();
            _clrMultiSpawnToggle.toggleObject.isOn = config.clrMultiSpawn;
            _clrMultiSpawnToggle.UpdateState();

            // Shows the loaded mode's panel at once, without the fade used by the selector.
            UpdateCategoryVisuals(config.gameMode);
        }

        /// <summary>
        /// Called by the selector with the chosen item index, which is cast straight to the mode.
        /// For example, the third item gives 2. If that mode is not in groups, the method logs an
        /// error and throws before the manager hears of it.
        /// </summary>
        private void OnSelectedGroupChanged(int val)
        {
            AptManager.AptGameMode mode = (AptManager.AptGameMode)val;
            if (groups.TryGetValue(mode, out var group))
            {
                
                // The player must hold at least two MMF_CanvasGroup feedbacks, or the indexing
                // below throws.
                List<MMF_CanvasGroup> canvasFeedbacks = settingsDipFeedback.GetFeedbacksOfType<MMF_CanvasGroup>();
                canvasFeedbacks[0].TargetCanvasGroup = lastGroup;
                canvasFeedbacks[0].PrepareTargets();
                canvasFeedbacks[1].TargetCanvasGroup = group;
                canvasFeedbacks[1].PrepareTargets();

                // Panels that are neither outgoing nor incoming are hidden at once, so only the
                // two being faded can be seen.
                foreach (CanvasGroup cgroup in (from g in groups.Values where g != lastGroup && g != @group select g).ToList())
                {
                    cgroup.alpha = 0;
                    cgroup.interactable = false;
                    cgroup.blocksRaycasts = false;
                }
                
                settingsDipFeedback.PlayFeedbacks();

                // The outgoing panel stops taking clicks as soon as its fade starts.
                if (lastGroup != null)
                {
                    lastGroup.interactable = false;
                    lastGroup.blocksRaycasts = false;
                }

                // The new panel takes input at once; its alpha is left to the feedback.
                lastGroup = group;
                lastGroup.interactable = true;
                lastGroup.blocksRaycasts = true;
            }
            else
            {
                Debug.LogError($"Enum value of type {mode} was not found in groups");
                throw new Exception();
            }
            // Reached only when the mode was found, because the else branch throws.
            ChangeValueInManager("gameModeIndex", mode);
        }

        /// <summary>
        /// Runs after the base setup. The Add calls throw on a second run because the keys already
        /// exist.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            groups.Add(AptManager.AptGameMode.Normal, _normalSettingsUI);
            groups.Add(AptManager.AptGameMode.MultiTarget, _multiTargetSettingsUI);
            groups.Add(AptManager.AptGameMode.Colored, _coloredSettingsUI);

            // Items are rebuilt here so their order lines up with the enum cast in
            // OnSelectedGroupChanged.
            _gameModeSelector.items.Clear();
            _gameModeSelector.items.Add(new HorizontalSelector.Item(){itemTitle = "Single target"});
            _gameModeSelector.items.Add(new HorizontalSelector.Item() { itemTitle = "Multi target" });
            _gameModeSelector.items.Add(new HorizontalSelector.Item() { itemTitle = "No-shoot target" });
            _gameModeSelector.onValueChanged.AddListener(OnSelectedGroupChanged);
            _gameModeSelector.UpdateUI();

            _shelfDistance.usePercent = true;
            // Holds a fraction from 0 to 1 that usePercent shows as a percentage; the default 0.4
            // shows as 40%.
            _shelfDistance.mainSlider.wholeNumbers = false;
            _shelfDistance.mainSlider.maxValue = 1;
            _shelfDistance.mainSlider.minValue = 0f;
            _shelfDistance.mainSlider.value = 0.4f;
            _shelfDistance.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("shelfDistance", val));
            // Added after the storing listener, so the manager's value is already updated when
            // OnShelfDistanceChanged runs.
            _shelfDistance.mainSlider.onValueChanged.AddListener(val => manager.OnShelfDistanceChanged());
            
            


            _shelfDistance.UpdateUI();
            _targetLimiterSlider.usePercent = false;
            // Whole numbers from 1 to 20 with a default of 10, sent to the manager as int.
            _targetLimiterSlider.mainSlider.wholeNumbers = true;
            _targetLimiterSlider.mainSlider.maxValue = 20;
            _targetLimiterSlider.mainSlider.minValue = 1;
            _targetLimiterSlider.mainSlider.value = 10;
            _targetLimiterSlider.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("targetLimiter", (int)val));
            _targetLimiterSlider.UpdateUI();

            //Normal
            _delayBetweenSpawnsSlider.usePercent = false;
            // No default is set, so this slider keeps the value it has in the scene.
            _delayBetweenSpawnsSlider.mainSlider.maxValue = 5;
            _delayBetweenSpawnsSlider.mainSlider.minValue = 0;
            _delayBetweenSpawnsSlider.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("normDelay", val));
            _delayBetweenSpawnsSlider.UpdateUI();

            _multiTargetDelaySlider.usePercent = false;
            // The listener is added before the default is set, so setting the default already
            // reaches the manager.
            _multiTargetDelaySlider.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("multiDelay", val));
            _multiTargetDelaySlider.mainSlider.value = 2;
            _multiTargetDelaySlider.mainSlider.maxValue = 5;
            _multiTargetDelaySlider.mainSlider.minValue = 0;
            _multiTargetDelaySlider.UpdateUI();

            _mltDeactivateAfterTimeToggle.toggleObject.onValueChanged.AddListener(val => ChangeValueInManager("mltDeactivateAfterTime", val));

            _mltDeacticateAfterTimeSlider.usePercent = false;
            _mltDeacticateAfterTimeSlider.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("mltDeactivateAfterTime100ms", val));
            _mltDeacticateAfterTimeSlider.mainSlider.value = 2;
            _mltDeacticateAfterTimeSlider.mainSlider.maxValue = 5;
            _mltDeacticateAfterTimeSlider.mainSlider.minValue = 0.5f;
            _mltDeacticateAfterTimeSlider.UpdateUI();

            _clrImpostorSpawnChance.usePercent = false;
            // Whole numbers are not enforced, and the int cast truncates: 42.8 reaches the manager
            // as 42. The range is 10 to 75.
            _clrImpostorSpawnChance.useRoundValue = true;
            _clrImpostorSpawnChance.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("clrImpostorSpawnChance", (int)val));
            _clrImpostorSpawnChance.mainSlider.value = 30;
            _clrImpostorSpawnChance.mainSlider.maxValue = 75;
            _clrImpostorSpawnChance.mainSlider.minValue = 10;
            _clrImpostorSpawnChance.UpdateUI();

            _clrImpostorDecayTime.usePercent = false;
            _clrImpostorDecayTime.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("clrImpostorDecayTime", val));
            _clrImpostorDecayTime.mainSlider.value = 1;
            _clrImpostorDecayTime.mainSlider.maxValue = 5;
            _clrImpostorDecayTime.mainSlider.minValue = 0;
            _clrImpostorDecayTime.UpdateUI();

            _clrSpawnDelay.usePercent = false;
            // The key is spelled like the config member that UpdateUIFromSettings reads,
            // clrSpawnDealy.
            _clrSpawnDelay.mainSlider.onValueChanged.AddListener(val => ChangeValueInManager("clrSpawnDealy", val));
            _clrSpawnDelay.mainSlider.value = 1;
            _clrSpawnDelay.mainSlider.maxValue = 5;
            _clrSpawnDelay.mainSlider.minValue = 0;
            _clrSpawnDelay.UpdateUI();

            // Starts off. The multi-target toggle above gets no start state here and keeps its
            // scene state.
            _clrMultiSpawnToggle.toggleObject.isOn = false;
            _clrMultiSpawnToggle.toggleObject.onValueChanged.AddListener(val => ChangeValueInManager("clrMultiSpawn", val));
            _clrMultiSpawnToggle.UpdateState();

            // Makes Normal the starting panel, so the first mode change has an outgoing panel to
            // fade. Other panels keep their scene alpha until a change or UpdateCategoryVisuals
            // hides them.
            lastGroup = groups[AptManager.AptGameMode.Normal];
            lastGroup.alpha = 1;
            lastGroup.interactable = true;
            lastGroup.blocksRaycasts = true;
        }

        /// <summary>
        /// Hides all panels, then shows and enables only the one for mode. A mode not among the
        /// three registered throws KeyNotFoundException.
        /// </summary>
        public void UpdateCategoryVisuals(AptManager.AptGameMode mode)
        {
            foreach (CanvasGroup group in groups.Values)
            {
                group.alpha = 0;
                group.interactable = false;
                group.blocksRaycasts = false;
            }

            lastGroup = groups[mode];

            lastGroup.alpha = 1;
            lastGroup.interactable = true;
            lastGroup.blocksRaycasts = true;
        }
    }
}
