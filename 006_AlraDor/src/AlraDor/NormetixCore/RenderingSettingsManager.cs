/*
 * Binds the rendering settings page to SettingsManager.Data.Rendering. Init, run once, fills the
 * quality, resolution and monitor dropdowns and sends each change to SettingsManager.OnValueChange
 * under the Rendering type. ApplyValues later moves the controls to the stored values and, if that
 * throws, falls back to defaults once. Monitor entries come from Screen.GetDisplayLayout, whose
 * order is also what ViewportRenderingManager indexes with the stored monitor index.
 */
using Michsky.MUIP;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.NormetixCore
{
    public class RenderingSettingsManager : MonoBehaviour, ISettingsUIMenu
    {
        [SerializeField] private CustomDropdown qualityLevelDR;
        [SerializeField] private CustomDropdown resolutionLevelDR;
        [SerializeField] private CustomDropdown monitorsDR;
        [SerializeField] private ButtonManager refreshDisplaysBtn;
        [SerializeField] private CustomToggle fScreenMode;
        public bool didInit { get; set; } = false;

        void Awake()
        {
            SettingsManager.RegisterMenu(this);
        }
        public void Init()
        {
            if (didInit)
                return;
            didInit = true;

            qualityLevelDR.items.Clear();
            string[] qualities = QualitySettings.names;
            int index = 0;
            foreach (var quality in qualities)
            {
                qualityLevelDR.items.Add(new CustomDropdown.Item { itemIcon = null, itemIndex = index, itemName = quality });
                ++index;
            }
            // The list is reversed so the highest quality is shown first; a dropdown position x
            // therefore maps back to quality index Count - 1 - x, e.g. with 6 levels position 0
            // stores 5 and position 5 stores 0.
            qualityLevelDR.items.Reverse();

            qualityLevelDR.SetupDropdown();
            qualityLevelDR.onValueChanged.AddListener(x =>
            {
                SettingsManager.OnValueChange("qualityLevelIndex", qualityLevelDR.items.Count - 1 - x, SettingsManager.SettingType.Rendering);
            });

            resolutionLevelDR.items.Clear();
            var resolutions = SettingsManager.Data.Rendering.usedResolutions;

            index = 0;
            foreach (var resolution in resolutions)
            {
                // Each entry is labelled width x height, e.g. 1920x1080, in the order of
                // usedResolutions, so the dropdown position is stored directly as resolutionIndex.
                resolutionLevelDR.items.Add(new CustomDropdown.Item { itemIcon = null, itemIndex = index, itemName = resolution.width + "x" + resolution.height });
                ++index;
            }
            resolutionLevelDR.SetupDropdown();
            resolutionLevelDR.UpdateItemLayout();
            resolutionLevelDR.onValueChanged.AddListener(x => SettingsManager.OnValueChange("resolutionIndex", x, SettingsManager.SettingType.Rendering));

            refreshDisplaysBtn.checkForDoubleClick = false;
            refreshDisplaysBtn.onClick.AddListener(() => UpdateDisplays());

            // Fills the monitor list once now; the refresh button repeats this for displays
            // connected later.
            UpdateDisplays();
            monitorsDR.onValueChanged.AddListener(x => SettingsManager.OnValueChange("monitorIndex", x, SettingsManager.SettingType.Rendering));

            // The toggle's value is stored under the name _fScreenMode.
            fScreenMode.toggleObject.onValueChanged.AddListener(x => SettingsManager.OnValueChange("_fScreenMode", x, SettingsManager.SettingType.Rendering));
            fScreenMode.UpdateState();
        }
        bool safetyLock;
        public void ApplyValues()
        {
            // Skipped until Init has built the dropdown items, since the stored indices point into
            // those lists.
            if (!didInit)
                return;
            var data = SettingsManager.Data.Rendering;
            try
            {
                resolutionLevelDR.ChangeDropdownInfo(data.ResolutionIndex);

                qualityLevelDR.SetupDropdown();
                // Applies the same reversal as Init, turning the stored quality index back into a
                // dropdown position.
                qualityLevelDR.ChangeDropdownInfo(qualityLevelDR.items.Count - 1 - data.QualityIndex);



                // A stored index past the end of the list, e.g. 5 when only 3 resolutions exist,
                // falls back to the first entry.
                if (resolutionLevelDR.items.Count <= data.ResolutionIndex)
                    resolutionLevelDR.ChangeDropdownInfo(0);
                else
                    resolutionLevelDR.ChangeDropdownInfo(data.ResolutionIndex);
                resolutionLevelDR.SetupDropdown();

                fScreenMode.toggleObject.isOn = data.FullScreenMode;
                fScreenMode.UpdateState();
            }
            catch (Exception e)
            {
                // The first failure loads rendering defaults, saves them and retries once with
                // safetyLock set; a failure during the retry clears the lock and rethrows.
                MonoBehaviour.print("Error occurred when applying rendering settings! Default was used instead");
                if (safetyLock)
                {
                    safetyLock = false;
                    throw e;
                }
                SettingsManager.Data.Rendering.LoadDefault();
                SettingsManager.ForceSaveSettings();
                safetyLock = true;
                ApplyValues();
            }
            safetyLock = false;
        }

        /// <summary>
        /// Rebuilds the monitor dropdown from the current display layout, with item indices
        /// following layout order.
        /// </summary>
        public void UpdateDisplays()
        {
            monitorsDR.items.Clear();
            List<DisplayInfo> layout = new List<DisplayInfo>();
            Screen.GetDisplayLayout(layout);

            int index = 0;
            foreach (var displayInfo in layout)
            {
                monitorsDR.items.Add(new CustomDropdown.Item { itemIcon = null, itemIndex = index, itemName = displayInfo.name });
                ++index;
            }
            monitorsDR.SetupDropdown();
            monitorsDR.UpdateItemLayout();
        }

    }
}
