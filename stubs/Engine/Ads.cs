// Stand-in for the ad SDKs (GoogleMobileAds, Unity Ads, Vungle): loads succeed and shown ads end on the next frame.
using System;
using System.Collections.Generic;
using EngineStub;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        bool _loaded, _destroyed;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { Loop.Post(() => _loaded = !_destroyed); }
        public bool IsLoaded() { return _loaded; }

        /// <summary>Logs "ad: interstitial"; the ad closes on the next frame.</summary>
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Log.Write("ad: interstitial");
            Loop.Post(() => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
        }

        public void Destroy() { _destroyed = true; _loaded = false; }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool _ready;

        public static void Initialize(string gameId, bool testMode) { Loop.Post(() => _ready = true); }
        public static bool IsReady(string placementId) { return _ready; }

        /// <summary>Logs "ad: rewarded"; the ad finishes on the next frame.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            Log.Write("ad: rewarded");
            Loop.Post(() => { if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished); });
        }
    }
}

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView = true;
}

public static class Vungle
{
    static bool _ready;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string androidAppId, string iosAppId, string windowsAppId) { EngineStub.Loop.Post(() => _ready = true); }
    public static bool isAdvertAvailable() { return _ready; }

    /// <summary>Logs "ad: rewarded"; the ad finishes on the next frame.</summary>
    public static void playAdWithOptions(Dictionary<string, object> options)
    {
        EngineStub.Log.Write("ad: rewarded");
        EngineStub.Loop.Post(() => { if (onAdFinishedEvent != null) onAdFinishedEvent(new AdFinishedEventArgs()); });
    }
}
