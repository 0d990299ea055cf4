/*
 * Shows the achievement list as a scroll view driven by the GalvaTor.ICustom_Scrollrect callbacks:
 * an item count, a fixed item size of 180 and items built from m_achieve_data. On enable it takes
 * the achievement array from DataManager and jumps to the index from getEnableRewardIndex. It also
 * subscribes to star-count, achievement-change and reward-available events, and OnDisable removes
 * all of them. Tapping a cleared entry claims its reward and opens the reward popup. Back fades to
 * whichever scene was recorded as the previous one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneAchievementList : SceneBase, GalvaTor.ICustom_Scrollrect
{
    public GalvaTor.Custom_Scrollrect m_scroll_rect;
    public ScrollAchievementItem m_scroll_item;
    public AchievementData[] m_achieve_data;

    public Button m_btn_back;

    public Transform m_trans_star;
    public ImageNumber m_number_star;
    public GameObject m_obj_enable_reward;

    #region BackKey
    public override void AndroidBackKey ()
    {
        // The back key works only while this scene is the current scene type, so it is ignored
        // during a fade, when the type is FADING.
        if(Singleton<DataManager>.Instance.m_scene_type != SCENE_TYPE.QUEST_LIST) return;

        base.AndroidBackKey();
        OnClickBack();
    }
    #endregion

    void Awake ()
    {
        m_number_star.Init();
    }

    void OnEnable ()
    {
        // The array reference is taken on each enable. ChangeAchievementData only reloads the
        // scroller and does not fetch the array again.
        m_achieve_data = Singleton<DataManager>.Instance.achievement.m_achievement_datas;

        AddButtonEvent();
        SetScroll();

        Singleton<DataManager>.Instance.m_event_star_count.AddListener(ChangeStarCount);
        Singleton<DataManager>.Instance.achievement.m_event_change_achievement.AddListener(ChangeAchievementData);
        Singleton<DataManager>.Instance.achievement.m_event_enable_reward.AddListener(SetEnableAchievementReward);
        SetEnableAchievementReward(Singleton<DataManager>.Instance.achievement.CheckEnableReward());
        ChangeStarCount(Singleton<DataManager>.Instance.m_star_count);
        Singleton<AnalyticsManager>.Instance.SendViewScene(ANALYTICS_SCENE_TYPE.QUEST);
    }

    void OnDisable ()
    {
        Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(ChangeStarCount);
        Singleton<DataManager>.Instance.achievement.m_event_change_achievement.RemoveListener(ChangeAchievementData);
        Singleton<DataManager>.Instance.achievement.m_event_enable_reward.RemoveListener(SetEnableAchievementReward);

        RemoveButtonEvent();
    }

    #region ButtonEvent
    void AddButtonEvent ()
    {
        m_btn_back.onClick.AddListener(OnClickBack);
    }

    void RemoveButtonEvent ()
    {
        m_btn_back.onClick.RemoveListener(OnClickBack);
    }

    void OnClickBack ()
    {        
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);

        // Read before the type is switched to FADING. The value is cast between
        // UIManager.SCENE_TYPE and SCENE_TYPE, so both enums need matching values for each scene.
        UIManager.SCENE_TYPE pre_scene = (UIManager.SCENE_TYPE)Singleton<DataManager>.Instance.m_pre_scene_type;
        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

        MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
            {
                MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.QUEST_LIST);
                MonoSingleTon<UIManager>.Instance.OpenScene(pre_scene);
            }, ()=>
            {
                Singleton<DataManager>.Instance.SetSceneType((SCENE_TYPE)pre_scene);
            });
    }
    #endregion

    #region ScrollBar
    void SetScroll ()
    {
        // The controller is set before ReloadData, so the scroller can query item count and size
        // through this class.
        m_scroll_rect.Set_Controller(this, true);
        m_scroll_rect.ReloadData();

        int enable_reward_index = Singleton<DataManager>.Instance.achievement.getEnableRewardIndex();
        
        // Jumps straight to the entry with no tween.
        m_scroll_rect.JumpToDataIndex(enable_reward_index, false, GalvaTor.Define.TweenType.immediate, 0, null);
    }

    void ChangeAchievementData ()
    {
        m_scroll_rect.ReloadData();
    }

    void ChangeStarCount(int star_count)
    {
        m_number_star.SetNumber(star_count);
        // The star icon is placed at 70 minus the number's total width. For example, a width of 40
        // gives x = 30, so the icon moves left as the number grows.
        float width = m_number_star.GetTotalWitdh();
        m_trans_star.localPosition = new Vector3(70 - width, 0, 0);
    }
    #endregion

    void OnClickAchievement(AchievementData select_data)
    {
        // Entries in any other state ignore taps. The selected index is set before GetReward, and
        // the popup opens after both calls.
        if(select_data.state == ACHIEVEMENT_STATE.CLEAR)
        {
            Singleton<DataManager>.Instance.achievement.SetSelectAchievemntData(select_data.index);
            Singleton<DataManager>.Instance.achievement.GetReward(select_data.index);
            MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_ACHIEVEMENT_REWARD);
        }
    }

    void SetEnableAchievementReward (bool isEnable)
    {
        m_obj_enable_reward.SetActive(isEnable);
    }

    #region Scroll
    int GalvaTor.ICustom_Scrollrect.Custom_Scrollrect_GetItemCount (GalvaTor.Custom_Scrollrect scroller)
    {
        return m_achieve_data.Length;
    }

    float GalvaTor.ICustom_Scrollrect.Custom_Scrollrect_GetItemSize (GalvaTor.Custom_Scrollrect scroller, int dataIndex)
    {
        // Every entry gets the same size, whatever its data.
        return 180.0f;
    }

    GalvaTor.Custom_Scrollrect_Item GalvaTor.ICustom_Scrollrect.GetItem (GalvaTor.Custom_Scrollrect scroller, int dataIndex, int cellIndex)
    {
        // The added item is cast with as, so an item that is not a ScrollAchievementItem would be
        // null here.
        ScrollAchievementItem item = scroller.Add_Item (m_scroll_item) as ScrollAchievementItem;

        item.SetData(m_achieve_data[dataIndex]);
        // Set on every call, so every item handed out reports taps to OnClickAchievement.
        item.SetSelectAction(OnClickAchievement);

        return item;
    }
    #endregion
}
