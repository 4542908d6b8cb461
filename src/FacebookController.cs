/*
 * Puts its object in Modules.FBController on Awake and logs three named ad events through the
 * Facebook SDK's app events.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookController : MonoBehaviour
{
    void Awake()
    {
        Modules.FBController = gameObject;
    }
    public void LogRewarded_shownEvent()
    {
        FB.LogAppEvent("rewarded_shown");
    }
    public void LogAd_shown_interstitialEvent()
    {
        FB.LogAppEvent("ad_shown_interstitial");
    }
    public void LogOmc_shownEvent()
    {
        FB.LogAppEvent("omc_shown");
    }
}
