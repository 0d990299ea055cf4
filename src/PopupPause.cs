/*
 * Shows the in-game pause popup. Choosing yes just closes it, while no closes it and leaves the
 * game through a fade: the ingame scene and the game are closed and the list matching the current
 * game type is opened. The back key and buttons are live only after the open animation, and the
 * explanation text follows language changes until Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPause : PopupBase {

	public Button m_btn_yes;
	public Button m_btn_no;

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
		RemoveButtonEvent();
		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
	}

	/// <summary>
	/// Wired only after the open animation and removed in Close, matching the back-key gate.
	/// </summary>
	private void AddButtonEvent() {
		m_btn_yes.onClick.AddListener(OnClickYes);
		m_btn_no.onClick.AddListener(OnClickNo);
	}

	private void RemoveButtonEvent() {
		m_btn_yes.onClick.RemoveListener(OnClickYes);
		m_btn_no.onClick.RemoveListener(OnClickNo);
	}

	private void OnClickYes() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Close();
	}

	private void OnClickNo() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);
		Close();
		// The scene type is set to FADING before the fade starts and replaced only in the second
		// callback, once the target list is known.
		Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f,
		delegate {
			MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<GameManager>.Instance.CloseGame();
			// Only NORMAL and DAILY open a list here; any other game type closes the game without
			// opening a list scene.
			if(Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL) {
				MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.STAGE_LIST);
			} else if(Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.DAILY) {
				MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.DAILY_LIST);
			}
		},
		delegate {
			if(Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL) {
				Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.STAGE_LIST);
			} else if(Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.DAILY) {
				Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.DAILY_LIST);
			}
		});
	}

	private void SetLanguage() {
		m_text_explain.text = Singleton<TranslateManager>.Instance.GetLanguageText("In_Game_Pause_Sample");
	}
}
