/*
 * Shows the popup for reaching a hint stage, then hands off to the next result popup. OnEnable
 * clears the bonus-stage popup flag and plays the hint sound. When the open animation ends, the
 * popup animator is stopped and the title animator started. After the close animation a fade runs;
 * inside it the base close handling completes and either the theme-clear or the stage-clear popup
 * opens, depending on DataManager's bonus-theme flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupResultClearHintStage : PopupBase {
	public Animator m_anim_title;

	public Text m_text_complete;
	public Text m_text_level;
	public Text m_text_stage;

	public Button m_btm_ok;

	private bool isCompleteOpen;

	private bool isBackKeyEnable;

	public override void AndroidBackKey() {
		if(!isBackKeyEnable)
			return;

		base.AndroidBackKey();
		Close();
	}

	protected override void OnEnable() {
		base.OnEnable();
		isBackKeyEnable = false;
		isCompleteOpen = false;
		m_anim_title.enabled = false;
		m_anim_popup.enabled = true;
		// The flag is consumed as soon as the popup opens.
		Singleton<DataManager>.Instance.stage.m_is_show_bonus_stage_popup = false;
		Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);
		SetLanguage();
		SetUI();
		SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.HINT_GET);
	}

	public override void Close() {
		base.Close();
		isBackKeyEnable = false;
		// Turned back on because OnCompleteOpenAnimation switched it off.
		m_anim_popup.enabled = true;
		MonoSingleTon<UIManager>.Instance.ClosePopup(this);
		RemoveButtonEvent();
		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
	}

	public override void OnCompleteOpenAnimation() {
		base.OnCompleteOpenAnimation();
		AddButtonEvent();
		isBackKeyEnable = true;
		isCompleteOpen = true;
		m_anim_popup.enabled = false;
		m_anim_title.enabled = true;
	}

	public override void OnCompleteCloseAnimation() {
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, delegate {
			// The base call is deferred into the fade callback, so the next popup opens only
			// inside the fade.
			base.OnCompleteCloseAnimation();
			if (Singleton<DataManager>.Instance.stage.m_is_show_bonus_theme_popup) {
				MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_RESULT_CLEAR_THEME);
			} else {
				MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_RESULT_CLEAR_STAGE);
			}
		});
	}

	private void AddButtonEvent() {
		m_btm_ok.onClick.AddListener(OnClickOK);
	}

	private void RemoveButtonEvent() {
		m_btm_ok.onClick.RemoveListener(OnClickOK);
	}

	private void OnClickOK() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Close();
	}

	private void SetUI() {
	}

	private void SetLanguage() {
		m_text_complete.text = Singleton<TranslateManager>.Instance.GetLanguageText("In_Game_Result_2nd_2");
		m_text_level.text = Singleton<TranslateManager>.Instance.GetLanguageText("In_Game_Result_2nd");
		// The stage label is the raw selected index with no offset, so index 4 shows "4".
		m_text_stage.text = Singleton<DataManager>.Instance.stage.m_selected_stage_index.ToString();
	}
}
