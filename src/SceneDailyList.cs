/*
 * Shows the daily-mission list with the player's star total, and returns to the title screen
 * through a fade. OnEnable subscribes to DataManager's star, daily-mission and language events,
 * fills the views once and hooks the back button. OnDisable undoes each of these and clears the
 * scroll cells. The back key and the back button both leave through Close, which marks the scene
 * type FADING until the title's type is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneDailyList : SceneBase
{
    public GameObject m_obj_enable_daily;

    public ImageNumber m_number_star;
    public Transform m_trans_star;

    public Button btn_back;
    public LoopScrollRect m_scroll_rect;
    public Text m_text_daily_explain;

    public override void AndroidBackKey()
    {
        // During a fade the scene type is FADING, so this check drops back-key presses that would
        // start a second transition.
        if (Singleton<DataManager>.Instance.m_scene_type != SCENE_TYPE.DAILY_LIST)
            return;

        base.AndroidBackKey();

        Close();
    }

    void Awake()
    {
        // Awake runs before OnEnable, so the number widget is ready when ChangeStarCount first
        // draws it.
        m_number_star.Init();
    }

    void OnEnable()
    {
        Singleton<DataManager>.Instance.m_event_star_count.AddListener(ChangeStarCount);
        Singleton<DataManager>.Instance.daily.m_event_change_daily_mission.AddListener(ResetDailyData);
        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);
        ChangeStarCount(Singleton<DataManager>.Instance.m_star_count);
        AddButtonEvent();
        ResetDailyData();
        SetLanguage();
        Singleton<AnalyticsManager>.Instance.SendViewScene(ANALYTICS_SCENE_TYPE.DAILY_MISSION);
    }

    void OnDisable()
    {
        // A UnityEvent keeps duplicate listeners, so each AddListener in OnEnable needs this
        // matching removal, or handlers would pile up each time the list reopens.
        Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(ChangeStarCount);
        Singleton<DataManager>.Instance.daily.m_event_change_daily_mission.RemoveListener(ResetDailyData);
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
        RemoveButtonEvent();
        m_scroll_rect.ClearCells();
    }

    void Close()
    {
        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

        MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
        {
            MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.DAILY_LIST);
            MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.TITLE);
        }
        , () =>
        {
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.TITLE);
        }
        );
    }

    void AddButtonEvent()
    {
        btn_back.onClick.AddListener(OnClickTitle);
    }

    void RemoveButtonEvent()
    {
        btn_back.onClick.RemoveListener(OnClickTitle);
    }

    void OnClickTitle()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        Close();
    }

    void ResetDailyData()
    {
        SetAnyDailyEnable(Singleton<DataManager>.Instance.daily.IsAnyEnableDailyQuest());

        m_scroll_rect.totalCount = Singleton<DataManager>.Instance.daily.m_daily_data.Length;
        m_scroll_rect.RefreshCells();
    }

    void ChangeStarCount(int star_count)
    {
        m_number_star.SetNumber(star_count);
        float width = m_number_star.GetTotalWitdh();
        // The star icon moves left as the number widens; a total width of 48 puts it at x = 22.
        m_trans_star.localPosition = new Vector3(70 - width, 0, 0);
    }

    void SetAnyDailyEnable(bool isEnable)
    {
        m_obj_enable_daily.SetActive(isEnable);
    }

    void SetLanguage()
    {
        m_text_daily_explain.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Daily_mission_Sample");
    }
}
