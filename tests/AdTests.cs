/*
 * Checks the ad layer by its console output. Each test starts a fresh game with a chosen ad
 * network, prefs and platform. It then drives AdController, GameManager and Modules and asserts on
 * the lines the networks and the Facebook controller print. Start points Console at a StringWriter
 * before the game starts, so startup lines are captured too. Take empties that writer after each
 * read, so every assertion sees only what the last steps printed. RunUntilIdle or Frame is run
 * after each call whose later effect the test checks.
 */
using System;
using System.IO;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdTests
{
    /// <summary>
    /// Console must be redirected before TestGame.Start, because the banner line is printed during
    /// startup.
    /// </summary>
    static StringWriter Start(string ads, string prefs = "", string platform = "LinuxPlayer")
    {
        var output = new StringWriter();
        Console.SetOut(output);
        TestGame.Start(prefs, ads: ads, platform: platform);
        return output;
    }

    static string Take(StringWriter output)
    {
        string text = output.ToString();
        // Clearing the builder makes the next Take return only text written after this one.
        output.GetStringBuilder().Clear();
        return text;
    }

    [Theory]
    [InlineData("Applovin", "AppLovin: banner shown")]
    [InlineData("Admob", "AdMob: banner banner-android shown at the Bottom")]
    [InlineData("Chartboost", null)]
    [InlineData("Admob", "AdMob: banner banner-ios shown at the Bottom", "IPhonePlayer")]
    public void BannerInterstitialAndRewardedVideoOnEachNetwork(string network, string banner, string platform = "LinuxPlayer")
    {
        StringWriter output = Start(network, platform: platform);
        string started = Take(output);
        if (banner != null) Assert.Contains(banner, started);
        AdController ads = TestGame.Get<AdController>("AdController");
        // Two rounds check that an interstitial is shown again after the first one, not just once.
        for (int i = 0; i < 2; i++)
        {
            ads.showInterstitial();
            EngineHost.RunUntilIdle();
            Assert.Contains("interstitial", Take(output));
        }
        ads.showRewardVideo();
        Assert.Contains("rewarded video shown", Take(output));
    }

    [Fact]
    public void RemovedAdsKeepRewardedVideosAndBlockedAdsStopAll()
    {
        StringWriter output = Start("Admob", "RemoveAd=1");
        Assert.DoesNotContain("banner", Take(output));
        AdController ads = TestGame.Get<AdController>("AdController");
        ads.showInterstitial();
        ads.showRewardVideo();
        // With RemoveAd=1 the interstitial prints nothing. The rewarded video still logs its
        // Facebook event and then the AdMob line, in that order.
        Assert.Equal("Facebook event: rewarded_shown\nAdMob: rewarded video shown\n", Take(output));
        // With blockAds set, the banner, rewarded video and removal calls all print no AdMob line.
        ads.blockAds = true;
        ads.showBannerAd();
        ads.showRewardVideo();
        ads.removeBannerAd();
        EngineHost.RunUntilIdle();
        Assert.DoesNotContain("AdMob", Take(output));

        // A fresh game without RemoveAd has a banner, so hide and remove each print their own
        // line.
        output = Start("Admob");
        Take(output);
        TestGame.Get<AdController>("AdController").hideBannerAd();
        TestGame.Get<AdController>("AdController").removeBannerAd();
        Assert.Equal("AdMob: banner banner-android hidden\nAdMob: banner banner-android removed\n", Take(output));
    }

    [Theory]
    [InlineData("Applovin")]
    [InlineData("Admob")]
    [InlineData("Chartboost")]
    public void RewardsOfARewardedVideo(string network)
    {
        StringWriter output = Start(network, "Coins=5");
        GameManager gm = TestGame.Get<GameManager>("GameManager");
        // Sets up a failed round (failure box open, knife hidden, timer bar empty) so that reward
        // 0 can be seen undoing each part.
        Modules.boxFailed.SetActive(true);
        TestGame.Get<SpriteRenderer>("Knife").enabled = false;
        gm.barTimer.GetComponent<Image>().fillAmount = 0;
        gm.ShowRewardVideo(0);
        EngineHost.RunUntilIdle();
        Assert.False(Modules.boxFailed.activeSelf);
        Assert.True(TestGame.Get<SpriteRenderer>("Knife").enabled);
        Assert.InRange(gm.barTimer.GetComponent<Image>().fillAmount, 0.9f, 1);
        Assert.Contains("Facebook event: omc_shown", Take(output));

        gm.boxShowVideo.SetActive(true);
        // Reward 1 adds 200 coins: the 5 from the prefs plus 200 gives the label 205, and the
        // video offer box closes.
        gm.ShowRewardVideo(1);
        EngineHost.RunUntilIdle();
        Assert.Equal("205", TestGame.Get<Text>("Coins").text);
        Assert.False(gm.boxShowVideo.activeSelf);

        // Reward 2 raises xSpeed to 2 within two short frames, and xSpeed drops back to 1 once ten
        // seconds have passed.
        gm.ShowRewardVideo(2);
        EngineHost.Frame(0.1f);
        EngineHost.Frame(0.1f);
        Assert.Equal(2, Modules.xSpeed);
        EngineHost.Frame(10);
        Assert.Equal(1, Modules.xSpeed);
    }

    [Fact]
    public void NoRewardWhenNoVideoIsReady()
    {
        Start("Admob");
        GameManager gm = TestGame.Get<GameManager>("GameManager");
        // Two requests back to back yield one reward of 200, not 400, because the second finds no
        // video ready.
        gm.ShowRewardVideo(1);
        gm.ShowRewardVideo(1);
        EngineHost.RunUntilIdle();
        Assert.Equal(200, PlayerPrefs.GetInt("Coins"));

        Start("Chartboost");
        // Showing Chartboost's video directly, before the game asks, leaves the game's request
        // with no coins. Afterwards a video at the default location is ready again.
        Chartboost.showRewardedVideo(CBLocation.Default);
        TestGame.Get<GameManager>("GameManager").ShowRewardVideo(1);
        EngineHost.RunUntilIdle();
        Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
        Assert.True(Chartboost.hasRewardedVideo(CBLocation.Default));
    }

    [Fact]
    public void InterstitialPopupEveryThirdCallAndItsEventOnceAMinute()
    {
        StringWriter output = Start("Applovin");
        // The popup box opens on the third CheckShowInterAd call, not on the first two.
        Modules.CheckShowInterAd();
        Modules.CheckShowInterAd();
        Assert.False(Modules.interPopupBox.activeSelf);
        Modules.CheckShowInterAd();
        Assert.True(Modules.interPopupBox.activeSelf);
        // No Facebook event is logged within the first minute.
        Assert.DoesNotContain("ad_shown_interstitial", Take(output));
        // After 60 seconds, the next two calls log the interstitial event once, not twice.
        EngineHost.Frame(60);
        Modules.CheckShowInterAd();
        Modules.CheckShowInterAd();
        Assert.Equal("Facebook event: ad_shown_interstitial\n", Take(output));

        // With the Facebook controller destroyed, later ad calls print no Facebook line and must
        // still raise no engine errors.
        UnityEngine.Object.DestroyImmediate(Scene.Find("FacebookController"));
        EngineHost.Frame(61);
        Modules.CheckShowInterAd();
        TestGame.Get<GameManager>("GameManager").ShowRewardVideo(0);
        EngineHost.RunUntilIdle();
        Assert.DoesNotContain("Facebook", Take(output));
        Assert.Empty(EngineHost.errors);
    }
}
