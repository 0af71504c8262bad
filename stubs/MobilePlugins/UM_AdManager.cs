// Stand-in for Ultimate Mobile's ads and Google Mobile Ads' interstitials: shown, then closed on the next frame.
using System;
using UnityEngine;

public static class UM_AdManager {
    public static event Action OnInterstitialClosed;

    public static bool IsInited { get; private set; }
    public static bool IsInterstitialReady { get; private set; }

    internal static void ResetState() {
        OnInterstitialClosed = null;
        IsInited = false;
        IsInterstitialReady = false;
    }

    public static void Init() {
        IsInited = true;
    }

    public static void LoadInterstitialAd() {
        IsInterstitialReady = true;
    }

    public static void ShowInterstitialAd() {
        IsInterstitialReady = false;
        EngineHost.Print("Interstitial shown");
        StubServices.Later(() => {
            if (OnInterstitialClosed != null) OnInterstitialClosed();
        });
    }
}

public static class GoogleMobileAd {
    public static bool IsInterstitialReady { get; private set; }

    internal static void ResetState() {
        IsInterstitialReady = false;
    }

    public static void LoadInterstitialAd() {
        IsInterstitialReady = true;
    }
}
