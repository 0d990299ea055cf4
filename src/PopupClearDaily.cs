/*
 * Popup shown when a daily mission is cleared; it shows the mission's hint reward as a number
 * sprite. The open animation runs on the popup Animator, then that animator is switched off and
 * the title Animator takes over. When the close animation completes, a fade takes the player out
 * of the game and back to the daily list.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupClearDaily : PopupBase {

	public Animator m_anim_title;
	public Image m_img_hint;
	public Text m_text_explain;
	public Button m_btm_ok;

	public Sprite[] m_array_num;

	private bool isBackKeyEnable = false;

	public override void AndroidBackKey ()
	{
		if (!isBackKeyEnable)
			return;
		base.AndroidBackKey ();
		Close ();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		isBackKeyEnable = false;

		m_anim_title.enabled = false;
		m_anim_popup.enabled = true;
		Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);

		SetLanguage ();

		SetUI ();

		SoundManager.Instance.PlayEffectSound (SoundManager.SOUND_EFFECT_TYPE.HINT_GET);
	}

	public override void Close ()
	{
		base.Close ();
		isBackKeyEnable = false;

		m_anim_popup.enabled = true;
		MonoSingleTon<UIManager>.Instance.ClosePopup (this);

		RemoveButtonEvent ();

		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
	}

	public override void OnCompleteOpenAnimation ()
	{
		base.OnCompleteOpenAnimation ();

		AddButtonEvent ();

		// Only one of the two animators runs at a time. Close re-enables m_anim_popup before
		// handing the popup to UIManager.ClosePopup.
		m_anim_popup.enabled = false;
		m_anim_title.enabled = true;

		isBackKeyEnable = true;
	}

	/// <summary>
	/// Replaces the base behaviour. EndClose runs inside the first fade callback, together with
	/// closing the in-game scene, opening the daily list and ending the game. The scene type moves
	/// from FADING to DAILY_LIST in the second callback.
	/// </summary>
	public override void OnCompleteCloseAnimation ()
	{
		Singleton<DataManager> .Instance.SetSceneType (SCENE_TYPE.FADING);
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut (0.5f, delegate {
			base.OnCompleteCloseAnimation();
			MonoSingleTon<UIManager>.Instance.CloseScene (UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<UIManager>.Instance.OpenScene (UIManager.SCENE_TYPE.DAILY_LIST);
			MonoSingleTon<GameManager>.Instance.CloseGame ();
		}, delegate {
			Singleton<DataManager> .Instance.SetSceneType (SCENE_TYPE.DAILY_LIST);
		});
	}

	void AddButtonEvent()
	{
		m_btm_ok.onClick.AddListener(OnClickOK);
	}

	void RemoveButtonEvent()
	{
		m_btm_ok.onClick.RemoveListener(OnClickOK);
	}

	void OnClickOK()
	{
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

		Close ();
	}

	void SetUI()
	{
		DailyMissionData dailyData = Singleton<DataManager>.Instance.daily.m_selected_daily;

		// hint_count indexes m_array_num directly, so the array must cover every reward value.
		m_img_hint.sprite = m_array_num [dailyData.hint_count];
	}

	void SetLanguage()
	{
		m_text_explain.text = string.Format(Singleton<TranslateManager> .Instance.GetLanguageText ("Sub_Daily_mission_Pop_up2_2"));
	}
}
