/*
 * Builds the option popup that toggles BGM, SFX, language, GPGSManager login and a save-data flag
 * held in DataManager. Each click handler changes a setting and then calls ChangeState, which
 * rereads DataManager and GPGSManager. That way the sprites, check marks and login text follow the
 * stored state rather than a local copy. Labels come from SetLanguage, which is hooked to the
 * language-change event in OnEnable and unhooked in Close. Buttons are wired only once the open
 * animation completes and are unwired on Close, so clicks and the back key do nothing while the
 * popup is opening.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupOption : PopupBase {

	public Button m_btn_back;
	public Button m_btn_bgm;
	public Button m_btn_sfx;
	public Button m_btn_language;
	public Button m_btn_login;
	public Button m_btn_result;

	public Image m_img_bgm;
	public Image m_img_sfx;

	public Sprite[] m_array_sprite_bgm;
	public Sprite[] m_array_sprite_sfx;

	public GameObject m_obj_check_login;
	public GameObject m_obj_check_save;

	public Text m_text_bgm;
	public Text m_text_sfx;
	public Text m_text_language;
	public Text m_text_login;
	public Text m_text_save;

	/// <summary>
	/// Stays false from OnEnable until the open animation finishes, and is cleared again on Close,
	/// so the Android back key cannot close the popup mid-animation.
	/// </summary>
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
		ChangeState();
	}

	public override void OnCompleteOpenAnimation() {
		base.OnCompleteOpenAnimation();
		isBackKeyEnable = true;
		// Listeners are added here and removed in Close. A UnityEvent keeps duplicate
		// registrations, so skipping the removal would make each later opening fire the handlers
		// more than once.
		AddButtonEvent();
	}

	public override void Close() {
		base.Close();
		isBackKeyEnable = false;
		MonoSingleTon<UIManager>.Instance.ClosePopup(this);
		RemoveButtonEvent();
		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
	}

	private void AddButtonEvent() {
		m_btn_back.onClick.AddListener(OnClickBack);
		m_btn_bgm.onClick.AddListener(OnClickBGM);
		m_btn_sfx.onClick.AddListener(OnClickSFX);
		m_btn_language.onClick.AddListener(OnClickLanguage);
		m_btn_login.onClick.AddListener(OnClickLogin);
		m_btn_result.onClick.AddListener(OnClickSaveData);
	}

	private void RemoveButtonEvent() {
		m_btn_back.onClick.RemoveListener(OnClickBack);
		m_btn_bgm.onClick.RemoveListener(OnClickBGM);
		m_btn_sfx.onClick.RemoveListener(OnClickSFX);
		m_btn_language.onClick.RemoveListener(OnClickLanguage);
		m_btn_login.onClick.RemoveListener(OnClickLogin);
		m_btn_result.onClick.RemoveListener(OnClickSaveData);
	}

	private void OnClickBack() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);
		Close();
	}

	private void OnClickBGM() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Singleton<DataManager>.Instance.SetBGMActive(!Singleton<DataManager>.Instance.isBGM_ON);
		ChangeState();
	}

	private void OnClickSFX() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Singleton<DataManager>.Instance.SetSFXActive(!Singleton<DataManager>.Instance.isSFX_ON);
		ChangeState();
	}

	private void OnClickLanguage() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Singleton<DataManager>.Instance.ChangeLanguage();
		ChangeState();
	}

	private void OnClickLogin() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		if(GPGSManager.Instance.IsLogin()) {
			GPGSManager.Instance.Logout();
		} else {
			// Login finishes later, so this callback repaints once the result is known; the
			// ChangeState below only covers the state at the moment of the click.
			GPGSManager.Instance.SetLoginAction(CallBackLoginAction);
			GPGSManager.Instance.Login();
		}
		ChangeState();
	}

	/// <summary>
	/// isSuccess is not read because ChangeState asks GPGSManager directly whether the user is
	/// logged in.
	/// </summary>
	private void CallBackLoginAction(bool isSuccess) {
		ChangeState();
	}

	private void OnClickSaveData() {
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);
		Singleton<DataManager>.Instance.SetLoadClearDataActive(!Singleton<DataManager>.Instance.isLoadClearData);
		ChangeState();
	}

	private void ChangeState() {
		// Index 1 is shown when the setting is on and 0 when it is off, so each sprite array needs
		// at least two entries. With BGM off, entry 0 is shown.
		m_img_bgm.sprite = m_array_sprite_bgm[Singleton<DataManager>.Instance.isBGM_ON ? 1 : 0];
		m_img_sfx.sprite = m_array_sprite_sfx[Singleton<DataManager>.Instance.isSFX_ON ? 1 : 0];

		m_obj_check_save.SetActive(Singleton<DataManager>.Instance.isLoadClearData);
		m_obj_check_login.SetActive(GPGSManager.Instance.IsLogin());

		CheangeLoginText();
	}

	private void CheangeLoginText() {
		if(GPGSManager.Instance.IsLogin()) {
			m_text_login.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_4");
		} else {
			m_text_login.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_5");
		}
	}

	private void SetLanguage() {
		m_text_sfx.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_1");
		m_text_bgm.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_2");
		m_text_language.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_3");
		m_text_save.text = Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_6");
		// The login text depends on login state as well as language, so it is refreshed both here
		// and from ChangeState.
		CheangeLoginText();
	}
}
