/*
 * Popup that shows an achievement's reward as a number sprite. On enable it plays the hint-get
 * sound, subscribes to language changes and fills in its text and image. The OK button and the
 * Android back key only work once the open animation completes, and Close undoes both.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupAchievementReward : PopupBase {

	public Text m_text_explain;
	public Image m_img_num;
	public Button m_btn_ok;

	public Sprite[] m_array_sprite_number;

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

		SoundManager.Instance.PlayEffectSound (SoundManager.SOUND_EFFECT_TYPE.HINT_GET);

		Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);

		SetLanguage ();

		SetUI ();
	}
	public override void OnCompleteOpenAnimation ()
	{
		base.OnCompleteOpenAnimation ();

		AddButtonEvent ();

		isBackKeyEnable = true;
	}

	/// <summary>
	/// The language listener is removed here, so the subscription made in OnEnable lasts for one
	/// open-close cycle.
	/// </summary>
	public override void Close ()
	{
		base.Close ();
		MonoSingleTon<UIManager>.Instance.ClosePopup (this);

		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);

		RemoveButtonEvent ();
		isBackKeyEnable = false;
	}
		
	void AddButtonEvent()
	{
		m_btn_ok.onClick.AddListener (OnClickOK);
	}

	void RemoveButtonEvent()
	{
		m_btn_ok.onClick.RemoveListener (OnClickOK);
	}

	void OnClickOK()
	{
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Close ();
	}

	/// <summary>
	/// The reward value indexes m_array_sprite_number directly, so the array needs an entry for
	/// every reward value in use.
	/// </summary>
	void SetUI()
	{
		AchievementData achievementData = Singleton<DataManager>.Instance.achievement.m_selected_achievement_data;

		m_img_num.sprite = m_array_sprite_number [achievementData.reward];
	}

	void SetLanguage()
	{
		m_text_explain.text = Singleton<TranslateManager> .Instance.GetLanguageText ("mission_Pop_up_1");
	}
}
