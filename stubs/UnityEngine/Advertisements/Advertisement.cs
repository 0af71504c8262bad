// Stand-in for UnityEngine.Advertisements (Unity Ads): always ready; a shown video reports Finished on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;

        /// <summary>Prints the video shown; the callback gets Finished during the next frame.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            EngineHost.Print("[Ads] Video shown" + (placementId != null ? ": " + placementId : ""));
            EngineHost.Later(() =>
            {
                if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
            });
        }
    }
}
