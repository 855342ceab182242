/*
 * Binds the general page of the settings menu to SettingsManager. On Awake the page registers
 * itself with SettingsManager. Init, guarded by didInit so it runs once, fills the start-mode
 * selector and both hit-color lists from the general settings and forwards every control change to
 * SettingsManager.OnValueChange under a key. ApplyValues copies the stored general settings back
 * into the controls and does nothing until Init has run. If copying throws, defaults are loaded,
 * saved and applied once more, and a second failure is rethrown.
 */
using System;
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.NormetixCore.Settings
{
    class GeneralSettingsManager : MonoBehaviour, ISettingsUIMenu
    {
        [SerializeField]
        CustomToggle hitsVisibleToggle;
        [SerializeField]
        CustomToggle shotToStartToggle;
        [SerializeField]
        CustomToggle directAnalysisToggle;
        [SerializeField]
        CustomToggle showOffsetToggle;
        [SerializeField]
        CustomToggle autoShowDrillGuide;
        [SerializeField]
        CustomToggle showFPSToggle;
        [SerializeField]
        CustomDropdown primaryHitColorDD;
        [SerializeField]
        CustomDropdown secondaryHitColorDD;
        [SerializeField]
        HorizontalSelector startModeSelector;
        /// <summary>
        /// Marks that ApplyValues is in its retry after loading defaults, turning a second failure
        /// into a rethrow instead of endless recursion; it is cleared on success.
        /// </summary>
        bool safetyLock;
        public bool didInit { get ; set; }

        private void Awake()
        {
            SettingsManager.RegisterMenu(this);
        }
        public void Init()
        {
            // The early return keeps repeated Init calls from adding listeners again, which would
            // report each change more than once.
            if (didInit)
            {
                return;
            }
            didInit = true;
            // Toggle keys are literal strings, while the selector and dropdown keys come from
            // nameof on the general settings fields, so renaming those fields also changes the key
            // sent.
            hitsVisibleToggle.toggleObject.onValueChanged.AddListener((x) => SettingsManager.OnValueChange("hitsVisible", x, SettingsManager.SettingType.General));
            hitsVisibleToggle.UpdateState();

            shotToStartToggle.toggleObject.onValueChanged.AddListener((x) => SettingsManager.OnValueChange("shootToStart", x, SettingsManager.SettingType.General));
            shotToStartToggle.UpdateState();

            directAnalysisToggle.toggleObject.onValueChanged.AddListener((x) => SettingsManager.OnValueChange("directAnalysis", x, SettingsManager.SettingType.General));
            directAnalysisToggle.UpdateState();

            showOffsetToggle.toggleObject.onValueChanged.AddListener((x) => SettingsManager.OnValueChange("showOffset", x, SettingsManager.SettingType.General));
            showOffsetToggle.UpdateState();

            showFPSToggle.toggleObject.onValueChanged.AddListener((x) => SettingsManager.OnValueChange("showFPS", x, SettingsManager.SettingType.General));
            showFPSToggle.UpdateState();


            autoShowDrillGuide.toggleObject.onValueChanged.AddListener((x) => SettingsManager.OnValueChange("autoShowDrillGuide", x, SettingsManager.SettingType.General));
            autoShowDrillGuide.UpdateState();


            string[] startTypes = SettingsManager.Data.General.GetStartTypes();
            // Items are rebuilt from GetStartTypes, so the selector's order follows that array and
            // the stored startMode is an index into it.
            startModeSelector.items.Clear();
            foreach (string startType in startTypes)
            {
                startModeSelector.CreateNewItem(startType);
            }

            // The index starts at 0 before the listener is attached; ApplyValues applies the saved
            // value afterwards.
            startModeSelector.index = 0;
            startModeSelector.onValueChanged.AddListener((x) => SettingsManager.OnValueChange(nameof(SettingsManager.Data.General.startMode), x, SettingsManager.SettingType.General));
            startModeSelector.SetupSelector();

            string[] colorsName = SettingsManager.Data.General.GetColorsNames();
            primaryHitColorDD.items.Clear();
            secondaryHitColorDD.items.Clear();
            // Both dropdowns get the same color names in the same order, so primaryHitColorIndex
            // and secondaryHitColorIndex index one shared list.
            foreach (string color in colorsName)
            {
                primaryHitColorDD.CreateNewItem(color);
                secondaryHitColorDD.CreateNewItem(color);
            }
            primaryHitColorDD.SetDropdownIndex(0);
            primaryHitColorDD.onValueChanged.AddListener((x) => SettingsManager.OnValueChange(nameof(SettingsManager.Data.General.primaryHitColorIndex), x, SettingsManager.SettingType.General));
            primaryHitColorDD.SetupDropdown();

            secondaryHitColorDD.SetDropdownIndex(0);
            secondaryHitColorDD.onValueChanged.AddListener((x) => SettingsManager.OnValueChange(nameof(SettingsManager.Data.General.secondaryHitColorIndex), x, SettingsManager.SettingType.General));
            secondaryHitColorDD.SetupDropdown();
        }

        public void ApplyValues()
        {
            if(!didInit)
            {
                return;
            }
            var settings = SettingsManager.Data.General;
            try
            {
                hitsVisibleToggle.toggleObject.isOn = settings.HitsVisible;
                hitsVisibleToggle.UpdateState();
                shotToStartToggle.toggleObject.isOn = settings.ShootToStart;
                shotToStartToggle.UpdateState();
                directAnalysisToggle.toggleObject.isOn = settings.DirectAnalysis;
                directAnalysisToggle.UpdateState();
                showOffsetToggle.toggleObject.isOn = settings.ShowOffset;
                showOffsetToggle.UpdateState();
                showFPSToggle.toggleObject.isOn = settings.ShowFPS;
                showFPSToggle.UpdateState();

                autoShowDrillGuide.toggleObject.isOn = settings.AutoShowDrillGuide;
                autoShowDrillGuide.UpdateState();

                primaryHitColorDD.SetDropdownIndex(settings.primaryHitColorIndex);
                secondaryHitColorDD.SetDropdownIndex(settings.secondaryHitColorIndex);

                startModeSelector.index = settings.startMode;
                startModeSelector.UpdateUI();
            }
            catch (Exception e)
            {
                print("Error occurred when applying general settings! Default was used instead");
                if(safetyLock)
                {
                    safetyLock = false;
                    throw e;
                }
                else
                {
                    // On the first failure the general settings are replaced with defaults and
                    // saved, then the lock is set and ApplyValues runs again; if the defaults also
                    // fail, that nested call rethrows.
                    SettingsManager.Data.General.LoadDefault();
                    SettingsManager.ForceSaveSettings();
                    safetyLock = true;
                    ApplyValues();
                }
            }
            // This is reached after any successful pass, including after a retry returns, so the
            // next ApplyValues starts unlocked.
            safetyLock = false;
        }
    }
}
