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
        public static float maximumDeltaTime = 1f / 3f;
        public static int captureFramerate;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float smoothDeltaTime => s_deltaTime;
        public static float unscaledDeltaTime => s_frameCount > 0 ? 1f / 60f : 0f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float time => s_inFixed ? (float)EngineHost.s_fixedTime : (float)EngineHost.s_time;
        public static float fixedTime => (float)EngineHost.s_fixedTime;
        public static float unscaledTime => (float)EngineHost.s_unscaledTime;
        public static float realtimeSinceStartup => s_frameCount / 60f;
        public static float timeSinceLevelLoad => (float)(EngineHost.s_time - EngineHost.s_levelLoadTime);
        public static int frameCount => s_frameCount;
    }
}
