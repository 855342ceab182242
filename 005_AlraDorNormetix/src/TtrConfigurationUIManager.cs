/*
 * Binds the target-thrower settings panel to the drill's configuration. Init hooks each slider and
 * toggle to ChangeValueInManager, using strings that match TtrConfigurableData's field names, and
 * then sets ranges and defaults. UpdateUIFromSettings pushes a TtrConfigurableData back onto the
 * controls; TtrManager calls it at Start and after its data loads. The listeners are attached
 * before the defaults are assigned, so any default that changes a control's value also fires its
 * listener and writes into the config.
 */
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.Events;

namespace AlraDor.Normetix
{
    public class TtrConfigurationUIManager : 
        DrillConfigurationBase<TtrManager, TtrTarget, TtrConfigurationUIManager, TtrAnalysisManager, 
            TtrAnalyzableObject, TtrEndMenuManager, TtrManager.TtrConfigurableData,
            TtrAnalysisUIManager, TtrAnalysisManager.TtrAnalysisData, 
            TtrGameUI, DrillWithDifficultyStatistics>
    {
        
    [SerializeField] private SliderManager targetCountSlider;
    [SerializeField] private SliderManager spawnDelaySlider;
    [SerializeField] private SliderManager maxHorizontalMovementSlider;

    [SerializeField] private CustomToggle spawnNoShootToggle;
    [SerializeField] private CustomToggle upwardsForceToggle;
    [SerializeField] private CustomToggle hVelocityToggle;
        
        
        protected override void Init()
        {
            base.Init();
            //targetCount
            targetCountSlider.mainSlider.onValueChanged.AddListener(delegate(float value){ ChangeValueInManager("targetCount", (int)value);});
            // wholeNumbers makes the slider snap to integers, so the (int) cast in the listener
            // loses nothing. The range is 1 to 50 targets, with a default of 10.
            targetCountSlider.mainSlider.wholeNumbers = true;
            targetCountSlider.mainSlider.minValue = 1;
            targetCountSlider.mainSlider.maxValue = 50;
            targetCountSlider.mainSlider.value = 10;
            targetCountSlider.UpdateUI();

            //spawnDelay
            spawnDelaySlider.mainSlider.onValueChanged.AddListener(delegate(float value){ChangeValueInManager("spawnDelay", value / 10f);});
            // This slider works in tenths of a second and the listener divides by 10. Its 1 to 50
            // range maps to 0.1 s to 5 s, the default of 10 gives 1 s, and because whole numbers
            // are not enforced, 12.5 becomes 1.25 s.
            spawnDelaySlider.mainSlider.minValue = 1f;
            spawnDelaySlider.mainSlider.maxValue = 50f;
            spawnDelaySlider.mainSlider.value = 10f;
            spawnDelaySlider.UpdateUI();

            //maxHorizontalMovement
            maxHorizontalMovementSlider.mainSlider.onValueChanged.AddListener(delegate(float value){ChangeValueInManager("maxHorizontalForce", value);});
            // The value is passed unscaled as maxHorizontalForce, which TtrManager uses as the
            // upper bound of each target's random sideways force.
            maxHorizontalMovementSlider.mainSlider.minValue = 0.1f;
            maxHorizontalMovementSlider.mainSlider.maxValue = 5f;
            maxHorizontalMovementSlider.mainSlider.value = 2.5f;
            maxHorizontalMovementSlider.UpdateUI();
            
            //toggles
            //spawnNoShoot
            spawnNoShootToggle.toggleObject.onValueChanged.AddListener(delegate(bool x){ChangeValueInManager("spawnNoShoot", x);});
            // The toggle defaults are: spawnNoShoot off, randomized upward force on, horizontal
            // force on. UpdateState refreshes each toggle's visuals after isOn changes.
            spawnNoShootToggle.toggleObject.isOn = false;
            spawnNoShootToggle.UpdateState();
            //randomizeForce
            upwardsForceToggle.toggleObject.onValueChanged.AddListener(delegate(bool x){ChangeValueInManager("randomizeUpwardsForce",x);});
            upwardsForceToggle.toggleObject.isOn = true;
            upwardsForceToggle.UpdateState();
            //useHForce
            hVelocityToggle.toggleObject.onValueChanged.AddListener(delegate(bool x){ChangeValueInManager("useHorizontalForce", x);});
            hVelocityToggle.toggleObject.isOn = true;
            hVelocityToggle.UpdateState();
            
            
  
            
        }
        

        

        /// <summary>
        /// Reverses the listeners' mappings; for example, a spawnDelay of 1.5 s is shown as 15 on
        /// the slider. Assigning a value that differs from the current one fires the listener,
        /// which writes the same value back into the config.
        /// </summary>
        public override void UpdateUIFromSettings(TtrManager.TtrConfigurableData data)
        {
            
            //SingleSlider - TargetCount
            targetCountSlider.mainSlider.value = data.targetCount;
            // A Unity Slider clamps values to its range, so a loaded targetCount of 80 shows as
            // 50, and the listener then stores 50.
            targetCountSlider.UpdateUI();
            

            //SingleSlider - SpawnDelay
            spawnDelaySlider.mainSlider.value = data.spawnDelay * 10f;
            spawnDelaySlider.UpdateUI();

            //Toggle - SpawnNoShoot
            spawnNoShootToggle.toggleObject.isOn = data.spawnNoShoot;
            spawnNoShootToggle.UpdateState();

            //Toggle - RandomizeUpwardsForce
            upwardsForceToggle.toggleObject.isOn = data.randomizeUpwardsForce;
            upwardsForceToggle.UpdateState();

            //Toggle - UseHorizontalForce
            hVelocityToggle.toggleObject.isOn = data.useHorizontalForce;
            hVelocityToggle.UpdateState();
            
            //SingleSlider - MaxForce
            maxHorizontalMovementSlider.mainSlider.value = data.maxHorizontalForce;
            // The maximum force is applied last. Like the others, its slider clamps the value to
            // 0.1 to 5.
            maxHorizontalMovementSlider.UpdateUI();
        }
    }
}
