// Stand-ins for the ad SDKs that AdController calls: AppLovin, Google Mobile Ads (GoogleMobileAds.Api) and
// Chartboost (ChartboostSDK). A load makes an ad ready (an AdMob interstitial on the next frame); a show prints
// what it shows and uses the ad up; the end of a rewarded video and an ad's opening and closing come on a later
// frame.
using System;
using UnityEngine;

public static class AppLovin
{
    static bool interstitialReady, rewardedReady;
    static string listener;

    /// <summary>
    /// Both do nothing here, so ads load and show whether or not they were called, unlike the real
    /// SDK.
    /// </summary>
    public static void SetSdkKey(string sdkKey) { }
    public static void InitializeSdk() { }
    public static void SetUnityAdListener(string gameObjectName) => listener = gameObjectName;
    /// <summary>
    /// The position is ignored and the banner is only logged.
    /// </summary>
    public static void ShowAd(int x, int y) => Debug.Log("AppLovin: banner shown");
    public static void PreloadInterstitial() => interstitialReady = true;
    public static bool HasPreloadedInterstitial() => interstitialReady;
    public static void ShowInterstitial()
    {
        if (!interstitialReady) return;
        interstitialReady = false;
        Debug.Log("AppLovin: interstitial shown");
    }
    public static void LoadRewardedInterstitial() => rewardedReady = true;
    public static bool IsIncentInterstitialReady() => rewardedReady;
    public static void ShowRewardedInterstitial()
    {
        if (!rewardedReady) return;
        rewardedReady = false;
        Debug.Log("AppLovin: rewarded video shown");
        EngineHost.Later(() =>
        {
            GameObject.Find(listener)?.SendMessage("onAppLovinEventReceived", "REWARDAPPROVEDINFO");
            GameObject.Find(listener)?.SendMessage("onAppLovinEventReceived", "HIDDENREWARDED");
        });
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class BannerView
    {
        string adUnitId;
        AdPosition position;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }
        public void LoadAd(AdRequest request) => Debug.Log($"AdMob: banner {adUnitId} shown at the {position}");
        public void Hide() => Debug.Log($"AdMob: banner {adUnitId} hidden");
        public void Destroy() => Debug.Log($"AdMob: banner {adUnitId} removed");
    }

    public class InterstitialAd
    {
        string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdOpening, OnAdClosed;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        /// <summary>As on a device, the ad is ready only on a later frame.</summary>
        public void LoadAd(AdRequest request) => EngineHost.Later(() => loaded = true);
        public bool IsLoaded() => loaded;
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log($"AdMob: interstitial {adUnitId} shown");
            EngineHost.Later(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        bool loaded;
        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } } // loads never fail here
        /// <summary>
        /// Ready at once here, where the real SDK loads over the network and reports readiness
        /// later.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId) => loaded = true;
        public bool IsLoaded() => loaded;
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob: rewarded video shown");
            EngineHost.Later(() =>
            {
                // The reward is always type "reward" and amount 1 here, while the real SDK passes
                // the values configured for the ad unit.
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static CBLocation Default = new CBLocation();
        public override string ToString() => "Default";
    }

    public static class Chartboost
    {
        static bool interstitialReady, rewardedReady;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void cacheInterstitial(CBLocation location) => interstitialReady = true;
        public static bool hasInterstitial(CBLocation location) => interstitialReady;
        public static void showInterstitial(CBLocation location)
        {
            if (!interstitialReady) return;
            interstitialReady = false;
            Debug.Log("Chartboost: interstitial shown");
        }
        public static void cacheRewardedVideo(CBLocation location) => rewardedReady = true;
        public static bool hasRewardedVideo(CBLocation location) => rewardedReady;
        public static void showRewardedVideo(CBLocation location)
        {
            if (!rewardedReady) return;
            rewardedReady = false;
            Debug.Log("Chartboost: rewarded video shown");
            EngineHost.Later(() => didCompleteRewardedVideo?.Invoke(location, 1));
        }
    }
}
