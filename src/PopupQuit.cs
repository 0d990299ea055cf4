/*
 * Runs the exit-confirmation popup. Quit closes the application, cancel closes the popup, and the
 * more-games button opens a store page. While the popup is up the big banner replaces the regular
 * banner, and the swap is undone only after the close animation finishes. Buttons and the back key
 * wait for the open animation, and the text follows language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class PopupQuit : PopupBase {
	public Button m_btn_quit;
	public Button m_btn_cancel;
	public Button m_btn_more_game;
	public Text m_text_explain;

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
		// This order pairs with OnCompleteCloseAnimation, which shows the regular banner and hides
		// the big one again.
		AdManager.Instance.ShowBicBanner();
		AdManager.Instance.HideBanner();
		Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);
		SetLanguage();
	}

	public override void OnCompleteOpenAnimation() {
		base.OnCompleteOpenAnimation();
		isBackKeyEnable = true;
		AddButtonEvent();
	}

	public override void Close() {
		base.Close();
		isBackKeyEnable = false;
		MonoSingleTon<UIManager>.Instance.ClosePopup(this);
		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
		RemoveButtonEvent();
	}

	public override void OnCompleteCloseAnimation() {
		base.OnCompleteCloseAnimation();
		AdManager.Instance.ShowBanner();
		AdManager.Instance.HideBicBanner();
	}

	private void AddButtonEvent() {
		m_btn_quit.onClick.AddListener(OnClickQuit);
		m_btn_cancel.onClick.AddListener(OnClickCancel);
		m_btn_more_game.onClick.AddListener(OnClickMoreGame);
	}

	private void RemoveButtonEvent() {
		m_btn_quit.onClick.RemoveListener(OnClickQuit);
		m_btn_cancel.onClick.RemoveListener(OnClickCancel);
		m_btn_more_game.onClick.RemoveListener(OnClickMoreGame);
	}

	private void OnClickQuit() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		// DataManager's m_is_normal_quit is raised just before Application.Quit; nothing in this
		// popup clears it again.
		Singleton<DataManager>.Instance.m_is_normal_quit = true;
		Application.Quit();
	}

	private void OnClickCancel() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);
		Close();
	}

	private void OnClickMoreGame() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Application.OpenURL("http://play.google.com/store/apps/dev?id=0000000000000000000");
	}

	private void SetLanguage() {
		m_text_explain.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Exit_Sample");
	}
}
