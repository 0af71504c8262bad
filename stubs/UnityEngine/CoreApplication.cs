// Stand-in for UnityEngine's Application, Debug, Screen, QualitySettings, RuntimePlatform, SystemLanguage, TextureFormat.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11
    }

    public enum SystemLanguage
    {
        English = 10, Korean = 23
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public static class Application
    {
        /// <summary>
        /// Always Android here, whatever the host runs on, so platform checks take the Android
        /// path. Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate = -1;
        public static string dataPath => EngineHost.DataPath;
        public static string persistentDataPath => EngineHost.DataPath;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(v)) v = Environment.GetEnvironmentVariable("LANG");
                return v != null && v.StartsWith("ko", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Korean : SystemLanguage.English;
            }
        }

        public static void LoadLevel(string name) { EngineHost.s_pendingLoad = name; }
        public static void Quit() { EngineHost.QuitRequested = true; EngineHost.Print("Application.Quit"); }
        public static void OpenURL(string url) { EngineHost.Print("OpenURL: " + url); }
    }

    public static class Debug
    {
        static string Text(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => EngineHost.Print(Text(message));
        public static void LogWarning(object message) => EngineHost.Print("Warning: " + Text(message));
        public static void LogError(object message) => EngineHost.Print("Error: " + Text(message));
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720, unlike Unity, which reports the current screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class QualitySettings
    {
        internal static int s_level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Math.Max(0, Math.Min(index, 5)); }
        public static int GetQualityLevel() => s_level;
    }
}
