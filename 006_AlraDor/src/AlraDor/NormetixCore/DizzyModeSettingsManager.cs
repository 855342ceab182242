/*
 * Binds the dizzy mode settings page to SettingsManager.Data.DizzyMode. Awake registers the
 * component with SettingsManager. Init, run once, builds both intensity selectors with four levels
 * each and routes selector and toggle changes to SettingsManager.OnValueChange under the DizzyMode
 * setting type. ApplyValues pushes stored values back into the controls, falling back to defaults
 * once if that fails.
 */
using Michsky.MUIP;
using System;
using TMPro;
using UnityEngine;

namespace AlraDor.NormetixCore
{
    public class DizzyModeSettingsManager : MonoBehaviour, ISettingsUIMenu
    {
        public bool didInit { get; set; } = false;
        [SerializeField] private CustomToggle dizzyModeToggle;
        [SerializeField] private HorizontalSelector effectIntensitySelector;
        [SerializeField] private HorizontalSelector cameraShakeIntensitySelector;

        private void Awake()
        {
            SettingsManager.RegisterMenu(this);
        }
        public void Init()
        {
            if (didInit)
                return;
            didInit = true;

            // Selector positions 0 to 3 are what gets stored as shakeIntensityIndex, so this item
            // order defines what each stored index means, e.g. 2 shows Extreme.
            cameraShakeIntensitySelector.items.Clear();
            cameraShakeIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Mild" });
            cameraShakeIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Intense" });
            cameraShakeIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Extreme" });
            cameraShakeIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Lost balance" });

            cameraShakeIntensitySelector.onValueChanged.AddListener(
                i => SettingsManager.OnValueChange("shakeIntensityIndex", i, SettingsManager.SettingType.DizzyMode));

            cameraShakeIntensitySelector.UpdateUI();

            dizzyModeToggle.toggleObject.onValueChanged.AddListener(
                x => SettingsManager.OnValueChange("isEnabled", x, SettingsManager.SettingType.DizzyMode));

            dizzyModeToggle.UpdateState();


            // The effect selector shares the first three titles with the shake selector but names
            // its fourth level differently; its index is stored as effectIntensityIndex.
            effectIntensitySelector.items.Clear();
            effectIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Mild" });
            effectIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Intense" });
            effectIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Extreme" });
            effectIntensitySelector.items.Add(new HorizontalSelector.Item { itemTitle = "Beyond Extreme" });

            effectIntensitySelector.onValueChanged.AddListener(
                i => SettingsManager.OnValueChange("effectIntensityIndex", i, SettingsManager.SettingType.DizzyMode));

            effectIntensitySelector.UpdateUI();
        }
        public void ApplyValues()
        {
            try
            {
                dizzyModeToggle.toggleObject.isOn = SettingsManager.Data.DizzyMode.IsEnabled;
                dizzyModeToggle.UpdateState();

                // Stored indices are assigned as they are, so they need to lie between 0 and 3 to
                // match the four items added in Init.
                cameraShakeIntensitySelector.index = SettingsManager.Data.DizzyMode.shakeIntensityIndex;
                cameraShakeIntensitySelector.UpdateUI();

                effectIntensitySelector.index = SettingsManager.Data.DizzyMode.effectIntensityIndex;
                effectIntensitySelector.UpdateUI();
            }
            catch (Exception e)
            {
                // On the first failure the dizzy mode data is reset to defaults, saved and applied
                // again with safetyLock set; a second failure clears the lock and rethrows.
                MonoBehaviour.print("Error occurred when applying sound settings! Default was used instead");
                if (safetyLock)
                {
                    safetyLock = false;
                    throw e;
                }
                SettingsManager.Data.DizzyMode.LoadDefault();
                SettingsManager.ForceSaveSettings();
                safetyLock = true;
                ApplyValues();
            }
            safetyLock = false;
        }
        /// <summary>
        /// Marks the single retry in ApplyValues.
        /// </summary>
        bool safetyLock = false;
    }
}
