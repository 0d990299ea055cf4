/*
 * Drives the stage-clear result popup. It shows the clear time, the stage number over the theme's
 * stage count and a random exclamation sprite. It offers next, restart and home, or a single OK on
 * a theme's final stage. Every exit first lets a pending rating popup take over through
 * CheckShowRatingPopup, which consumes that click. Otherwise a fade swaps scenes: the ingame scene
 * and game are closed, and then the ingame scene restarts, the theme list opens or the title
 * opens. Each fade also runs an interstitial ad check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupResultClearStage : PopupBase {
	public Animator m_anim_title;

	public Button m_btn_ok;
	public Button m_btn_next;
	public Button m_btn_restart;
	public Button m_btn_home;

	public Text m_text_complete;
	public Text m_text_level;
	public Text m_text_stage;
	public Text m_text_max_stage;
	public Text m_text_clear_time;

	public Image m_img_exclamation;
	public Sprite[] m_array_sprite_exclamations;

	/// <summary>
	/// Set when the open animation ends. The back key checks it along with isBackKeyEnable, since
	/// isBackKeyEnable is already true from OnEnable.
	/// </summary>
	private bool isCompleteOpen;

	private bool isBackKeyEnable;

	public override void AndroidBackKey() {
		if(!isCompleteOpen)
			return;

		if(!isBackKeyEnable)
			return;

		if(CheckShowRatingPopup())
			return;

		// Cleared before the fade so a second back press cannot start another transition; OnEnable
		// sets it true again on the next opening.
		isBackKeyEnable = false;

		base.AndroidBackKey();
		Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f,
		delegate {
			// The back key leads to the theme list, the same as OK when some theme is not all
			// clear.
			AdManager.Instance.CheckShowInterstitial();
			Close();
			MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.THEME_LIST);
			MonoSingleTon<GameManager>.Instance.CloseGame();
		},
		delegate {
			Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.THEME_LIST);
		});
	}

	protected override void Awake() {
		base.Awake();
	}

	protected override void OnEnable() {
		base.OnEnable();
		
		isBackKeyEnable = true;
		isCompleteOpen = false;

		m_anim_title.enabled = false;
		m_anim_popup.enabled = true;
		Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);
		SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.CLEAR_POPUP);

		SetData();
		SetLanguage();
	}

	public override void Close() {
		base.Close();
		m_anim_popup.enabled = true;
		MonoSingleTon<UIManager>.Instance.ClosePopup(this);
		RemoveButtonEvent();
		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
	}

	public override void OnCompleteOpenAnimation() {
		base.OnCompleteOpenAnimation();
		AddButtonEvent();
		isCompleteOpen = true;
		m_anim_popup.enabled = false;
		m_anim_title.enabled = true;
	}

	private void AddButtonEvent() {
		m_btn_ok.onClick.AddListener(OnClickOK);
		m_btn_next.onClick.AddListener(OnClickNext);
		m_btn_restart.onClick.AddListener(OnClickRestart);
		m_btn_home.onClick.AddListener(OnClickTitle);
	}

	private void RemoveButtonEvent() {
		m_btn_ok.onClick.RemoveListener(OnClickOK);
		m_btn_next.onClick.RemoveListener(OnClickNext);
		m_btn_restart.onClick.RemoveListener(OnClickRestart);
		m_btn_home.onClick.RemoveListener(OnClickTitle);
	}

	/// <summary>
	/// One-shot: the flag is cleared before the rating popup opens, so the next press of the same
	/// button carries on with its normal action.
	/// </summary>
	private bool CheckShowRatingPopup() {
		if(!Singleton<DataManager>.Instance.stage.m_is_show_rating_popup)
			return false;
		Singleton<DataManager>.Instance.stage.m_is_show_rating_popup = false;
		MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_SUGGEST_RATING);
		return true;
	}

	private void OnClickOK() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		if(CheckShowRatingPopup()) {
			return;
		}

		// For each theme of the selected mode, the stage at its last open index is tested. For
		// example, with three themes where the second has that stage uncleared, the loop stops
		// there and the theme list opens. With no themes the result stays true and the title
		// opens.
		bool isAllclear = true;
		for(int i=0; i<Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes.Length; i++) {
			if(!Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes[i].save_data.stages[
				Singleton<DataManager>.Instance.stage.m_selected_mode_data.themes[i].GetLastOpenStageArrayIndex()
				].isClear) {
				isAllclear = false;
				break;
			}
		}
		if(isAllclear) {
			Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
			MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f,
			delegate {
				AdManager.Instance.CheckShowInterstitial();
				Close();
				MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
				MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.TITLE);
				MonoSingleTon<GameManager>.Instance.CloseGame();
			},
			delegate {
				Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.TITLE);
			});
		} else {
			Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
			MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f,
			delegate {
				AdManager.Instance.CheckShowInterstitial();
				Close();
				MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
				MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.THEME_LIST);
				MonoSingleTon<GameManager>.Instance.CloseGame();
			},
			delegate {
				Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.THEME_LIST);
			});
		}
	}

	private void OnClickNext() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		if(CheckShowRatingPopup()) {
			return;
		}
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f,
		delegate {
			AdManager.Instance.CheckShowInterstitial();
			Close();
			// The next stage is selected after Close and before the ingame scene is reopened, so
			// StartGame runs with the new selection.
			Singleton<DataManager>.Instance.stage.SetNextStage();
			MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<GameManager>.Instance.CloseGame();
			MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<GameManager>.Instance.StartGame();
		});
	}

	/// <summary>
	/// Restart follows the same close-and-reopen path as next, without changing the selected stage.
	/// </summary>
	private void OnClickRestart() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		if(CheckShowRatingPopup()) {
			return;
		}
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f,
		delegate {
			AdManager.Instance.CheckShowInterstitial();
			Close();
			MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<GameManager>.Instance.CloseGame();
			MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<GameManager>.Instance.StartGame();
		});
	}

	private void OnClickTitle() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		if(CheckShowRatingPopup()) {
			return;
		}
		Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f,
		delegate {
			AdManager.Instance.CheckShowInterstitial();
			Close();
			MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.TITLE);
			MonoSingleTon<GameManager>.Instance.CloseGame();
		},
		delegate {
			Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.TITLE);
		});
	}

	public void SetData() {
		int stage_index = Singleton<DataManager>.Instance.stage.m_selected_stage_index;
		int max_stage_size = Singleton<DataManager>.Instance.stage.m_selected_theme_data.save_data.stages.Length;

		// The selected index equals the stage count only on the theme's final stage. For example,
		// index 10 of 10 shows OK alone, while index 3 of 10 shows next, restart and home instead.
		m_btn_next.gameObject.SetActive(stage_index != max_stage_size);
		m_btn_ok.gameObject.SetActive(stage_index == max_stage_size);
		m_btn_restart.gameObject.SetActive(stage_index != max_stage_size);
		m_btn_home.gameObject.SetActive(stage_index != max_stage_size);

		// Random.Range with int bounds excludes the upper bound, so any entry of the array can be
		// picked. SetNativeSize then resizes the image to that sprite.
		m_img_exclamation.sprite = m_array_sprite_exclamations[UnityEngine.Random.Range(0, m_array_sprite_exclamations.Length)];
		m_img_exclamation.SetNativeSize();

		// m_play_time is added as seconds to the zero DateTime. For example, 75 s gives hour 0 and
		// "01:15", while 3700 s gives "01:01:40".
		DateTime dt = new DateTime();
		dt = dt.AddSeconds(Singleton<DataManager>.Instance.stage.m_play_time);
		if(dt.Hour == 0) {
			m_text_clear_time.text = dt.ToString("mm:ss");
		} else {
			m_text_clear_time.text = dt.ToString("HH:mm:ss");
		}
	}

	private void SetLanguage() {
		m_text_complete.text = Singleton<TranslateManager>.Instance.GetLanguageText("In_Game_Result_1st_2");
		m_text_level.text = Singleton<TranslateManager>.Instance.GetLanguageText("In_Game_Result_1st");
		m_text_stage.text = Singleton<DataManager>.Instance.stage.m_selected_stage_index.ToString();
		// The count is joined after a slash, so with 10 stages this reads "/10".
		m_text_max_stage.text = "/" + Singleton<DataManager>.Instance.stage.m_selected_theme_data.save_data.stages.Length;
	}
}
