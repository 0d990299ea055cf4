/*
 * Shows a popup announcing that a game mode has opened, or that more stars are needed to open it.
 * The notice type, selected mode and star count all come from the DataManager singleton. OnEnable
 * subscribes to star-count and language events and fills in the layout and texts, but the buttons
 * and the back key only respond once the open animation has completed. Close removes those
 * subscriptions. If the unlock button was pressed, the in-app purchase starts only after the close
 * animation finishes, and its completion action reopens this same popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupNotice : PopupBase
{
    public Button m_btn_ok;
    public Button m_btn_unlock;

    public Image m_img_title;

    public Text m_text_contents_top;
    public Text m_text_contents_middle;
    public Text m_text_contents_bottom;

    public ImageNumber m_num_stars;
    public Sprite[] m_array_sprite_titles;

    /// <summary>
    /// Gates AndroidBackKey. It is false from OnEnable until the open animation completes and false
    /// again as soon as Close runs, so a back press during either animation does nothing.
    /// </summary>
    bool isBackKeyEnable = false;
    /// <summary>
    /// Set only by the unlock button and read in OnCompleteCloseAnimation. OnEnable resets it, so a
    /// popup reopened after a purchase does not start another purchase.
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
        // Both listeners are removed in Close. While the popup is open, SetUIStar keeps the star
        // display current and SetLangueage rewrites the texts when the language changes.
        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLangueage);

        // SetUI and SetLangueage both branch on m_notice_type, so that value must already be set
        // when the popup is enabled.
        SetUI();

        SetLangueage();
    }
    public override void OnCompleteOpenAnimation()
    {
        base.OnCompleteOpenAnimation();

        // Buttons are wired here rather than in OnEnable, so taps during the open animation are
        // ignored. RemoveButtonEvent in Close undoes this, so each button keeps exactly one
        // listener across reopenings.
        AddButtonEvent();

        isBackKeyEnable = true;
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
    }

    public override void OnCompleteCloseAnimation()
    {
        base.OnCompleteCloseAnimation();

        // The purchase starts here, after the close animation, rather than in OnClickUnLock. The
        // completion action reopens POPUP_NOTICE, and its OnEnable then redraws from the current
        // data.
        if (isSelectPurchase == true)
        {
            InAppManager.Instance.SetActionComplete(delegate ()
            {
                MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE);
            });
            // The product id comes from the table row chosen by getInAppIndex; for example, DOUBLE
            // mode reads row 8.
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

        switch(Singleton<DataManager>.Instance.m_notice_type)
        {
            case NOTICE_TYPE.OPEN_MODE_CASH:
            case NOTICE_TYPE.OPEN_MODE_STAR:
                SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.OPEN_MODE_THEME);

                // With the unlock button hidden, OK sits centred at x 0. The lack-star case below
                // moves it to x 100 so the visible unlock button has room.
                m_btn_ok.transform.localPosition = new Vector3(0, -190.0f, 0);
                m_btn_unlock.gameObject.SetActive(false);

                // The title sprite is picked by the selected mode's integer value minus 2. Element
                // 0 of the array therefore belongs to the mode whose value is 2, element 1 to
                // value 3, and so on.
                m_img_title.sprite = m_array_sprite_titles[(int)Singleton<DataManager>.Instance.stage.m_selected_mode - 2];
                m_img_title.SetNativeSize();
                break;

            case NOTICE_TYPE.OPEN_MODE_LACK_STAR:
                m_btn_ok.transform.localPosition = new Vector3(100, -190, 0);
                m_btn_unlock.gameObject.SetActive(true);

                m_img_title.sprite = m_array_sprite_titles[(int)Singleton<DataManager>.Instance.stage.m_selected_mode - 2];
                m_img_title.SetNativeSize();
                break;
        }
    }
    void SetUIStar(int star_count)
    {
        m_num_stars.SetNumber(star_count);
    }
    void SetLangueage()
    {
        switch (Singleton<DataManager>.Instance.m_notice_type)
        {
            case NOTICE_TYPE.OPEN_MODE_CASH:
                m_text_contents_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_1");

                // The mode name is wrapped in a rich-text color tag and inserted into the
                // translated template.
                string string_mode = string.Format("<color=#f4fc1f>{0}</color>", Singleton<DataManager>.Instance.stage.m_selected_mode);
                m_text_contents_middle.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_2"), string_mode);
                m_text_contents_bottom.text = string.Empty;
                break;

            case NOTICE_TYPE.OPEN_MODE_STAR:
                m_text_contents_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_1");

                string_mode = string.Format("<color=#f4fc1f>{0}</color>", Singleton<DataManager>.Instance.stage.m_selected_mode);
                m_text_contents_middle.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_2"), string_mode);
                // The STAR case adds a third line showing the mode's open star count; the CASH
                // case leaves that line empty.
                m_text_contents_bottom.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_3"), Singleton<DataManager>.Instance.stage.m_selected_mode_data.GetOpenStarCount());
                break;

            case NOTICE_TYPE.OPEN_MODE_LACK_STAR:
                // Stars still needed are the mode's open count minus the current count; a
                // threshold of 30 with 12 stars shows 18. This text is rebuilt on a language
                // change, while SetUIStar only updates the number display.
                int lack_star_count = Singleton<DataManager>.Instance.stage.m_selected_mode_data.GetOpenStarCount() - Singleton<DataManager>.Instance.m_star_count;
                string string_star = string.Format("<color=#78FD56FF>{0}</color>", lack_star_count);

                m_text_contents_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open1_Sample_1");
                m_text_contents_middle.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Daily_mission_Pop_up1_2"), string_star);
                m_text_contents_bottom.text = string.Empty;
                break;
        }
    }
    /// <summary>
    /// Maps the selected mode to an in-app table row: DOUBLE gives 8, TRICK gives 9, and any other
    /// mode keeps 0.
    /// </summary>
    int getInAppIndex()
    {
        int iIndex = 0;
        switch (Singleton<DataManager>.Instance.stage.m_selected_mode)
        {
            case MODE_TYPE.DOUBLE:
                iIndex = 8;
                break;
            case MODE_TYPE.TRICK:
                iIndex = 9;
                break;
        }
        return iIndex;
    }
}
