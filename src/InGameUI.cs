/*
 * Drives the in-game HUD. It mirrors the stage, hint, star and quest-reward state held by
 * DataManager, and turns button presses into calls on GameManager, UIManager, AdManager and
 * SoundManager. OnEnable subscribes to DataManager events and then pushes the current values
 * through the same handlers. OnDisable removes the same listeners. Every button handler first
 * checks that the game state is PLAY, so presses in any other state are ignored. To leave for a
 * list screen, the code sets the scene type to FADING, swaps scenes inside a UIManager fade and
 * sets the final scene type in the fade's second callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : MonoBehaviour
{
	public GameObject m_obj_title;
	public Button m_btn_back;
	public Button m_btn_option;
	public Button m_btn_reset;
	public Button m_btn_ad;
	public Button m_btn_hint;
	public Button m_btn_quest;
	public GameObject m_obj_new_quest;


	public TweenPosition m_twp_level;
	public ImageNumber m_num_hint_count;

	public Transform m_trans_hint_ani;
	public Animator m_anim_hint;
	public GameObject m_obj_hint_anim;
	public Transform m_trans_star;
	public ImageNumber m_num_star;
	public ImageNumber m_num_stage;

	public Image m_img_theme;
	public RectTransform m_rect_theme;
	public Sprite[] m_sprite_title;

	/// <summary>
	/// Unity runs Awake before OnEnable, so the number widgets are initialised before OnEnable's
	/// first SetNumber calls reach them.
	/// </summary>
	void Awake()
	{
		m_num_hint_count.Init();
		m_num_star.Init();
		m_num_stage.Init();
	}

	void OnEnable()
	{
		// Button listeners are added here and removed in OnDisable, so each enable/disable cycle
		// leaves exactly one handler per button.
		AddButtonEvent();

		ChangeStageData();
		Singleton<DataManager>.Instance.stage.m_event_change_stage.AddListener(ChangeStageData);
		Singleton<DataManager>.Instance.m_event_hint_count.AddListener(ChangeHintCount);
		Singleton<DataManager>.Instance.m_event_star_count.AddListener(ChangeStarCount);
		Singleton<DataManager>.Instance.m_event_isshow_reward_ad_ingame.AddListener(SetActiveRewardButton);
		Singleton<DataManager>.Instance.achievement.m_event_enable_reward.AddListener(SetEnableAchievementReward);

		// Calling the handlers directly with the current DataManager values fills the HUD without
		// waiting for an event to fire.
		ChangeHintCount(Singleton<DataManager>.Instance.m_hint_count);
		ChangeStarCount(Singleton<DataManager>.Instance.m_star_count);
		ChangeStageData();
		SetActiveRewardButton();
		SetEnableAchievementReward(Singleton<DataManager>.Instance.achievement.CheckEnableReward());

	}

	void OnDisable()
	{
		RemoveButtonEvent();

		Singleton<DataManager>.Instance.stage.m_event_change_stage.RemoveListener(ChangeStageData);
		Singleton<DataManager>.Instance.m_event_hint_count.RemoveListener(ChangeHintCount);
		Singleton<DataManager>.Instance.m_event_star_count.RemoveListener(ChangeStarCount);
		Singleton<DataManager>.Instance.m_event_isshow_reward_ad_ingame.RemoveListener(SetActiveRewardButton);
		Singleton<DataManager>.Instance.achievement.m_event_enable_reward.RemoveListener(SetEnableAchievementReward);
	}

	void AddButtonEvent()
	{
		m_btn_back.onClick.AddListener(OnClickBack);
		m_btn_option.onClick.AddListener(OnClickOption);
		m_btn_reset.onClick.AddListener(OnClickReset);
		m_btn_ad.onClick.AddListener (OnClickAd);
		m_btn_hint.onClick.AddListener(OnClickHint);
		m_btn_quest.onClick.AddListener (OnClickQuest);
	}

	void RemoveButtonEvent()
	{
		m_btn_back.onClick.RemoveListener(OnClickBack);
		m_btn_option.onClick.RemoveListener(OnClickOption);
		m_btn_reset.onClick.RemoveListener(OnClickReset);
		m_btn_ad.onClick.RemoveListener (OnClickAd);
		m_btn_hint.onClick.RemoveListener(OnClickHint);
		m_btn_quest.onClick.RemoveListener (OnClickQuest);
	}

	/// <summary>
	/// Chooses the return screen from the game type: NORMAL goes to the stage list and DAILY to the
	/// daily list. Any other type only plays the cancel sound. The scene swap and CloseGame run in
	/// the first fade callback, and the destination scene type is set in the second.
	/// </summary>
	void OnClickBack()
	{
		if(Singleton<DataManager>.Instance.m_game_state != GAME_STATE.PLAY)
			return;

		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.CANCEL);

		if (Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL) {
			Singleton<DataManager>.Instance.SetSceneType (SCENE_TYPE.FADING);
			MonoSingleTon<UIManager>.Instance.ShowFadeInOut (0.5f, delegate {
				MonoSingleTon<UIManager>.Instance.CloseScene (UIManager.SCENE_TYPE.INGAME);
				MonoSingleTon<UIManager>.Instance.OpenScene (UIManager.SCENE_TYPE.STAGE_LIST);
				MonoSingleTon<GameManager>.Instance.CloseGame ();
			}, delegate {
				Singleton<DataManager>.Instance.SetSceneType (SCENE_TYPE.STAGE_LIST);
			});
		} else if (Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.DAILY) {
			Singleton<DataManager>.Instance.SetSceneType (SCENE_TYPE.FADING);
			MonoSingleTon<UIManager>.Instance.ShowFadeInOut (0.5f, delegate {
				MonoSingleTon<UIManager>.Instance.CloseScene (UIManager.SCENE_TYPE.INGAME);
				MonoSingleTon<UIManager>.Instance.OpenScene (UIManager.SCENE_TYPE.DAILY_LIST);
				MonoSingleTon<GameManager>.Instance.CloseGame ();
			}, delegate {
				Singleton<DataManager>.Instance.SetSceneType (SCENE_TYPE.DAILY_LIST);
			});
		}
	}

	void OnClickOption()
	{
		if(Singleton<DataManager>.Instance.m_game_state != GAME_STATE.PLAY)
			return;

		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

		MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_OPTION);
	}

	void OnClickReset()
	{
		if (Singleton<DataManager>.Instance.m_game_state != GAME_STATE.PLAY)
			return;

		SoundManager.Instance.PlayEffectSound (SoundManager.SOUND_EFFECT_TYPE.BLOCK_RESET);

		SoundManager.Instance.PlayUISound (SoundManager.SOUND_UI_TYPE.OK);
		MonoSingleTon<GameManager>.Instance.ReSetAllBlocks ();
	}

	/// <summary>
	/// Does nothing unless AdManager reports that a rewarded ad can be shown. The result callback
	/// is registered before ShowRewarded, so it is already in place when the ad reports its
	/// outcome.
	/// </summary>
	void OnClickAd()
	{
		if (Singleton<DataManager>.Instance.m_game_state != GAME_STATE.PLAY)
			return;
		
		if (!AdManager.Instance.IsShowRewarded())
			return;

		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

		AdManager.Instance.SetShowResultAction (CallBackRewardedAds);
		AdManager.Instance.ShowRewarded ();
	}

	void SetActiveRewardButton()
	{
	}

	/// <summary>
	/// Receives the ad outcome, and a false result grants nothing. On success it counts the view
	/// toward achievements, logs the grant, adds StaticData.hint_reward_AD hints and opens the
	/// reward popup.
	/// </summary>
	void CallBackRewardedAds(bool isSuccess)
	{
		if (!isSuccess)
			return;

		Singleton<DataManager>.Instance.achievement.AddShowAD ();

		Singleton<AnalyticsManager>.Instance.SendGetHint (AnalyticsManager.GET_HINT_PLACE.SHOW_AD_INGAME, StaticData.hint_reward_AD);

		Singleton<DataManager> .Instance.AddHintCount (StaticData.hint_reward_AD);

		MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_REWARD);

	} 

	/// <summary>
	/// With hints left, one is spent only when GameManager.ShowHintBlock returns true, so a request
	/// that shows nothing costs nothing. With zero hints the shop popup opens instead.
	/// </summary>
	void OnClickHint()
	{
		if (Singleton<DataManager>.Instance.m_game_state != GAME_STATE.PLAY)
			return;
		
		SoundManager.Instance.PlayUISound(SoundManager.SOUND_UI_TYPE.OK);

		if (Singleton<DataManager>.Instance.m_hint_count > 0) {
			if (MonoSingleTon<GameManager> .Instance.ShowHintBlock ()) {
				Singleton<DataManager> .Instance.AddHintCount (-1);

				Singleton<AnalyticsManager> .Instance.SendUseHint (1);
			}
		} else {
			MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_SHOP);
		}
	}

	/// <summary>
	/// Unlike the back button, this switches to the quest list without calling
	/// GameManager.CloseGame.
	/// </summary>
	void OnClickQuest()
	{
		if (Singleton<DataManager>.Instance.m_game_state != GAME_STATE.PLAY)
			return;
		
		Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.FADING);
		MonoSingleTon<UIManager>.Instance.ShowFadeInOut(0.5f, delegate {
			MonoSingleTon<UIManager>.Instance.CloseScene(UIManager.SCENE_TYPE.INGAME);
			MonoSingleTon<UIManager>.Instance.OpenScene(UIManager.SCENE_TYPE.QUEST_LIST);
		}, delegate {
			Singleton<DataManager>.Instance.SetSceneType(SCENE_TYPE.QUEST_LIST);
		});
	
	}

	/// <summary>
	/// Sets the digits, then places the star icon at 70 minus the number's total width, so wider
	/// counts push it further left. For example, a width of 40 gives x = 30.
	/// </summary>
	void ChangeStarCount(int star)
	{
		m_num_star.SetNumber (star);

		float total_width = m_num_star.GetTotalWitdh ();

		m_trans_star.localPosition = new Vector3 (70f - total_width, 0f, 0f);
	}

	/// <summary>
	/// Refreshes three things: the title object, shown only for NORMAL games; the stage number; and
	/// the theme badge. A null stage or theme selection leaves the previous number or sprite in
	/// place.
	/// </summary>
	void ChangeStageData()
	{
		m_obj_title.SetActive (Singleton<DataManager>.Instance.m_game_type ==  GAME_TYPE.NORMAL);

		if (Singleton<DataManager>.Instance.stage.m_selected_stage_data != null) {
			m_num_stage.SetNumber (Singleton<DataManager>.Instance.stage.m_selected_stage_data.index);
		}

		if (Singleton<DataManager>.Instance.stage.m_selected_theme_data != null) {
			m_img_theme.sprite = GetTitleSprite (Singleton<DataManager>.Instance.stage.m_selected_theme_data.theme);
		}

		// With no sprite there is nothing to measure, so sizing is skipped.
		if (m_img_theme.sprite == null)
			return;

		// Fixes the badge height at 32 and keeps the sprite's aspect ratio. For example, a 128x64
		// sprite gives scale 0.5 and a size of 64x32.
		float scale = 32f/m_img_theme.sprite.rect.height;

		m_rect_theme.sizeDelta = new Vector2 (m_img_theme.sprite.rect.width * scale, 32f); 
	}

	public void InitStartEffect()
	{
		m_twp_level.ResetStart ();
	}

	public void ShowStartEffect()
	{
		m_twp_level.Play ();
	}

	/// <summary>
	/// Turns the hint animator on or off, forcing it off when no hints remain. It then switches the
	/// hint animation object off and on so its enable-time behaviour runs again, and resets the
	/// holder to its parent's origin.
	/// </summary>
	public void ShowHintAnimation(bool isActive)
	{
        if (Singleton<DataManager>.Instance.m_hint_count == 0)
        {
            isActive = false;
        }
		m_anim_hint.enabled = isActive;

		m_obj_hint_anim.SetActive (false);
		m_obj_hint_anim.SetActive (true);
		m_trans_hint_ani.localPosition = Vector3.zero;
	}

	void ChangeHintCount(int hint_count)
	{
		m_num_hint_count.SetNumber (hint_count);
	}

	/// <summary>
	/// Maps a theme name to a title sprite by fixed index, so m_sprite_title must be ordered to
	/// match. Comparisons are exact and case-sensitive, except for the novice names, which are
	/// lower-cased first. An unmatched name returns null, and ChangeStageData then skips resizing.
	/// </summary>
	Sprite GetTitleSprite(string title)
	{
		if (title.Equals ("Very Easy")) {
			return m_sprite_title [0];

		} else if (title.Equals ("Easy")) {
			return m_sprite_title [1];

		} else if (title.ToLower().Equals ("novice")) {
			return m_sprite_title [2];

		} else if (title.Equals ("Beginner1")) {
			return m_sprite_title [3];

		} else if (title.Equals ("Beginner2")) {
			return m_sprite_title [4];

		} else if (title.Equals ("Junior1")) {
			return m_sprite_title [5];

		} else if (title.Equals ("Junior2")) {
			return m_sprite_title [6];

		} else if (title.Equals ("Senior1")) {
			return m_sprite_title [7];

		} else if (title.Equals ("Senior2")) {
			return m_sprite_title [8];

		} else if (title.Equals ("Superior")) {
			return m_sprite_title [9];

		} else if (title.Equals ("Expert")) {
			return m_sprite_title [10];

		} else if (title.Equals ("Rookie1")) {
			return m_sprite_title [11];

		} else if (title.Equals ("Rookie2")) {
			return m_sprite_title [12];

		} else if (title.Equals ("Veteran1")) {
			return m_sprite_title [13];

		} else if (title.Equals ("Veteran2")) {
			return m_sprite_title [14];

		} else if (title.Equals ("Junior")) {
			return m_sprite_title [15];

		} else if (title.Equals ("Senior")) {
			return m_sprite_title [16];

		} else if (title.Equals ("Veteran1")) {
			return m_sprite_title [17];

		} else if (title.Equals ("Veteran2")) {
			return m_sprite_title [18];

		} else if (title.ToLower().Equals ("novice1")) {
			return m_sprite_title [19];
			
		} else if (title.ToLower().Equals ("novice2")) {
			return m_sprite_title [20];
			
		}

		return null;
	}
    
	/// <summary>
	/// Shows the new-quest marker while an achievement reward can be claimed.
	/// </summary>
	void SetEnableAchievementReward(bool isEnable)
	{
		m_obj_new_quest.SetActive (isEnable);
	}
   
}
