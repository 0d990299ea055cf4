/*
 * Shows a hint reward popup. On enable it hides the hint object, places it at x = 700, makes the
 * light image transparent and picks the number sprite for the ad reward amount. When the open
 * animation finishes it shows the hint and enables the OK button and the back key, and both of
 * those close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupReward : PopupBase
{
    public Text m_text_top;
    public Text m_text_bottom;

    public Button m_btn_ok;
    public GameObject m_obj_hint;
    public Transform m_trans_hint;

    public Image m_img_light;
    public Image m_img_num;
    public Sprite[] m_sprite_num;

    bool isBackKeyEnable;

    #region BackKey
    /// <summary>
    /// Does nothing until OnCompleteOpenAnimation has set isBackKeyEnable.
    /// </summary>
    public override void AndroidBackKey ()
    {
        if(!isBackKeyEnable) return;

        base.AndroidBackKey();
        Close();
    }

    #endregion

    #region System
    protected override void OnEnable ()
    {
        base.OnEnable();

        // This is the starting state on every opening: the hint sits at x = 700 and the light is
        // fully transparent.
        m_trans_hint.localPosition = new Vector3(700f, 0);
        m_img_light.color = new Color(1, 1, 1, 0);
        m_obj_hint.SetActive(false);
        isBackKeyEnable = false;
        // StaticData.hint_reward_AD is used as an array index, so m_sprite_num must have more
        // entries than that value.
        m_img_num.sprite = m_sprite_num[StaticData.hint_reward_AD];

        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);

        SetLanguage();

        SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.HINT_GET);
    }

    public override void Close ()
    {
        base.Close();
        isBackKeyEnable = false;

        MonoSingleTon<UIManager>.Instance.ClosePopup(this);
        // Removes the listener added in OnEnable, so a reopened popup holds only one SetLanguage
        // subscription.
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
        RemoveButtonEvent();
    }

    public override void OnCompleteOpenAnimation ()
    {
        base.OnCompleteOpenAnimation();

        AddButtonEvent();
        isBackKeyEnable = true;
        m_obj_hint.SetActive(true);
    }
    #endregion

    #region ButtonEvent
    void AddButtonEvent ()
    {
        m_btn_ok.onClick.AddListener(OnClickOK);
    }

    void RemoveButtonEvent ()
    {
        m_btn_ok.onClick.RemoveListener(OnClickOK);
    }

    void OnClickOK ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
        Close();
    }

    #endregion

    #region UI
    void SetLanguage ()
    {
        m_text_top.text = Singleton<TranslateManager>.Instance.GetLanguageText("In Game_Reward_Sample_1");
        m_text_bottom.text = string.Format("<color=#f4fc1f>{0}</color>", Singleton<TranslateManager>.Instance.GetLanguageText("In Game_Reward_Sample_2"));
    }
    #endregion
}
