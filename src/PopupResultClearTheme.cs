/*
 * Shows the popup after a theme is cleared. On enable it fills the theme title image and the
 * explanation text, but it wires the OK button and allows the back key only after the open
 * animation finishes. Both OK and back run BackTheme. BackTheme checks whether every theme in the
 * selected mode has its last open stage cleared, then fades to the title scene or to the theme
 * list. Close removes the button and language listeners that enable and open-complete added, so a
 * reopened popup registers each of them once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupResultClearTheme : PopupBase
{
    public Animator m_anim_title;
    public Image m_img_theme;
    public Text m_text_explain;

    public Button m_btm_ok;
    public Sprite[] m_sprite_title;

    /// <summary>
    /// Set only in OnCompleteOpenAnimation, so the back key does nothing while the open animation
    /// is still playing.
    /// </summary>
    bool isCompleteOpen;
    /// <summary>
    /// This is a separate gate from isCompleteOpen. Close and the back key both clear it.
    /// </summary>
    bool isBackKeyEnable;

    public override void AndroidBackKey ()
    {
        if(!isCompleteOpen) return;
        if(!isBackKeyEnable) return;

        // Cleared before BackTheme starts the fade, so a second back press during the transition
        // returns early.
        isBackKeyEnable = false;
        base.AndroidBackKey();

        BackTheme();
    }

    protected override void OnEnable ()
    {
        base.OnEnable();

        isCompleteOpen = false;
        // The title animator stays off until OnCompleteOpenAnimation turns off the popup animator
        // and turns this one on, so the two animators are never enabled together.
        m_anim_title.enabled = false;
        m_anim_popup.enabled = true;

        Singleton<DataManager>.Instance.stage.m_is_show_bonus_theme_popup = false;
        // This listener is removed in Close. SetLanguage is also called directly below, so the
        // text is filled before any language change happens.
        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);

        SetLanguage();
        SetUI();

        SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.HINT_GET);
    }

    public override void Close ()
    {
        base.Close();
        m_anim_popup.enabled = true;
        isBackKeyEnable = false;

        MonoSingleTon<UIManager>.Instance.ClosePopup(this);
        RemoveButtonEvent();
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
    }

    public override void OnCompleteOpenAnimation ()
    {
        base.OnCompleteOpenAnimation();

        AddButtonEvent();
        isBackKeyEnable = true;
        isCompleteOpen = true;

        m_anim_popup.enabled = false;
        m_anim_title.enabled = true;
    }

    void AddButtonEvent ()
    {
        m_btm_ok.onClick.AddListener(OnClickOK);
    }

    void RemoveButtonEvent ()
    {
        m_btm_ok.onClick.RemoveListener(OnClickOK);
    }

    void OnClickOK ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        BackTheme();
    }

    void SetUI ()
    {
        // The sprite comes from matching the selected theme's name in GetTitleSprite.
        // SetNativeSize then gives the image that sprite's own pixel size.
        m_img_theme.sprite = GetTitleSprite(Singleton<DataManager>.Instance.stage.m_selected_theme_data.theme);
        m_img_theme.SetNativeSize();
    }

    void SetLanguage ()
    {        
        // The translated text is used as a format string with an empty string as {0}, so any {0}
        // placeholder in it becomes blank.
        m_text_explain.text = string.Format(Singleton<TranslateManager>.Instance.GetLanguageText("In_Game_Result_3rd"), string.Empty);
    }

    /// <summary>
    /// Maps a theme name to an index in m_sprite_title, and the first matching check wins. Matches
    /// are exact and case-sensitive, except the novice names, which are compared in lower case. For
    /// example, "Junior2" gives index 6 and "NOVICE" gives index 2. A name that isn't listed
    /// returns null, which leaves the image with no sprite.
    /// </summary>
    Sprite GetTitleSprite (string title)
    {
        if(title.Equals("Very Easy")) return m_sprite_title[0];
        if(title.Equals("Easy")) return m_sprite_title[1];
        if(title.ToLower().Equals("novice")) return m_sprite_title[2];
        if(title.Equals("Beginner1")) return m_sprite_title[3];
        if(title.Equals("Beginner2")) return m_sprite_title[4];
        if(title.Equals("Junior1")) return m_sprite_title[5];
        if(title.Equals("Junior2")) return m_sprite_title[6];
        if(title.Equals("Senior1")) return m_sprite_title[7];
        if(title.Equals("Senior2")) return m_sprite_title[8];
        if(title.Equals("Superior")) return m_sprite_title[9];
        if(title.Equals("Expert")) return m_sprite_title[10];
        if(title.Equals("Rookie1")) return m_sprite_title[11];
        if(title.Equals("Rookie2")) return m_sprite_title[12];
        if(title.Equals("Veteran1")) return m_sprite_title[13];
        if(title.Equals("Veteran2")) return m_sprite_title[14];
        if(title.Equals("Junior")) return m_sprite_title[15];
        if(title.Equals("Senior")) return m_sprite_title[16];
        if(title.Equals("Veteran1")) return m_sprite_title[17];
        if(title.Equals("Veteran2")) return m_sprite_title[18];
        if(title.ToLower().Equals("novice1")) return m_sprite_title[19];
        if(title.ToLower().Equals("novice2")) return m_sprite_title[20];

        return null;
    }

    void BackTheme ()
    {
        // Starts true and becomes false at the first theme whose last open stage is not cleared.
        // If the mode has zero themes, it stays true.
        bool clear_all = true;

        for(int j = 0, max = Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes.Length; j < max; j++)
        {
            // For each theme only one stage is checked: the stage at GetLastOpenStageArrayIndex,
            // not every stage.
            if(!Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes[j].save_data.stages[Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes[j].GetLastOpenStageArrayIndex()].isClear)
            {
                clear_all = false;
                break;
            }
        }

        if(clear_all)
        {
            // The scene type stays FADING during the transition. The second callback passed to
            // ShowFadeInOut sets the destination type.
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
            MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
                {
                    // Inside the first fade callback, the popup closes, the in-game scene is
                    // swapped for the title scene and the game is closed.
                    AdManager.Instance.CheckShowInterstitial();
                    Close();
                    MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
                    MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.TITLE);
                    MonoSingleTon<GameManager>.Instance.CloseGame();
                }, ()=>
                {
                    Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.TITLE);
                });
        }
    
        else
        {
            // Follows the same sequence as the all-clear branch, but returns to the theme list
            // instead of the title scene.
            Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
            MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, () =>
                {
                    AdManager.Instance.CheckShowInterstitial();
                    Close();
                    MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
                    MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.THEME_LIST);
                    MonoSingleTon<GameManager>.Instance.CloseGame();
                }, ()=>
                {
                    Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.THEME_LIST);
                });
        }
    }
}
