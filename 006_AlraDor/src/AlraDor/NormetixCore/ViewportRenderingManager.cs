/*
 * Applies stored rendering settings to the running application. Init subscribes
 * OnRenderingSettingsChanged to SettingsManager's rendering change event. That handler sets the
 * quality level, moves the window to the chosen monitor, then sets the resolution and full-screen
 * mode in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.NormetixCore
{
    public static class ViewportRenderingManager
    {
        public static void Init()
        {
            SettingsManager.e_RenderingSettingChanged += OnRenderingSettingsChanged;
        }

        private static void OnRenderingSettingsChanged()
        {
            var renderingData = SettingsManager.Data.Rendering;
            if (QualitySettings.GetQualityLevel() != renderingData.qualityLevelIndex)
            {
                QualitySettings.SetQualityLevel(renderingData.qualityLevelIndex);
            }

            List<DisplayInfo> layout = new List<DisplayInfo>();
            Screen.GetDisplayLayout(layout);



            // An out-of-range monitor index throws here, e.g. index 2 with two displays, and the
            // catch moves the window to the first display instead.
            try
            {
                if (Screen.mainWindowDisplayInfo.name != layout[renderingData.monitorIndex].name)
                {
                    var info = layout[renderingData.monitorIndex];
                    Screen.MoveMainWindowTo(ref info, Vector2Int.zero);
                }
            }
            catch (System.Exception)
            {
                var info = layout[0];
                Screen.MoveMainWindowTo(ref info, Vector2Int.zero);
            }

            var resolution = SettingsManager.Data.Rendering.UsedResolutions[renderingData.resolutionIndex];
            Debug.Log("Resolution change X: " + resolution.width + " Y: " + resolution.height);
            // The resolution is set with the current full-screen mode; the mode itself is then
            // replaced below from the stored flag.
            Screen.SetResolution(
                resolution.width,
                resolution.height,
                Screen.fullScreenMode);

            Screen.fullScreen = SettingsManager.Data.Rendering.FullScreenMode;
            // Screen.fullScreen changes only at the end of the frame, so the stored flag decides.
            if (!SettingsManager.Data.Rendering.FullScreenMode)
                Screen.fullScreenMode = FullScreenMode.Windowed;
            else
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        }
        public static void OnDisplaySettingsValChanged()
        {
            var displayData = SettingsManager.Data.Rendering;
        }
        /// <summary>
        /// Calls both handlers in sequence, so the stored rendering settings are applied without a
        /// change event.
        /// </summary>
        public static void UpdateAll()
        {
            OnDisplaySettingsValChanged();
            OnRenderingSettingsChanged();
        }
    }
}
