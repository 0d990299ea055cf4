/*
 * Shows a popup for daily missions: newly opened, already done, just cleared (with the hint
 * reward), or locked for lack of stars. Everything is driven by DataManager's notice type and
 * selected daily entry. Listeners and layout are set in OnEnable, buttons and the back key become
 * active after the open animation, and Close tears everything down. When the notice is a clear,
 * closing also fades from the in-game scene to the daily list. An unlock press defers the purchase
 * until the close animation ends, and its completion action reopens this popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupNoticeDaily : PopupBase
{
    public Button m_btn_ok;
    public Button m_btn_unlock;

    public Image m_img_title;

    public Text m_text_contents_top;
    public Text m_text_contents_bottom;

    public ImageNumber m_num_stars;

    public GameObject m_obj_hint;
    public Text m_text_hint_count;

    /// <summary>
    /// False from OnEnable until the open animation completes, and again from the moment Close
    /// runs, so the back key is ignored during either animation.
    /// </summary>
    bool isBackKeyEnable = false;
    /// <summary>
    /// Set only by the unlock button and cleared on every enable, so a purchase starts at most once
    /// per showing.
    /// </summary>
    bool isSelectPurchase = false;

    public override void AndroidBackKey()
    {
        if (isBackKeyEnable == false) return;

        base.AndroidBackKey();

        Close();
    }

    protected override void Awake()
    {
        base.Awake();

        m_num_stars.Init();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        isBackKeyEnable = false;
        isSelectPurchase = false;
        //-------------------------------------------------
        // DataManager
        //-------------------------------------------------
        Singleton<DataManager>.Instance.m_event_star_count.AddListener(SetUIStar);
        // Both listeners are removed in Close, so a closed popup does not react to star or
        // language changes.
        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLangueage);

        SetUI();

        SetLangueage();
    }
    public override void OnCompleteOpenAnimation()
    {
        base.OnCompleteOpenAnimation();

        isBackKeyEnable = true;
        // Buttons are wired only after the open animation; Close removes them, so listeners never
        // pile up across reopenings.
        AddButtonEvent();
    }
    public override void Close()
    {
        base.Close();
        isBackKeyEnable = false;

        MonoSingleTon<UIManager>.Instance.ClosePopup(this);

        RemoveButtonEvent();
        //-------------------------------------------------
        // DataManager
        //-------------------------------------------------
        Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(SetUIStar);
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLangueage);

        //-------------------------------------------------
        // 데일리 문제 정답했다면 나가기
        //-------------------------------------------------
        if( Singleton<DataManager>.Instance.m_notice_type == NOTICE_TYPE.DAILY_MISSION_CLEAR)
        {
            // The scene type stays FADING during the 0.5 second fade. The first callback swaps the
            // in-game scene for the daily list and closes the game. The second callback then sets
            // the scene type to DAILY_LIST.
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);

            MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, delegate ()
            {
                MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);

                MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.DAILY_LIST);

                MonoSingleTon<GameManager>.Instance.CloseGame();

            }
            , delegate ()
            {
                Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.DAILY_LIST);
            });
        }
    }

    public override void OnCompleteCloseAnimation()
    {
        base.OnCompleteCloseAnimation();

        // The purchase waits until the popup has fully closed. Its completion action reopens
        // POPUP_NOTICE_DAILY, and that popup's OnEnable redraws from the current data.
        if (isSelectPurchase == true)
        {
            InAppManager.Instance.SetActionComplete(delegate ()
            {
                MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_DAILY);
            });
            // The product id comes from the table row that getInAppIndex derives from the selected
            // mission's type.
            InAppManager.Instance.Purchase(Singleton<TableManager>.Instance.inapp.getInappDataByIndex(getInAppIndex()).id);

        }
    }

    void AddButtonEvent()
    {
        m_btn_ok.onClick.AddListener(OnClickOK);
        m_btn_unlock.onClick.AddListener(OnClickUnLock);
    }
    void RemoveButtonEvent()
    {
        m_btn_ok.onClick.RemoveListener(OnClickOK);
        m_btn_unlock.onClick.RemoveListener(OnClickUnLock);
    }
    void OnClickOK()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        Close();
    }
    void OnClickUnLock()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        isSelectPurchase = true;
        Close();
    }

    void SetUI()
    {
        SetUIStar(Singleton<DataManager>.Instance.m_star_count);

        switch (Singleton<DataManager>.Instance.m_notice_type)
        {
            case NOTICE_TYPE.DAILY_MISSION_OPEN:
                SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.OPEN_MODE_THEME);

                // Only the lack-star case shows the unlock button; every other case hides it and
                // centres OK at x 0.
                m_btn_ok.transform.localPosition = new Vector3(0, -190.0f, 0);
                m_btn_unlock.gameObject.SetActive(false);

                m_text_contents_top.transform.localPosition = new Vector3(0, 75.0f, 0);
                m_text_contents_bottom.transform.localPosition = new Vector3(0, -70.0f, 0);
                break;

            case NOTICE_TYPE.DAILY_MISSION_ALREADY:
                m_btn_ok.transform.localPosition = new Vector3(0, -190.0f, 0);
                m_btn_unlock.gameObject.SetActive(false);

                // This case sets the top text to empty, so only the bottom line is moved, to the
                // centre at y 0.
                m_text_contents_bottom.transform.localPosition = new Vector3(0, 0, 0);
                break;

            case NOTICE_TYPE.DAILY_MISSION_CLEAR:
                m_btn_ok.transform.localPosition = new Vector3(0, -190, 0);
                m_btn_unlock.gameObject.SetActive(false);

                // The clear case raises both lines to leave room for the hint panel, which is
                // shown only for this type.
                m_text_contents_top.transform.localPosition = new Vector3(0, 125.0f, 0);
                m_text_contents_bottom.transform.localPosition = new Vector3(0, -20.0f, 0);
 
                // Shows the selected mission's hint reward; a hint_count of 3 reads "X 3".
                m_text_hint_count.text = string.Format("X {0}", Singleton<DataManager>.Instance.daily.m_selected_daily.hint_count);
                break;

            case NOTICE_TYPE.DAILY_MISSION_LACK_STAR:
                m_btn_ok.transform.localPosition = new Vector3(100, -190, 0);
                m_btn_unlock.gameObject.SetActive(true);

                m_text_contents_top.transform.localPosition = new Vector3(0, 75.0f, 0);
                m_text_contents_bottom.transform.localPosition = new Vector3(0, -70.0f, 0);
                break;

            // Any other notice type leaves the button and text positions as they were last set.
            default:
                break;
        }

        // Runs after the switch, so the hint panel is hidden for every type except
        // DAILY_MISSION_CLEAR, including the default case.
        m_obj_hint.SetActive(Singleton<DataManager>.Instance.m_notice_type == NOTICE_TYPE.DAILY_MISSION_CLEAR);
    }
    void SetUIStar(int star_count)
    {
        m_num_stars.SetNumber(star_count);
    }
    void SetLangueage()
    {
        switch (Singleton<DataManager>.Instance.m_notice_type)
        {
            case NOTICE_TYPE.DAILY_MISSION_OPEN:
                // The mission type is wrapped in a rich-text color tag and inserted into the
                // open-message template.
                string string_type = string.Format("<color=#45F3FAFF>{0}</color>", Singleton<DataManager>.Instance.daily.m_selected_daily.type);

                m_text_contents_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_1");
                m_text_contents_bottom.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_2"), string_type);
                break;

            case NOTICE_TYPE.DAILY_MISSION_ALREADY:
                m_text_contents_top.text = string.Empty;
                m_text_contents_bottom.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Daily_mission_Pop_up3");
                break;

            case NOTICE_TYPE.DAILY_MISSION_CLEAR:
                m_text_contents_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Daily_mission_Pop_up2_1");
                // The translated clear text is wrapped in a rich-text color tag.
                m_text_contents_bottom.text = string.Format("<color=#43F4FAFF>{0}</color>", Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Daily_mission_Pop_up2_2"));
                break;

            case NOTICE_TYPE.DAILY_MISSION_LACK_STAR:
                // Stars still needed are the mission's open value minus the current star count;
                // open 20 with 5 stars shows 15. Only a language change rebuilds this text.
                int lack_star_count = Singleton<DataManager>.Instance.daily.m_selected_daily.open - Singleton<DataManager>.Instance.m_star_count;
                string string_star = string.Format("<color=#78FD56FF>{0}</color>", lack_star_count);

                m_text_contents_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Daily_mission_Pop_up1_1");
                m_text_contents_bottom.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Daily_mission_Pop_up1_2"), string_star);
                break;
        }
    }
    /// <summary>
    /// Maps the mission type to an in-app table row: NORMAL gives 5, HARD 6, MASTER 7 and JUNIOR
    /// 13. Any other type keeps 0.
    /// </summary>
    int getInAppIndex()
    {
        int iIndex = 0;
        switch (Singleton<DataManager>.Instance.daily.m_selected_daily.type)
        {
            case DAILY_MISSION_TYPE.NORMAL:
                iIndex = 5;
                break;
            case DAILY_MISSION_TYPE.HARD:
                iIndex = 6;
                break;
            case DAILY_MISSION_TYPE.MASTER:
                iIndex = 7;
                break;
            case DAILY_MISSION_TYPE.JUNIOR:
                iIndex = 13;
                break;
            default:
                break;
        }
        return iIndex;
    }
}
