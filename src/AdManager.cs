/*
 * Routes every ad request in the game through one lazily created instance: AdMob serves banners
 * and interstitials, and rewarded videos go to whichever of three rewarded networks is ready
 * first. Init must run before any other call, because it creates the network wrappers and points
 * their result callbacks at RewardedResult, which forwards to the single action set through
 * SetShowResultAction. The DataManager's remove-ads flag blocks banners and interstitials but not
 * rewarded videos. The DataManager also holds the interstitial counters and the last-shown time,
 * which CheckShowInterstitial reads and InitInterstitialCondition resets.
 */
using UnityEngine;
using UnityEngine.Events;

public class AdManager
{
    private enum REWARDED_ADVERTISE
    {
        NONE,
        UNITYADS,
        VUNGLE,
        ADCOLONY,
    }


    /// <summary>
    /// Created on first access to Instance; there is no other constructor call, so every caller
    /// shares this object.
    /// </summary>
    private static AdManager instance;
    public static AdManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AdManager();
            }
            return instance;
        }
    }

    private AdmobManager admob;

    
    private AdUnityManager adunity;
    private AdcolonyManager adcolony;
    private AdVungleManager advungle;

    public bool isNotShowPauseAd { get; set; }

    private UnityAction<bool> m_action_show_result;

    /// <summary>
    /// Each wrapper is created before any Init, and callbacks are attached after all Init calls.
    /// </summary>
    public void Init()
    {
        admob = new AdmobManager();
        adunity = new AdUnityManager();
        adcolony = new AdcolonyManager();

        // The Vungle wrapper is added as a component, so it needs a GameObject; DontDestroyOnLoad
        // keeps it alive when Intro loads the Main scene.
        GameObject go = new GameObject("Vungle");
        Object.DontDestroyOnLoad(go);
        advungle = go.AddComponent<AdVungleManager>();

        admob.Init();
        adunity.Init();
        adcolony.Init();
        advungle.Init();

        // All three rewarded networks report through RewardedResult, so callers only ever register
        // one action here.
        adunity.SetShowResultAction(RewardedResult);
        adcolony.SetShowResultAction(RewardedResult);
        advungle.SetShowResultAction(RewardedResult);
    }

    public void Release()
    {
        admob.Release();
    }

    public void ShowBanner()
    {
        if (Singleton<DataManager>.Instance.isRemoveAD)
        {
            return;
        }
        admob.ShowBanner();
    }
    public void HideBanner()
    {
        admob.HideBanner();
    }

    public void ShowBicBanner()
    {
        if (Singleton<DataManager>.Instance.isRemoveAD)
        {
            return;
        }
        admob.ShowBicBanner();
    }
    public void HideBicBanner()
    {
        admob.HideBicBanner();
    }

    public void ShowInterstitial()
    {
        if (Singleton<DataManager>.Instance.isRemoveAD)
        {
            return;
        }

        // When no interstitial is loaded nothing is shown and the counters are not reset, so the
        // next CheckShowInterstitial call will try again.
        if (admob.IsInterstitialLoaded())
        {
            admob.ShowInterstitial();
            InitInterstitialCondition();
        }

        // Set even when no interstitial was loaded; it is not set when remove-ads returned early
        // above.
        isNotShowPauseAd = true;

    }

    public bool IsShowRewarded()
    {
        bool result = false;

        if(advungle.isReadyShow() || adunity.isReadyShow() || adcolony.isReadyShow())
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Uses the same priority as GetShowAd; when no network is ready, the caller's action receives
    /// false at once instead of waiting for a callback.
    /// </summary>
    public void ShowRewarded()
    {
        isNotShowPauseAd = true;

        REWARDED_ADVERTISE type = GetShowAd();
        switch (type)
        {
            case REWARDED_ADVERTISE.UNITYADS:
                adunity.ShowAd();
                break;
            case REWARDED_ADVERTISE.VUNGLE:
                advungle.ShowAd();
                break;
            case REWARDED_ADVERTISE.ADCOLONY:
                adcolony.ShowAd();
                break;
            case REWARDED_ADVERTISE.NONE:
                if(m_action_show_result != null)
                {
                    m_action_show_result(false);
                }
                break;


        }
    }

    public void SetShowResultAction(UnityAction<bool> action_show_result)
    {
        m_action_show_result = action_show_result;
    }

    //ShowResultCallback
    private void RewardedResult(bool isSuccess)
    {
        if(m_action_show_result != null)
        {
            m_action_show_result(isSuccess);
        }
    }

    /// <summary>
    /// Priority is fixed: Vungle first, then Unity Ads, then AdColony; NONE only when none of them
    /// reports ready.
    /// </summary>
    private REWARDED_ADVERTISE GetShowAd()
    {
        if(advungle.isReadyShow())
        {
            return REWARDED_ADVERTISE.VUNGLE;
        }
        else if(adunity.isReadyShow())
        {
            return REWARDED_ADVERTISE.UNITYADS;
        }
        else if(adcolony.isReadyShow())
        {
            return REWARDED_ADVERTISE.ADCOLONY;
        }
        else
        {
            return REWARDED_ADVERTISE.NONE;
        }
    }

    /// <summary>
    /// Shows an interstitial once any threshold is reached: 10 scene changes, 5 stage clears, or
    /// 900 seconds (15 minutes) of real time since the last reset; for example, 4 clears and 3
    /// scene changes after 901 seconds still qualifies.
    /// </summary>
    public void CheckShowInterstitial()
    {
        if (Singleton<DataManager>.Instance.m_interstitial_change_scene_count >= 10 ||
            Singleton<DataManager>.Instance.m_interstitial_stage_clear_count >= 5 ||
            Time.realtimeSinceStartup - Singleton<DataManager>.Instance.m_interstitial_time >= 900f)
        {
            ShowInterstitial();
        }
    }
    /// <summary>
    /// Runs only after an interstitial was actually shown, so all three conditions start over from
    /// that moment.
    /// </summary>
    private void InitInterstitialCondition()
    {
        Singleton<DataManager>.Instance.m_interstitial_change_scene_count = 0;
        Singleton<DataManager>.Instance.m_interstitial_stage_clear_count = 0;
        Singleton<DataManager>.Instance.m_interstitial_time = Time.realtimeSinceStartup;
    }
}
