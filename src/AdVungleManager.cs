/*
 * Wraps the Vungle SDK for rewarded video. Init reads the app id from the SDKSetting resource,
 * starts the SDK and hooks the finish event. ShowResult then passes whether the view was completed
 * to the callback set through SetShowResultAction. As a MonoBehaviour it also passes application
 * pause and resume on to the SDK.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;


public class AdVungleManager : MonoBehaviour
{

    #region Init

    string app_id = string.Empty;

    UnityAction<bool> m_action_show_result;

    public void SetIds()
    {
        var setting = Resources.Load<SDKSetting>("SDK/SDKSetting");
        app_id = setting.Vungle_Adroid_App_ID;
    }

    public void Init()
    {
        SetIds();
        Vungle.init(app_id, string.Empty, string.Empty);

        // Each Init call adds another subscription, so the result callback fires once per Init
        // call.
        Vungle.onAdFinishedEvent += ShowResult;
    }

    public void SetShowResultAction(UnityAction<bool> action_show_result)
    {
        m_action_show_result = action_show_result;
    }

    #endregion

    public bool isReadyShow()
    {
        return Vungle.isAdvertAvailable();
    }

    public void ShowAd()
    {
        if (!Vungle.isAdvertAvailable()) { Debug.LogError("Vungle Enable = false"); }

        var options = new Dictionary<string, object>();
        options["incentivized"] = true;

        Vungle.playAdWithOptions(options);
    }

    void ShowResult(AdFinishedEventArgs result)
    {
        if (m_action_show_result != null)
            m_action_show_result(result.IsCompletedView);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Vungle.onPause();
        }
        else
        {
            Vungle.onResume();
        }
    }
}
