// Stand-in for UnityEngine's Application, Debug, Screen, QualitySettings, RuntimePlatform, SystemLanguage, TextureFormat.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
        Hungarian = Hugarian
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static bool runInBackground;
        public static int targetFrameRate = -1;
        public static string version => "1.0";
        public static string bundleIdentifier => "com.example.taxi";
        public static string identifier => bundleIdentifier;
        public static string productName => "Taxi";
        public static string companyName => "Example";
        public static string unityVersion => "5.6.0f3";
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string dataPath => EngineHost.DataPath;
        public static string persistentDataPath => EngineHost.DataPath;
        public static string temporaryCachePath => EngineHost.DataPath;
        public static string streamingAssetsPath => System.IO.Path.Combine(EngineHost.DataPath, "StreamingAssets");
        public static string loadedLevelName => EngineHost.CurrentScene;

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
        public static void CaptureScreenshot(string filename) { EngineHost.Print("CaptureScreenshot: " + filename); }
    }

    public static class Debug
    {
        static string Text(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => EngineHost.Print(Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => EngineHost.Print("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => EngineHost.Print("Error: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => EngineHost.Print("Exception: " + e);
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static bool isDebugBuild => true;
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 320f;
        public static int sleepTimeout;
        public static bool fullScreen = true;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class QualitySettings
    {
        internal static int s_level;
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Math.Max(0, Math.Min(index, names.Length - 1)); }
        public static int GetQualityLevel() => s_level;
        public static int vSyncCount;
        public static int antiAliasing;
    }
}
