/*
 * Wraps AdColony interstitial ads. Init configures the SDK with ids from the SDKSetting resource
 * and registers handlers, and once configuration completes an ad is requested for the first zone.
 * The handlers keep isAvailable and adcolony_ad in step with the SDK, and closing an ad starts the
 * next request. Reward events pass their success flag to the callback set through
 * SetShowResultAction.
 */
using UnityEngine;
using UnityEngine.Events;

using AdColony;
using System.Collections.Generic;

public class AdcolonyManager
{
    UnityAction<bool> m_action_show_result;

    #region Ads Info

    string app_id = string.Empty;
    string[] zone_ids;

    AdColony.InterstitialAd adcolony_ad = null;
    bool isAvailable = false;

    #endregion

    #region Init

    public void SetIds()
    {
        var setting = Resources.Load<SDKSetting>("SDK/SDKSetting");
        app_id = setting.Adcolony_App_ID;
        zone_ids = setting.Adcolony_ZONE_IDs;
    }

    public void Init()
    {
        SetIds();

        AppOptions app_options = new AppOptions();
        app_options.AdOrientation = AdOrientationType.AdColonyOrientationAll;
        AdColony.Ads.Configure(app_id, app_options, zone_ids);

        AdColony.Ads.OnConfigurationCompleted += OnCompleteConfigure;
        // Only a delivered ad sets isAvailable. Failure, opening and expiry clear it, and failure
        // or expiry also drop the stored ad.
        AdColony.Ads.OnRequestInterstitial += (ad) => { isAvailable = true; adcolony_ad = ad; };
        AdColony.Ads.OnRequestInterstitialFailed += () => { isAvailable = false; adcolony_ad = null; };
        AdColony.Ads.OnRequestInterstitialFailedWithZone += (str) => { isAvailable = false; adcolony_ad = null; };
        AdColony.Ads.OnOpened += (ad_) => { isAvailable = false; };
        AdColony.Ads.OnClosed += (ad) => { isAvailable = false; RequestAd(); };
        AdColony.Ads.OnExpiring += (ad_) => { adcolony_ad = null; isAvailable = false; };

        AdColony.Ads.OnRewardGranted += ShowResult;

    }

    #endregion
    void OnCompleteConfigure(List<Zone> list_zone) { RequestAd(); }
    void RequestAd()
    {
        AdOptions adOptions = new AdOptions();
        adOptions.ShowPrePopup = false;
        adOptions.ShowPostPopup = false;
        // Only the first configured zone is ever requested, so zone_ids needs at least one entry.
        AdColony.Ads.RequestInterstitialAd(zone_ids[0], adOptions);
    }

    public void SetShowResultAction(UnityAction<bool> action_show_result)
    {
        m_action_show_result = action_show_result;
    }

    public bool isReadyShow()
    {
        // Polling while nothing is loaded starts a new request, so this returns true only after a
        // later OnRequestInterstitial has fired.
        if (!isAvailable) { RequestAd(); }

        return isAvailable;
    }

    public void ShowAd()
    {
        if(adcolony_ad != null)
            Ads.ShowAd(adcolony_ad);
    }

    void OnVideoFinished(bool isShown) 
    { 
    
    }

    void ShowResult(string zoneId, bool isSuccess,string name, int amount)
    {
        if (m_action_show_result != null)
            m_action_show_result(isSuccess);
    }
}
