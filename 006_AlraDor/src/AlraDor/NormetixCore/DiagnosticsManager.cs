/*
 * Holds diagnostics values in static fields of a nested static class, so any code can read or
 * write the last frame ID, the screen and detection-area sizes, and the received and recalculated
 * coordinates without a DiagnosticsManager instance.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace AlraDor.NormetixCore
{
    public class DiagnosticsManager : MonoBehaviour
    {
        public static class DiagnosticsData
        {
            public enum GraphMode
            {
                Full,
                FPS
            }
            public static int lastFrameID = 0;
            public static int screenSizeWidth;
            public static int screenSizeHeight;
            public static int detectionAreaWidth;
            public static int detectionAreaHeight;
            public static int receivedX = 0;
            public static int receivedY = 0;
            public static int recalculatedX = 0;
            public static int recalculatedY = 0;

            public static void EnableGraphs(GraphMode mode)
            {
            }
        }
    }
}
