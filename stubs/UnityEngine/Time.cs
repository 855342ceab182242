// Stand-in for UnityEngine.Time (Unity engine): engine time advanced by the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_DeltaTime;
        private static bool s_InFixed;

        /// <summary>
        /// Stays the frame time inside the fixed step; Unity returns fixedTime there.
        /// </summary>
        public static float time { get; private set; }
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; private set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => EngineHost.RealTime;

        internal static void Reset()
        {
            time = unscaledDeltaTime = s_DeltaTime = fixedTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void Advance(float realDelta)
        {
            unscaledDeltaTime = realDelta;
            s_DeltaTime = realDelta * timeScale;
            time += s_DeltaTime;
            frameCount++;
        }

        internal static void BeginFixed()
        {
            fixedTime += fixedDeltaTime;
            s_InFixed = true;
        }

        internal static void EndFixed() => s_InFixed = false;
    }
}
