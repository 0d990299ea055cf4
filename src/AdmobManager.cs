/*
 * Manages AdMob units built from ids in the SDKSetting resource: a standard bottom banner, a 320
 * by 215 bottom banner and an interstitial. Init loads all three up front and hides both banners,
 * so the show and hide calls only switch visibility. Release destroys the units and sets them to
 * null. After that every other public method fails until Init runs again.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdmobManager
{
    #region AdMod

    BannerView banner;
    BannerView big_banner;
    InterstitialAd interstitial;

    string banner_id = string.Empty;
    string big_banner_id = string.Empty;
    string interstitial_id = string.Empty;

    #endregion

    #region Load & Init

    /// <summary>
    /// Builds a new default request on every access.
    /// </summary>
    AdRequest adRequest
    {
        get
        {
            return new AdRequest.Builder().Build();
        }
    }

    public void SetIds()
    {
        var setting = Resources.Load<SDKSetting>("SDK/SDKSetting");
        banner_id = setting.Admob_Banner_ID;
        big_banner_id = setting.Admob_Big_Banner_ID;
        interstitial_id = setting.Admob_Interstitial_ID;
    }

    public void Init() {
        SetIds();

        banner = new BannerView(banner_id, AdSize.Banner, AdPosition.Bottom);
        banner.LoadAd(adRequest);
        banner.Hide();

        big_banner = new BannerView(big_banner_id, new AdSize(320, 215), AdPosition.Bottom);
        big_banner.LoadAd(adRequest);
        big_banner.Hide();

        interstitial = new InterstitialAd(interstitial_id);
        LoadInterstitial();
        // Reloading on close starts loading the next interstitial as soon as the last one is
        // dismissed. IsInterstitialLoaded reports when it is ready.
        interstitial.OnAdClosed += (object sender, EventArgs args) =>
        {
            LoadInterstitial();
        };
    }

    #endregion

    #region Release

    public void Release()
    {
        banner.Destroy();
        big_banner.Destroy();
        interstitial.Destroy();
        banner = null; big_banner = null; interstitial = null;
    }

    #endregion

    private void LoadInterstitial()
    {
        interstitial.LoadAd(adRequest);
    }

    #region Banner

    public void ShowBanner()
    {
        banner.Show();
    }

    public void HideBanner()
    {
        banner.Hide();
    }

    public void ShowBicBanner()
    {
        big_banner.Show();
    }

    public void HideBicBanner()
    {
        big_banner.Hide();
    }

    #endregion

    #region Interstitial

    public void ShowInterstitial()
    {
        interstitial.Show();
    }

    public bool IsInterstitialLoaded()
    {
        return interstitial.IsLoaded();
    }

    #endregion
}
