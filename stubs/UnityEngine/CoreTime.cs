// Stand-in for UnityEngine.Time: frame-driven scaled and unscaled clocks.
namespace UnityEngine
{
    public static class Time
    {
        internal static int s_frameCount;
        internal static float s_deltaTime;
        internal static bool s_inFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        /// <summary>
        /// Assumes 60 frames per second; Unity measures real elapsed time.
        /// </summary>
        public static float unscaledDeltaTime => s_frameCount > 0 ? 1f / 60f : 0f;
        public static float time => s_inFixed ? (float)EngineHost.s_fixedTime : (float)EngineHost.s_time;
        public static float realtimeSinceStartup => s_frameCount / 60f;
        public static int frameCount => s_frameCount;
    }
}
