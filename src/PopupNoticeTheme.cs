/*
 * Shows a popup announcing that a theme has opened, or that more stars are needed to open it, with
 * the player's star count shown alongside. OnEnable subscribes to language and star events and
 * fills in the layout, texts and stars. Buttons and the back key respond only after the open
 * animation. Close removes every subscription. Pressing unlock defers the purchase to
 * OnCompleteCloseAnimation, which looks up the product for the selected mode and theme and reopens
 * this popup when the purchase completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupNoticeTheme : PopupBase
{
    public Button m_btn_ok;
    public Button m_btn_unlock;

    public ImageNumber m_num_stars;

    public Text m_text_top;
    public Text m_text_bottom;

    /// <summary>
    /// False from enable until the open animation completes, and again once Close runs.
    /// </summary>
    bool isBackKeyEnable = false;
    /// <summary>
    /// Set only by the unlock button and reset on every enable, so one press leads to at most one
    /// purchase.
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
        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLangueage);
        // Both listeners are removed in Close, so the closed popup ignores star and language
        // changes.
        Singleton<DataManager>.Instance.m_event_star_count.AddListener(SetStar);

        SetUI();

        SetLangueage();

        // The star display is filled in directly once; after that the star-count event keeps it
        // current.
        SetStar(Singleton<DataManager>.Instance.m_star_count);
    }
    public override void OnCompleteOpenAnimation()
    {
        base.OnCompleteOpenAnimation();

        isBackKeyEnable = true;
        
        // Wired only after the open animation, so taps during it are ignored. RemoveButtonEvent in
        // Close keeps each button to one listener across reopenings.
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
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLangueage);
        Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(SetStar);
    }
    public override void OnCompleteCloseAnimation()
    {
        base.OnCompleteCloseAnimation();

        if(isSelectPurchase == true)
        {
            // Starts the purchase only after the popup has fully closed.
            Purchase();
        }
    }
    void AddButtonEvent()
    {
        m_btn_ok.onClick.AddListener(OnClickOK);
        m_btn_unlock.onClick.AddListener(OnClickUnlockTheme);
    }
    void RemoveButtonEvent()
    {
        m_btn_ok.onClick.RemoveListener(OnClickOK);
        m_btn_unlock.onClick.RemoveListener(OnClickUnlockTheme);
    }

    void OnClickOK()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        Close();
    }
    void OnClickUnlockTheme()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        isSelectPurchase = true;
        Close();
    }

    void Purchase()
    {
        TableInApp data = Singleton<TableManager>.Instance.inapp.getInappDataByIndex(getInAppIndex());

        // When the table lookup yields null, nothing happens: no completion action is registered
        // and the popup stays closed.
        if (data == null) return;

        InAppManager.Instance.SetActionComplete(delegate ()
        {
            // After a completed purchase this popup reopens, and its OnEnable redraws from the
            // current data.
            MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE_THEME);
        });
        InAppManager.Instance.Purchase(data.id);
    }
    void SetUI()
    {
        switch (Singleton<DataManager>.Instance.m_notice_type)
        {
            case NOTICE_TYPE.OPEN_THEME:
                SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.OPEN_MODE_THEME);

                // Only the lack-star case shows the unlock button and shifts OK to x 100 to make
                // room for it; the open case centres OK at x 0.
                m_btn_ok.transform.localPosition = new Vector3(0, -190.0f, 0);
                m_btn_unlock.gameObject.SetActive(false);
                break;

            case NOTICE_TYPE.OPEN_THEME_LACK_STAR:
                m_btn_ok.transform.localPosition = new Vector3(100, -190, 0);
                m_btn_unlock.gameObject.SetActive(true);

                break;
        }
    }

    void SetStar(int star_count)
    {
        m_num_stars.SetNumber(star_count);
    }

    void SetLangueage()
    {
        switch (Singleton<DataManager>.Instance.m_notice_type)
        {
            case NOTICE_TYPE.OPEN_THEME:
                // The selected theme's name is wrapped in a rich-text color tag and inserted into
                // the open template.
                string string_theme = string.Format("<color=#45F3FAFF>{0}</color>", Singleton<DataManager>.Instance.stage.m_selected_theme_data.theme);

                m_text_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_1");
                m_text_bottom.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open2_Sample_2"), string_theme);
                break;

            case NOTICE_TYPE.OPEN_THEME_LACK_STAR:
                // Stars still needed are the theme's open value minus the current stars; open 40
                // with 25 stars shows 15. Only a language change rebuilds this text.
                int lack_star_count = Singleton<DataManager>.Instance.stage.m_selected_theme_data.open - Singleton<DataManager>.Instance.m_star_count;
                string string_star = string.Format("<color=#78FD56FF>{0}</color>", lack_star_count);

                m_text_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open1_Sample_1");
                m_text_bottom.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Mode_open1_Sample_2"), string_star );
                break;
        }
    }

    /// <summary>
    /// Picks an in-app table row from the mode and theme index. In CLASSIC, themes 6, 12, 13, 14
    /// and 15 give 10, 14, 15, 16 and 17. Theme 4 gives 11 in DOUBLE and 12 in TRICK. Any other
    /// combination returns -1.
    /// </summary>
    int getInAppIndex()
    {
        int iIndex = -1;
        switch(Singleton<DataManager>.Instance.stage.m_selected_mode)
        {
            case MODE_TYPE.CLASSIC:
                if(Singleton<DataManager>.Instance.stage.m_selected_theme_data.index == 6)
                {
                    return 10;
                }
                else if(Singleton<DataManager>.Instance.stage.m_selected_theme_data.index == 12)
                {
                    return 14;
                }
                else if (Singleton<DataManager>.Instance.stage.m_selected_theme_data.index == 13)
                {
                    return 15;
                }
                else if (Singleton<DataManager>.Instance.stage.m_selected_theme_data.index == 14)
                {
                    return 16;
                }
                else if (Singleton<DataManager>.Instance.stage.m_selected_theme_data.index == 15)
                {
                    return 17;
                }
                break;

            case MODE_TYPE.DOUBLE:
                if (Singleton<DataManager>.Instance.stage.m_selected_theme_data.index == 4)
                {
                    return 11;
                }
                break;

            case MODE_TYPE.TRICK:
                if (Singleton<DataManager>.Instance.stage.m_selected_theme_data.index == 4)
                {
                    return 12;
                }
                break;
        }

        return iIndex;
    }
}
