// Stand-in for Ultimate Mobile's ads and Google Mobile Ads' interstitials: shown, then closed on the next frame.
using System;
using UnityEngine;

public static class UM_AdManager {
    public static event Action OnInterstitialClosed;

    internal static void ResetState() {
        OnInterstitialClosed = null;
    }

    public static void Init() {
    }

    public static void LoadInterstitialAd() {
    }

    public static void ShowInterstitialAd() {
        EngineHost.Print("Interstitial shown");
        StubServices.Later(() => {
            if (OnInterstitialClosed != null) OnInterstitialClosed();
        });
    }
}

public static class GoogleMobileAd {
    public static void LoadInterstitialAd() {
    }
}
