/*
 * Daily gift popup that rolls a random hint reward and reveals it with a dice throw. The reward is
 * rolled and granted through DataManager as soon as the open animation ends, before the dice is
 * thrown, so the throw only displays a result already decided. ChangeState steps from OPEN to
 * PLAY_DICE when OK is pressed. It moves to END_DICE when the dice animation reports completion,
 * and to RESULT half a second later. OK closes the popup only in RESULT, and the back key also
 * works only there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyBonus : PopupBase {

	public enum DAILY_BONUS_STATE
	{
		OPEN,
		PLAY_DICE,
		END_DICE,
		RESULT
	}

	public Sprite[] m_array_sprite_num;
	public Sprite[] m_array_sprite_dice;

	public Image m_img_num;
	public GameObject m_obj_reward_back_effect;
	public Animator m_anim_hide_dice;
	public Animator m_anim_updown_dice;
	public GameObject m_obj_dice_default;
	public Image m_img_dice;
	public Image m_img_dice_shadow;

	public DiceAnimation m_dice_anim;

	public Button m_btn_ok;

	public Text m_text_top;

	private bool isBackKeyEnable = false;

	private DAILY_BONUS_STATE daily_state;
	/// <summary>
	/// Holds the rolled reward, 1 to 6, which indexes both the dice-face and number sprite arrays.
	/// </summary>
	private int m_get_hint_count;
	public override void AndroidBackKey ()
	{
		if (daily_state != DAILY_BONUS_STATE.RESULT)
			return;
		if (!isBackKeyEnable)
			return;
		base.AndroidBackKey ();
		Close ();
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		m_img_dice.transform.localScale = Vector3.one;

		// The completion callback is registered before any throw, so END_DICE is reached from the
		// dice animation itself.
		m_dice_anim.SetCompleteAction (OnCompleteDiceAniamtion);

		ChangeState (DAILY_BONUS_STATE.OPEN);
		Singleton<DataManager>.Instance.m_event_change_language.AddListener(SetLanguage);

		SetLanguage ();

		isBackKeyEnable = false;
	}

	public override void OnCompleteOpenAnimation ()
	{
		base.OnCompleteOpenAnimation ();

		AddButtonEvent ();
		isBackKeyEnable = true;

		SetGetHintResult ();
	}

	public override void Close ()
	{
		base.Close ();
		isBackKeyEnable = false;
		MonoSingleTon<UIManager>.Instance.ClosePopup (this);

		RemoveButtonEvent ();
		Singleton<DataManager>.Instance.m_event_change_language.RemoveListener(SetLanguage);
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
		// The OK button is hidden during PLAY_DICE and END_DICE, so those cases do nothing.
		switch (daily_state) {
		case DAILY_BONUS_STATE.OPEN:
			ChangeState (DAILY_BONUS_STATE.PLAY_DICE);
			break;
		case DAILY_BONUS_STATE.PLAY_DICE:
			break;
		case DAILY_BONUS_STATE.END_DICE:
			break;
		case DAILY_BONUS_STATE.RESULT:
			Close ();
			break;
		}
	}

	void SetGetHintResult()
	{
		m_get_hint_count = getHintCount ();

		Singleton<DataManager>.Instance.daily.GetDailyBonus (m_get_hint_count);
	}

	void PlayDice()
	{
		daily_state = DAILY_BONUS_STATE.PLAY_DICE;
	}

	void OnCompleteDiceAniamtion()
	{
		ChangeState (DAILY_BONUS_STATE.END_DICE);
	}

	void ChangeState(DAILY_BONUS_STATE state)
	{
		daily_state = state;

		switch (daily_state) {
		case DAILY_BONUS_STATE.OPEN:
			m_anim_updown_dice.enabled = true;
			m_btn_ok.gameObject.SetActive (true);
			m_anim_hide_dice.enabled = false;
			m_obj_reward_back_effect.SetActive (false);
			m_obj_dice_default.SetActive (true);
			m_img_dice.gameObject.SetActive (false);
			m_img_dice_shadow.gameObject.SetActive (true);

			m_text_top.text = Singleton<TranslateManager> .Instance.GetLanguageText ("Daily_Gift_Sample_3");

			m_img_dice.sprite = m_array_sprite_dice [0];
			m_img_dice_shadow.color = Color.white;
			m_img_dice.color = Color.white;
			break;

		case DAILY_BONUS_STATE.PLAY_DICE:
			m_btn_ok.gameObject.SetActive (false);
			
			SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.CAST_DICE);

			m_obj_reward_back_effect.SetActive (false);

			m_img_dice_shadow.gameObject.SetActive (false);
			m_obj_dice_default.SetActive (false);
			m_img_dice.gameObject.SetActive (false);

			m_text_top.text = string.Empty;
			// Switching the dice animation object off and on makes its enable-time behaviour run
			// again for each throw.
			m_dice_anim.gameObject.SetActive (false);
			m_dice_anim.gameObject.SetActive (true);

			break;

		case DAILY_BONUS_STATE.END_DICE:
			m_anim_updown_dice.enabled = false;
			m_btn_ok.gameObject.SetActive (false);
			m_obj_reward_back_effect.SetActive (false);
			m_obj_dice_default.SetActive (false);

			m_img_dice_shadow.gameObject.SetActive (true);
			m_img_dice.gameObject.SetActive (true);

			m_dice_anim.gameObject.SetActive (false);

			// The reward indexes the dice faces directly, and index 0 is the face shown in OPEN,
			// so the array needs seven entries.
			m_img_dice.sprite = m_array_sprite_dice [m_get_hint_count];

			// Holds the final face for 0.5 seconds before the result is shown.
			StartCoroutine (DelayEndDice ());
			break;

		case DAILY_BONUS_STATE.RESULT:
			m_obj_dice_default.SetActive (false);
			m_btn_ok.gameObject.SetActive (true);

			SoundManager.Instance.PlayEffectSound (SoundManager.SOUND_EFFECT_TYPE.HINT_GET);

			m_anim_hide_dice.enabled = true;
			m_obj_reward_back_effect.SetActive (true);
			
			// The translated text is a format string that receives the reward count.
			m_text_top.text = string.Format (Singleton<TranslateManager> .Instance.GetLanguageText ("Daily_Gift_Sample_2"), m_get_hint_count);

			m_img_num.sprite = m_array_sprite_num [m_get_hint_count];
			break;
		}
	}

	IEnumerator DelayEndDice()
	{
		yield return new WaitForSeconds (0.5f);
		ChangeState (DAILY_BONUS_STATE.RESULT);
	}

	void SetLanguage()
	{
	}

	/// <summary>
	/// Random.Range with int bounds excludes 100, so rate runs from 0 to 99. The odds are 50% for
	/// 1, 30% for 2, 10% for 3, 5% for 4, 3% for 5 and 2% for 6. For example, a roll of 85 returns
	/// 3.
	/// </summary>
	int getHintCount()
	{
		int rate = Random.Range (0, 100);

		if (rate < 50) {
			return 1;
		}

		if (rate < 80) {
			return 2;
		}

		if (rate < 90) {
			return 3;
		}

		if (rate < 95) {
			return 4;
		}

		if (rate < 98) {
			return 5;
		}

		return 6;
	}
}
