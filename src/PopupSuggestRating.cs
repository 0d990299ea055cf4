/*
 * Asks the player to rate the app. The text is filled on enable and follows language changes. The
 * OK button, the later button and the back key respond only after the open animation. OK calls
 * SetShowRatingPopup(true), opens an external link and closes the popup, while later and back only
 * close it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSuggestRating : PopupBase
{
    public Button m_btn_ok;
    public Button m_btn_later;
    public Text m_text_explain;

    bool isBackKeyEnable;

    #region BackKey
    public override void AndroidBackKey ()
    {
        // Ignored until OnCompleteOpenAnimation sets the flag.
        if(!isBackKeyEnable) return;

        base.AndroidBackKey();
        Close();
    }
    #endregion

    #region System
    protected override void OnEnable ()
    {
        base.OnEnable();
        isBackKeyEnable = false;

        Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);

        SetLanguage();
    }

    public override void Close ()
    {
        base.Close();
        isBackKeyEnable = false;

        MonoSingleTon<UIManager>.Instance.ClosePopup(this);
        Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
        RemoveButtonEvent();
    }

    public override void OnCompleteOpenAnimation ()
    {
        base.OnCompleteOpenAnimation();
        isBackKeyEnable = true;
        AddButtonEvent();
    }
    #endregion

    #region ButtonEvent
    void AddButtonEvent ()
    {
        m_btn_ok.onClick.AddListener(OnClickOK);
        m_btn_later.onClick.AddListener(OnClickLater);
    }

    void RemoveButtonEvent ()
    {
        m_btn_ok.onClick.RemoveListener(OnClickOK);
        m_btn_later.onClick.RemoveListener(OnClickLater);
    }

    void OnClickOK ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

        // The flag is stored before OpenURL, which can move the app into the background.
        Singleton<DataManager>.Instance.SetShowRatingPopup(true);

        Application.OpenURL("market://details?id=com.example.blockpuzzle");
        Close ();
    }

    void OnClickLater ()
    {
        SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);
        Close ();
    }
    #endregion

    #region UI
    void SetLanguage ()
    {
        // Called on enable and on every language change event until Close removes the listener.
        m_text_explain.text = Singleton<TranslateManager>.Instance.GetLanguageText("Review_Pop_Up_1");
    }
    #endregion
}
