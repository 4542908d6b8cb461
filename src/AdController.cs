/*
 * Loads and shows banner, interstitial and rewarded video ads through one of three networks,
 * chosen by typeAds, and grants rewards through Modules.RewardVideo. Awake keeps a single instance
 * alive across scenes and picks the ad unit ids for the platform, then Start initializes AppLovin
 * and preloads a rewarded video and an interstitial. Each show method first checks blockAds; the
 * banner and interstitial paths also check the remove-ad preference. Close, failure and reward
 * callbacks request the next ad, so a fresh one is usually loading after each show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using ChartboostSDK;

public class AdController : MonoBehaviour
{
    public string bannerAndroid;
    public string bannerIOS;
    public string interAnroid;
    public string interIOS;
    public string rewardAndroid;
    public string rewardIOS;
    private string bannerAdId;
    private string interstitialAdId;
    private string rewardVideoAdId;
    public bool isDebug;
    public bool isOnTop;
    public TypeAds typeAds = TypeAds.Applovin;
    public bool useBanner;
    private RewardBasedVideoAd rewardBasedVideo;
    private BannerView bannerView;
    private InterstitialAd interstitial;
    /// <summary>
    /// Static, so it is shared by every AdController: the first one to wake sets it, and any later
    /// instance sees it set.
    /// </summary>
    private static bool checkExist = false;
    public string SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";
    public bool blockAds;
    private void Awake()
    {
        // A duplicate placed in a later scene destroys its own game object, leaving the first
        // instance as the survivor.
        if (checkExist)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            checkExist = true;
            DontDestroyOnLoad(gameObject);
        }
        // Only the iPhone player picks the iOS ids; every other platform, the editor included,
        // uses the Android ids.
        bool iOS = Application.platform == RuntimePlatform.IPhonePlayer;
        bannerAdId = iOS ? bannerIOS : bannerAndroid;
        interstitialAdId = iOS ? interIOS : interAnroid;
        rewardVideoAdId = iOS ? rewardIOS : rewardAndroid;

       
    }
    void Start()
    {
        // AppLovin is initialized whatever typeAds is, before the first load calls below.
        AppLovin.SetSdkKey(SDK_KEY);
        AppLovin.InitializeSdk();
        AppLovin.SetUnityAdListener("AdController");

        loadRewardVideo();
        loadInterstitial();
        if (useBanner)
            showBannerAd();
    }
    #region BANNER Ad
    public void showBannerAd()
    {
        if (blockAds) return;
        // Any nonzero stored value counts as ads removed; a missing key reads as 0 and lets the
        // banner show.
        if (PlayerPrefs.GetInt(Modules.keyRemoveAd, 0) != 0)
            return;
         if (typeAds == TypeAds.Applovin){
            AppLovin.ShowAd(-10000,-50000);
         }
        else if (typeAds == TypeAds.Admob)
        {
        // The previous AdMob banner is destroyed first, so a repeated call replaces it instead of
        // adding a second banner.
        removeBannerAd();
        if (isOnTop)
        {
             bannerView = new BannerView(bannerAdId, AdSize.SmartBanner, AdPosition.Top);

        }
        else
        {
             bannerView = new BannerView(bannerAdId, AdSize.SmartBanner, AdPosition.Bottom);

        }
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
        }
        

    }

    public void hideBannerAd()
    {
        if (blockAds) return;
        if (bannerView != null)
        {
            bannerView.Hide();

        }
    }

    /// <summary>
    /// Hide leaves the view in place, while Destroy releases it; bannerView keeps its reference
    /// afterwards.
    /// </summary>
    public void removeBannerAd()
    {
        if (blockAds) return;
        if (bannerView != null)
        {
            bannerView.Destroy();

        }
    }
    #endregion

    #region INTERSTITIAL Ad
    public void loadInterstitial()
    {
        if (blockAds) return;
        if (PlayerPrefs.GetInt(Modules.keyRemoveAd, 0) != 0)
            return;
        // Chartboost caches at the default location and returns here, so it never reaches the
        // AdMob branch below.
        if (typeAds == TypeAds.Chartboost)
        {
            Chartboost.cacheInterstitial(CBLocation.Default);
            return;
        }
        if (typeAds == TypeAds.Applovin){
            AppLovin.PreloadInterstitial();
         }else {
            // Any type other than Chartboost and Applovin is treated as AdMob, and each load makes
            // a new InterstitialAd object.
            interstitial = new InterstitialAd(interstitialAdId);
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
         }
    }

    public void showInterstitial()
    {
        if (blockAds) return;
        if (PlayerPrefs.GetInt(Modules.keyRemoveAd, 0) != 0)
            return;
        if (typeAds == TypeAds.Chartboost)
        {
            // When nothing is cached a load is requested, and show is still called in the same
            // step; a second interstitial is then cached for the next call.
            if (!Chartboost.hasInterstitial(CBLocation.Default))
            {
                loadInterstitial();
            }
            Chartboost.showInterstitial(CBLocation.Default);
            Chartboost.cacheInterstitial(CBLocation.Default);
            return;
        }
        if (typeAds == TypeAds.Applovin){
            
             if(!AppLovin.HasPreloadedInterstitial())
                AppLovin.PreloadInterstitial();
             
            AppLovin.ShowInterstitial();
         } else {
             if (!interstitial.IsLoaded())
             {
                 loadInterstitial();
             }
             interstitial.Show();
             // Removing each handler before adding it keeps exactly one subscription, however many
             // times the interstitial is shown.
             interstitial.OnAdOpening -= onInterstitialEvent;
            interstitial.OnAdClosed -= onInterstitialCloseEvent;
            interstitial.OnAdOpening += onInterstitialEvent;
             interstitial.OnAdClosed += onInterstitialCloseEvent;
         }
    }
    private void onInterstitialEvent(object sender, EventArgs args)
    {
        
    }

    /// <summary>
    /// An AdMob interstitial shows once, so the next one loads as this one closes.
    /// </summary>
    private void onInterstitialCloseEvent(object sender, EventArgs args)
    {
        loadInterstitial();
    }
    #endregion

    #region REWARD VIDEO Ad
    public void loadRewardVideo()
    {
        if (blockAds) return;
        // The remove-ad preference is not checked here, so rewarded videos still load after ads
        // are removed.
        if (typeAds == TypeAds.Chartboost)
        {
            Chartboost.cacheRewardedVideo(CBLocation.Default);
            return;
        }
        if (typeAds == TypeAds.Applovin){
             AppLovin.LoadRewardedInterstitial();
         } else {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
            AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, rewardVideoAdId);

         }
    }

    public void showRewardVideo()
    {
        if (blockAds) return;
        // The shown event is logged before readiness is checked, so it is also logged when nothing
        // is ready and only a load starts.
        if (Modules.FBController != null)
            Modules.FBController.GetComponent<FacebookController>().LogRewarded_shownEvent();
        if (typeAds == TypeAds.Chartboost)
        {
            // If no video is ready the call only starts a load, and the caller gets no video or
            // reward this time.
            if (Chartboost.hasRewardedVideo(CBLocation.Default))
            {
                Chartboost.showRewardedVideo(CBLocation.Default);
                Chartboost.cacheRewardedVideo(CBLocation.Default);
                Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
                Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;

            }
            else
            {
                loadRewardVideo();
            }
            return;
        }
        if (typeAds == TypeAds.Applovin){
           if (AppLovin.IsIncentInterstitialReady())
            {
                AppLovin.ShowRewardedInterstitial();
            }
            else
            {
                loadRewardVideo();
            }
         } else {
             
            if (rewardBasedVideo.IsLoaded())
            {
            rewardBasedVideo.Show();
            // RewardBasedVideoAd.Instance is one shared object, so handlers are removed and
            // re-added to keep one subscription each.
            rewardBasedVideo.OnAdRewarded -= onRewardedVideoEvent;
            rewardBasedVideo.OnAdClosed -= onRewardedVideoSkippedEvent;

            rewardBasedVideo.OnAdFailedToLoad -= onRewardedVideoFailedEvent;

            rewardBasedVideo.OnAdRewarded += onRewardedVideoEvent;
            rewardBasedVideo.OnAdClosed += onRewardedVideoSkippedEvent;

            rewardBasedVideo.OnAdFailedToLoad += onRewardedVideoFailedEvent;

            }
            else
            {
                loadRewardVideo();
            }
         }
    }

    private void onRewardedVideoSkippedEvent(object sender, EventArgs args)
    {
        loadRewardVideo();
    }

    private void onRewardedVideoFailedEvent(object sender, EventArgs args)
    {
        loadRewardVideo();
    }

    private void onRewardedVideoEvent(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("User rewarded with: " + amount.ToString() + " " + type);
        // The reward is granted through Modules.RewardVideo no matter what type and amount were
        // reported; those two are only printed.
        Modules.RewardVideo();
        loadRewardVideo();
    }

    /// <summary>
    /// The reward amount passed by Chartboost is not used; completion alone grants the reward.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        Modules.RewardVideo();
    }
    private void onAppLovinEventReceived(string ev)
    {

        // Events are matched by substring, and the first branch that matches wins; load success or
        // failure does nothing.
        if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            // The rewarded video displayed successfully and the user should get the reward

            Modules.RewardVideo();
        }
        else if (ev.Contains("LOADEDREWARDED") || ev.Contains("LOADREWARDEDFAILED"))
        {

            // A rewarded video was successfully loaded or failed to load
        }
        else if (ev.Contains("HIDDENREWARDED"))
        {
            // A rewarded video was closed, preload the next rewarded video
            loadRewardVideo();
        }
    }
    #endregion
}
