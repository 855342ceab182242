// Stand-in for UnityEngine.Screen, Resolution, DisplayInfo, FullScreenMode and QualitySettings (Unity engine): one 1920x1080 display.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public struct DisplayInfo
    {
        public string name;
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution[] resolutions => new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo { name = "Display 1", width = 1920, height = 1080 };

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        /// <summary>
        /// Only the mode is kept, so width and height stay 1920 and 1080; Unity switches to the
        /// requested resolution.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode) => fullScreenMode = fullscreenMode;

        public static void GetDisplayLayout(List<DisplayInfo> displayLayout)
        {
            displayLayout.Clear();
            displayLayout.Add(mainWindowDisplayInfo);
        }

        public static AsyncOperation MoveMainWindowTo(ref DisplayInfo display, Vector2Int position)
        {
            // The operation is done at once and the window never moves; in Unity the window moves
            // and the operation finishes later.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public static class QualitySettings
    {
        private static int s_Level = 2;

        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int count => names.Length;
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = Mathf.Clamp(index, 0, count - 1);
    }
}
