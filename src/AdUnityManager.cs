/*
 * Wraps Unity Ads for one rewarded placement: Init reads the placement id from the SDK settings
 * asset, isReadyShow and ShowAd use that id, and ShowResult reports the outcome to the single
 * registered action.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;


public class AdUnityManager
{
    private UnityAction<bool> m_action_show_result;
    private string placement_id;

    /// <summary>
    /// Loads SDKSetting from Resources at "SDK/SDKSetting"; isReadyShow and ShowAd depend on this
    /// having run first.
    /// </summary>
    public void SetIds()
    {
        SDKSetting settings = Resources.Load<SDKSetting>("SDK/SDKSetting");

        placement_id = settings.unity_placement_ID;
    }

    public void Init()
    {
        SetIds();
    }

    public void SetShowResultAction(UnityAction<bool> action_show_result)
    {
        m_action_show_result = action_show_result;
    }

    public bool isReadyShow()
    {
        return Advertisement.IsReady(placement_id);
    }

    public void ShowAd()
    {
        ShowOptions options = new ShowOptions
        {
            resultCallback = ShowResult
        };

        Advertisement.Show(placement_id, options);
    }
    private void ShowResult(ShowResult result)
    {
        if(m_action_show_result != null)
        {
            // Only a Finished result counts as success; a skipped or failed ad reports false.
            m_action_show_result(result == UnityEngine.Advertisements.ShowResult.Finished);
        }
    }

}
