// Stand-in for UnityEngine.Advertisements (Unity Ads): always ready; a shown video reports Finished on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isSupported => true;
        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId, bool testMode = false) { isInitialized = true; }

        public static bool IsReady() => true;
        public static bool IsReady(string placementId) => true;

        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

        /// <summary>Prints the video shown; the callback gets Finished during the next frame.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            EngineHost.Print("[Ads] Video shown" + (placementId != null ? ": " + placementId : ""));
            isShowing = true;
            EngineHost.Later(() =>
            {
                isShowing = false;
                if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
            });
        }
    }
}
