/*
 * Binds the dimensions page of the settings UI to SettingsManager.Data.Dimensions. Awake registers
 * the component with SettingsManager. Init, run at most once, fills the measuring-system selector
 * and attaches listeners that push each UI change into the settings data. ApplyValues copies the
 * stored settings back into the controls and unit labels. The labels switch between metric units
 * (m, cm) and the other system (ft, in) depending on the chosen measuring system.
 */
using Michsky.MUIP;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AlraDor.NormetixCore
{
    public class DimensionsSettingsManager : MonoBehaviour, ISettingsUIMenu
    {
        /// <summary>
        /// Set by the first Init call so repeated calls do not add items or listeners twice.
        /// </summary>
        public bool didInit { get; set; } = false;

        [SerializeField] private HorizontalSelector measuringSystemHSelector;
        [SerializeField] private SliderManager widthSlider;
        [SerializeField] private SliderManager projectionDistanceSlider;
        [SerializeField] private TMP_Text projectionDistanceSubtitle;
        [SerializeField] private TMP_Text projectionDiagonalSubtitle;

        private void Awake()
        {
            SettingsManager.RegisterMenu(this);
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Called after each measuring-system change: rewrites the unit labels and reloads both
        /// sliders from the settings data, so the displayed numbers follow the newly selected
        /// system.
        /// </summary>
        void RefreshIndicators()
        {
            if (SettingsManager.Data.Dimensions.Measuring == SettingsManager.SettingsDimensionsData.MeasuringSystem.Metrics)
            {
                projectionDistanceSubtitle.text = "Projection distance (m)";
                projectionDiagonalSubtitle.text = "Projection width (cm)";
            }
            else
            {
                projectionDistanceSubtitle.text = "Projection distance (ft)";
                projectionDiagonalSubtitle.text = "Projection width (in)";
            }
            widthSlider.mainSlider.value = SettingsManager.Data.Dimensions.GetProjectionWidth();
            widthSlider.UpdateUI();

            projectionDistanceSlider.mainSlider.value = SettingsManager.Data.Dimensions.GetProjectionDistance();
            projectionDistanceSlider.UpdateUI();
        }

        public void Init()
        {
            if (didInit)
                return;
            didInit = true;

            // Selector items are added in the order of these names, so a selector index is a
            // position in this list.
            var systems = SettingsManager.Data.Dimensions.GetSystemNames();


            measuringSystemHSelector.items.Clear();
            foreach (var sys in systems)
            {
                measuringSystemHSelector.items.Add(new HorizontalSelector.Item { itemTitle = sys });
            }
            // The two listeners run in the order added: the setting is stored first, so
            // RefreshIndicators then reads the new measuring system.
            measuringSystemHSelector.onValueChanged.AddListener(x => SettingsManager.OnValueChange("measuringSystem", x, SettingsManager.SettingType.Dimensions));
            measuringSystemHSelector.onValueChanged.AddListener(x => { RefreshIndicators(); });
            measuringSystemHSelector.UpdateUI();

            // Width range 10 to 600 and distance range 1 to 100; these limits are fixed here
            // whatever the measuring system.
            widthSlider.mainSlider.minValue = 10;
            widthSlider.mainSlider.maxValue = 600;
            // Slider moves are written straight to the dimensions data through SetWidth, not
            // through SettingsManager.OnValueChange as the selector is.
            widthSlider.mainSlider.onValueChanged.AddListener(f =>
            {
                SettingsManager.Data.Dimensions.SetWidth(f);
            });

            projectionDistanceSlider.mainSlider.minValue = 1;
            projectionDistanceSlider.mainSlider.maxValue = 100;
            projectionDistanceSlider.mainSlider.onValueChanged.AddListener(f =>
            {
                SettingsManager.Data.Dimensions.SetDistance(f);                
            });
        }

        /// <summary>
        /// Loads stored values into the controls. If anything throws, the dimensions data is reset
        /// to defaults, saved, and this method runs once more with safetyLock set; if that retry
        /// throws too, the lock is cleared and the exception passes to the caller, so there is at
        /// most one retry.
        /// </summary>
        public void ApplyValues()
        {
            try
            {


                widthSlider.mainSlider.value = SettingsManager.Data.Dimensions.GetProjectionWidth();
                widthSlider.UpdateUI();

                projectionDistanceSlider.mainSlider.value = SettingsManager.Data.Dimensions.GetProjectionDistance();
                projectionDistanceSlider.UpdateUI();
                if (SettingsManager.Data.Dimensions.Measuring == SettingsManager.SettingsDimensionsData.MeasuringSystem.Metrics)
                {
                    projectionDistanceSubtitle.text = "Projection distance (m)";
                    projectionDiagonalSubtitle.text = "Projection width (cm)";
                }
                else
                {
                    projectionDistanceSubtitle.text = "Projection distance (ft)";
                    projectionDiagonalSubtitle.text = "Projection width (in)";
                }
                // The stored measuringSystem value is used directly as the selector index,
                // matching the order of GetSystemNames in Init.
                measuringSystemHSelector.index = SettingsManager.Data.Dimensions.measuringSystem;
                measuringSystemHSelector.UpdateUI();
            }
            catch (Exception e)
            {
                MonoBehaviour.print("Error occurred when applying sound settings! Default was used instead");
                if (safetyLock)
                {
                    safetyLock = false;
                    throw e;
                }
                SettingsManager.Data.Dimensions.LoadDefault();
                SettingsManager.ForceSaveSettings();
                safetyLock = true;
                ApplyValues();
            }
            // Reached after success or a successful retry, leaving the lock clear for the next
            // call.
            safetyLock = false;
        }

        /// <summary>
        /// True only during the retry after a failure; it stops a second failure from recursing
        /// again.
        /// </summary>
        bool safetyLock = false;
    }
}
