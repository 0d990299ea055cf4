/*
 * Runs the title menu: buttons for the classic, trick and double modes, and entries for the daily
 * list, quests, options, sharing, an external link, the shop and achievements. When a daily bonus
 * is due, OnEnable shows its popup half a second later and delays hooking up the buttons until
 * then. SetUI and the achievement badge are subscribed to DataManager events, so the mode buttons,
 * theme clear counts and badges follow star, mode and reward changes. ClickMode fades to the theme
 * list for an open mode. For a locked mode it unlocks the mode when the star count covers the
 * cost, and it shows a notice in both cases.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneTitle : SceneBase
{
    /// <summary>
    /// These badges appear on a locked mode button when the star total already covers its opening
    /// cost, and on the daily button when a daily quest is available.
    /// </summary>
    public GameObject m_obj_trick_enable_open;
    public GameObject m_obj_double_enable_open;
    public GameObject m_obj_daily_enable_open;

    public Image m_img_trick;
    public Image m_img_double;

    public Button btn_classic;
    public Button btn_trick;
    public Button btn_double;
    public Button btn_daily;
    public Button btn_option;
    public Button btn_share;
    public Button btn_quest;
    public Button btn_more;
    public Button btn_shop;
    public Button btn_achievement;

    /// <summary>
    /// Index 0 is the locked look and index 1 the open look of each mode button.
    /// </summary>
    public Sprite[] m_sprite_trick;
    public Sprite[] m_sprite_double;

    public GameObject m_obj_double_theme_num;
    public GameObject m_obj_trick_theme_num;

    public ImageNumber m_num_classic_theme_clear;
    public ImageNumber m_num_double_theme_clear;
    public ImageNumber m_num_trick_theme_clear;

    public ImageNumber m_num_classic_theme_max;
    public ImageNumber m_num_double_theme_max;
    public ImageNumber m_num_trick_theme_max;

    public GameObject m_obj_achievement_reward_enable;

    public override void AndroidBackKey()
    {
        if (Singleton<DataManager>.Instance.m_scene_type != SCENE_TYPE.TITLE)
            return;

        base.AndroidBackKey();

        // On the title, the back key asks whether to quit instead of leaving the scene.
        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_QUIT);
    }

    void Awake()
    {
        // Awake runs before OnEnable, so every number widget is initialised before SetUI writes to
        // it.
        m_num_classic_theme_clear.Init();
        m_num_double_theme_clear.Init();
        m_num_trick_theme_clear.Init();

        m_num_classic_theme_max.Init();
        m_num_double_theme_max.Init();
        m_num_trick_theme_max.Init();
    }

    void OnEnable()
    {
        if (Singleton<DataManager>.Instance.daily.CheckNewDailyBonus())
        {
            // Invoke finds the method by its string name, so renaming OpenDailyBonusPopup means
            // changing this string too. Until the method runs no button listeners exist, so the
            // menu ignores taps for that half second.
            Invoke("OpenDailyBonusPopup", 0.5f);
        }
        else
        {
            AddButtonEvent();
        }

        // Every listener added here has a matching RemoveListener in OnDisable. Without those
        // removals, UnityEvent would keep calling a disabled menu and would collect duplicates on
        // each return to the title.
        Singleton<DataManager>.Instance.m_event_star_count.AddListener(CallBackChangeStarCound);
        Singleton<DataManager>.Instance.stage.m_event_change_mode.AddListener(SetUI);
        Singleton<DataManager>.Instance.achievement.m_event_enable_reward.AddListener(SetEnableAchievementReward);
        SetUI();
        SetEnableAchievementReward(Singleton<DataManager>.Instance.achievement.CheckEnableReward());
    }

    void OnDisable()
    {
        Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(CallBackChangeStarCound);
        Singleton<DataManager>.Instance.stage.m_event_change_mode.RemoveListener(SetUI);
        Singleton<DataManager>.Instance.achievement.m_event_enable_reward.RemoveListener(SetEnableAchievementReward);
        // This removal runs even when the delayed popup has not yet added the button listeners.
        RemoveButtonEvent();
    }

    void AddButtonEvent()
    {
        btn_classic.onClick.AddListener(OnClickClassic);
        btn_trick.onClick.AddListener(OnClickTrick);
        btn_double.onClick.AddListener(OnClickDouble);
        btn_daily.onClick.AddListener(OnClickDaily);

        btn_option.onClick.AddListener(OnClickOption);
        btn_share.onClick.AddListener(OnClickShare);
        btn_quest.onClick.AddListener(OnClickQuest);
        btn_more.onClick.AddListener(OnClickMoreGame);
        btn_shop.onClick.AddListener(OnClickShop);
        btn_achievement.onClick.AddListener(OnClickAchievement);
    }

    void RemoveButtonEvent()
    {
        btn_classic.onClick.RemoveListener(OnClickClassic);
        btn_trick.onClick.RemoveListener(OnClickTrick);
        btn_double.onClick.RemoveListener(OnClickDouble);
        btn_daily.onClick.RemoveListener(OnClickDaily);

        btn_option.onClick.RemoveListener(OnClickOption);
        btn_share.onClick.RemoveListener(OnClickShare);
        btn_quest.onClick.RemoveListener(OnClickQuest);
        btn_more.onClick.RemoveListener(OnClickMoreGame);
        btn_shop.onClick.RemoveListener(OnClickShop);
        btn_achievement.onClick.RemoveListener(OnClickAchievement);
    }

    void OnClickClassic()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        ClickMode(MODE_TYPE.CLASSIC);
    }

    void OnClickTrick()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        ClickMode(MODE_TYPE.TRICK);
    }

    void OnClickDouble()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        ClickMode(MODE_TYPE.DOUBLE);
    }

    void OnClickDaily()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        // Setting FADING first makes the scene guards in each AndroidBackKey ignore the back key
        // until the second fade callback names the new scene.
        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

        MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
        {
            MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.TITLE);
            MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.DAILY_LIST);
        }
        , () =>
        {
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.DAILY_LIST);
        }
        );
    }

    void OnClickOption()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_OPTION);
    }

    void OnClickShare()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        // Shares a store link with empty message text through ShareClass.
        ShareClass.shareText(string.Empty, "https://play.google.com/store/apps/details?id=com.samplestudio.BlockPuzzleHexa");
    }

    void OnClickQuest()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

        MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
        {
            MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.TITLE);
            MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.QUEST_LIST);
        }
        , () =>
        {
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.QUEST_LIST);
        }
        );
    }

    void OnClickAchievement()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        // Opens the achievement list through GPGSManager; no scene change or fade follows.
        GPGSManager.Instance.ShowAchievement();
    }

    void OnClickRating()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        Application.OpenURL("market://details?id=com.samplestudio.BlockPuzzleHexa");
    }

    void OnClickMoreGame()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        Application.OpenURL("http://play.google.com/store/apps/dev?id=DEVELOPER_ID_PLACEHOLDER");
    }

    void OnClickShop()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_SHOP);
    }

    /// <summary>
    /// The mode is stored as selected before the open check, so the selection changes even when the
    /// press only unlocks the mode or shows the lack-of-stars notice.
    /// </summary>
    void ClickMode(MODE_TYPE selected_mode)
    {
        Singleton<DataManager>.Instance.stage.SetSelectedMode(selected_mode);

        GameModeData mode_data = Singleton<DataManager>.Instance.stage.GetModeByType(selected_mode);

        // An open mode fades to the theme list, which reads the selected mode set above for its
        // title and themes.
        if (mode_data.isOpen)
        {
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

            MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
            {
                MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.TITLE);
                MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.THEME_LIST);

            }
            , () =>
            {
                Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.THEME_LIST);
            }
            );
        }
        else
        {
            // The opening cost is compared with the star total. A cost of 30 with 29 stars shows
            // the lack notice, while 30 stars unlocks the mode.
            if (mode_data.GetOpenStarCount() > Singleton<DataManager>.Instance.m_star_count)
            {
                Singleton<DataManager>.Instance.SetNoticeType(NOTICE_TYPE.OPEN_MODE_LACK_STAR);
                MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE);
            }
            else
            {
                // The notice type is stored on DataManager before the popup opens. The unlock is
                // reported to analytics with -1 as the star value.
                Singleton<DataManager>.Instance.stage.OpenMode(selected_mode);

                Singleton<DataManager>.Instance.SetNoticeType(NOTICE_TYPE.OPEN_MODE_STAR);
                MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE);

                Singleton<AnalyticsManager>.Instance.SendUseStar(mode_data.mode, -1);
            }
        }
    }

    void OpenDailyBonusPopup()
    {
        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_DAILY_BONUS);
        AddButtonEvent();
    }

    /// <summary>
    /// The new count is ignored; SetUI re-reads the star total from DataManager, because the open
    /// badges depend on it.
    /// </summary>
    void CallBackChangeStarCound(int star_count)
    {
        SetUI();
    }

    void SetUI()
    {
        SetThemeClearInfo();

        // Classic is not passed here: SetButtonUI handles only trick and double, and any other
        // mode falls through its switch with no change.
        SetButtonUI(MODE_TYPE.TRICK);
        SetButtonUI(MODE_TYPE.DOUBLE);

        // The daily badge is re-evaluated only on mode or star changes and on enable, not on a
        // daily-mission event.
        m_obj_daily_enable_open.SetActive(Singleton<DataManager>.Instance.daily.IsAnyEnableDailyQuest());
    }

    void SetButtonUI(MODE_TYPE mode)
    {
        GameModeData mode_data = Singleton<DataManager>.Instance.stage.GetModeByType(mode);
        switch (mode)
        {
            case MODE_TYPE.TRICK:
                // An open mode gets the open sprite and shows its theme counter with the badge
                // hidden. A locked mode gets the locked sprite and hides its counter, and the
                // badge shows only when the cost is at most the star total, e.g. a cost of 30 with
                // 30 stars.
                if (mode_data.isOpen)
                {
                    m_img_trick.sprite = m_sprite_trick[1];
                    m_obj_trick_enable_open.SetActive(false);
                    m_obj_trick_theme_num.SetActive(true);
                }
                else
                {
                    m_img_trick.sprite = m_sprite_trick[0];
                    m_obj_trick_enable_open.SetActive(mode_data.GetOpenStarCount() <= Singleton<DataManager>.Instance.m_star_count);
                    m_obj_trick_theme_num.SetActive(false);
                }
                break;

            case MODE_TYPE.DOUBLE:
                if (mode_data.isOpen)
                {
                    m_img_double.sprite = m_sprite_double[1];
                    m_obj_double_enable_open.SetActive(false);
                    m_obj_double_theme_num.SetActive(true);
                }
                else
                {
                    m_img_double.sprite = m_sprite_double[0];
                    m_obj_double_enable_open.SetActive(mode_data.GetOpenStarCount() <= Singleton<DataManager>.Instance.m_star_count);
                    m_obj_double_theme_num.SetActive(false);
                }
                break;
        }
    }

    void SetThemeClearInfo()
    {
        GameModeData mode_data;
        // Modes are matched by their mode field, not by array position. A mode missing from the
        // array leaves its widgets showing their earlier numbers.
        for (int i = 0, length = Singleton<DataManager>.Instance.stage.m_mode_data.Length; i < length; i++)
        {
            mode_data = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            switch (mode_data.mode)
            {
                case MODE_TYPE.CLASSIC:
                    m_num_classic_theme_clear.SetNumber(mode_data.GetClearThemeCount());
                    // The maximum is the mode's theme count, so the title shows cleared themes
                    // against total themes.
                    m_num_classic_theme_max.SetNumber(mode_data.themes.Length);
                    break;

                case MODE_TYPE.DOUBLE:
                    m_num_double_theme_clear.SetNumber(mode_data.GetClearThemeCount());
                    m_num_double_theme_max.SetNumber(mode_data.themes.Length);
                    break;

                case MODE_TYPE.TRICK:
                    m_num_trick_theme_clear.SetNumber(mode_data.GetClearThemeCount());
                    m_num_trick_theme_max.SetNumber(mode_data.themes.Length);
                    break;
            }

        }
    }

    void SetEnableAchievementReward(bool isEnable)
    {
        // The badge is driven both by the CheckEnableReward call in OnEnable and by the
        // achievement reward event.
        m_obj_achievement_reward_enable.SetActive(isEnable);
    }
}
