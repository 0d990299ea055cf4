/*
 * Runs one play session. Init builds the logic layer (HexaManager) and the block and map views,
 * and registers the drag handlers. StartGame loads the selected stage into all three, plays a
 * timed intro and then switches to PLAY. During play, the select, drag and drop handlers ask the
 * logic layer first and then show its result on the view. Every drop checks whether all placeable
 * cells are filled; if so, the end coroutine saves the result and opens a result popup. Update
 * tracks idle time to show a hint animation, and the drag threshold is raised outside play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Events;

using UnityEngine.EventSystems;

public class GameManager : MonoSingleTon<GameManager>
{
	public GameMapManager mapmanager;
	public GameBlockManager blockmanager;

	public InGameUI inGameUI;

	public HintEffect hintEffect;

	// Real Case
	public HexaManager hexamanager;

	public EventSystem event_system;

	/// <summary>
	/// Grid size is read from TableManager in Init and is used here only to reject drag cells
	/// outside the grid.
	/// </summary>
	private float m_max_x;
	private float m_max_y;

	/// <summary>
	/// Last grid cell handled by CallBackDragBlock; it is set to -1 after select and drop so the
	/// next drag event is always processed.
	/// </summary>
	private int current_x;
	private int current_y;

	/// <summary>
	/// True while the idle hint animation is on; while set, the idle timer stops counting.
	/// </summary>
	private bool m_twinkle_show;
	/// <summary>
	/// Seconds without input. CheckAnimAction adds to it, and it is zeroed by any input or once it
	/// passes 10.
	/// </summary>
	private float m_any_action_time;

	/// <summary>
	/// Gates Update: StartGame sets it, and CloseGame and EndGame clear it.
	/// </summary>
	private bool m_check_any_action;

	/// <summary>
	/// Passes the pause state to analytics and the stage data. On resume it also notifies the block
	/// view and shows an interstitial unless isNotShowPauseAd is set.
	/// </summary>
	private void OnApplicationPause(bool puase)
	{
        Singleton<AnalyticsManager>.Instance.OnPuase(puase);

		Singleton<DataManager>.Instance.stage.PauseGame(puase);
		if(!puase)
		{
			blockmanager.ApplicationFocus();
			if(!AdManager.Instance.isNotShowPauseAd)
			{
				AdManager.Instance.ShowInterstitial();
			}

			// Cleared on every resume, so the skip flag covers only a single resume.
			AdManager.Instance.isNotShowPauseAd = false;

		}
	}

	private void OnApplicationQuit()
	{
		AdManager.Instance.Release();

        Singleton<AnalyticsManager>.Instance.SendQuitScene(Singleton<DataManager>.Instance.m_is_normal_quit);
        Singleton<AnalyticsManager>.Instance.Release();

        // After the ad and analytics shutdown, the quit is cancelled and the process is killed
        // directly.
        Application.CancelQuit();

        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

	/// <summary>
	/// Must run before StartGame, because hexamanager is created here and the views build their
	/// objects here; the drag threshold starts at the less sensitive setting.
	/// </summary>
	public void Init()
	{
		m_max_x = Singleton<TableManager>.Instance.m_map_max_x;
		m_max_y = Singleton<TableManager>.Instance.m_map_max_y;

		hexamanager = new HexaManager();
		hexamanager.Init();

		blockmanager.Init();
		mapmanager.Init();

		ChangeDragThreshold(false);

		// The select, drag and drop handlers each receive a block index and a grid cell.
		blockmanager.SetBlockActions(CallBackSelectBlock, CallBackDragBlock, CallBackEndDragBlock);
	}

	public void StartGame()
	{
		m_check_any_action = true;
		// Enables idle tracking and clears any hint animation left from a previous session.
		SetActiveWaitTimeOutAction (false);

		ChangeDragThreshold(true);

		Singleton<DataManager>.Instance.SetShowRewardedInStage(true);

		MonoSingleTon<UIManager>.Instance.ChangeBackground(UIManager.BACKGROUND_TYPE.MODE);

		// Real case
		LoadStageData();

		// Runs after LoadStageData, so the map tween captures the map position set for this stage.
		inGameUI.InitStartEffect();
		mapmanager.InitStartEffect();
		blockmanager.InitStartEffect();

		Singleton<DataManager>.Instance.stage.StartStage();

		StartCoroutine(ShowStartEffect());
	}

	/// <summary>
	/// Opens the classic tutorial prefab for classic mode, theme 7, stages 1 and 2, only while the
	/// matching PlayerPrefs flag is still 0; this method only reads those flags.
	/// </summary>
	private void CheckTutorial()
	{
		if(Singleton<DataManager>.Instance.stage.m_selected_mode == MODE_TYPE.CLASSIC && Singleton<DataManager>.Instance.stage.m_selected_theme_index == 7 &&
			Singleton<DataManager>.Instance.stage.m_selected_stage_index == 1 && PlayerPrefs.GetInt("TUTORIAL_CLASSIC_FIRST", 0) == 0)
		{
			GameObject objTutorial = GameObject.Instantiate(Resources.Load<GameObject>("Tutorial/TutorialClassic"));
		}
		else if(Singleton<DataManager>.Instance.stage.m_selected_mode == MODE_TYPE.CLASSIC && Singleton<DataManager>.Instance.stage.m_selected_theme_index == 7 &&
			Singleton<DataManager>.Instance.stage.m_selected_stage_index == 2 && PlayerPrefs.GetInt("TUTORIAL_CLASSIC_SECOND", 0) == 0)
		{
			GameObject objTutorial = GameObject.Instantiate(Resources.Load<GameObject>("Tutorial/TutorialClassic"));
		}
	}

	IEnumerator ShowStartEffect()
	{
		// The state stays START_EFFECT through the intro: UI effect, then after 0.5 s the map and
		// clear-block effects, then after 0.3 s the block effects; only then does it become PLAY
		// and the tutorial check run.
		Singleton<DataManager>.Instance.SetGameState(GAME_STATE.START_EFFECT);
		inGameUI.ShowStartEffect();

		yield return new WaitForSeconds(0.5f);

		mapmanager.ShowStartEffect();
		blockmanager.ShowStartEffectClearBlock();

		yield return new WaitForSeconds(0.3f);

		blockmanager.ShowStartEffect();

		Singleton<DataManager>.Instance.SetGameState(GAME_STATE.PLAY);

		CheckTutorial();
	}

	public void CloseGame()
	{
		// Ends the session with no end effect and no saving, and restores the coarse drag
		// threshold.
		m_check_any_action = false;
		SetActiveWaitTimeOutAction(false);

		ChangeDragThreshold(false);

		Singleton<DataManager>.Instance.SetGameState(GAME_STATE.END);
	}

	// Load Map Data by State
	private void LoadStageData()
	{
		// Finds the stage table by selected mode, theme and stage, removes the old block views,
		// then gives the table plus saved progress to the logic layer, the map view and the block
		// view.
		TableStage stage_data = Singleton<TableManager>.Instance.stage.GetStageData(Singleton<DataManager>.Instance.stage.m_selected_mode, Singleton<DataManager>.Instance.stage.m_selected_theme_index, Singleton<DataManager>.Instance.stage.m_selected_stage_index);

		blockmanager.RemoveBlocks();

		hexamanager.SetStageData(stage_data, Singleton<DataManager>.Instance.stage.m_selected_stage_data);
		mapmanager.SetStageData(stage_data);
		blockmanager.SetStageData(stage_data, Singleton<DataManager>.Instance.stage.m_selected_stage_data);
	}

	// Callback Action
	// Real Case
	private void CallBackSelectBlock(int block_index, int posi_x, int posi_y)
	{
		SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.BLOCK_SELECT);

		// Logic comes first: if the block was on the map, SelectBlock frees its cells; then both
		// layers mark it SELECTED.
		hexamanager.SelectBlock(block_index, posi_x, posi_y);

		hexamanager.ChangeBlockState(block_index, BLOCK_STATE.SELECTED);
		blockmanager.SetBlockStage(block_index, BLOCK_STATE.SELECTED);

		// Forces the next drag event to be processed even if it reports the same cell as before.
		current_x = -1;
		current_y = -1;
	}

	// Real Case
	private void CallBackDragBlock(int block_index, int posi_x, int posi_y)
	{
		// Work is done only when the pointer enters a new cell, not on every drag event.
		if (current_x == posi_x &&
			current_y == posi_y)
		{
			return;
		}

		current_x = posi_x;
		current_y = posi_y;


		// Cells off the grid, for example x = -1 or x = m_max_x, hide the shadow without asking
		// the logic layer.
		if (posi_x < 0
			|| posi_y < 0
			|| posi_x >= m_max_x
			|| posi_y >= m_max_y)
		{
			blockmanager.HideShadowBlock(block_index);
			return;
		}


		// The shadow preview is shown only where the whole block fits on free enabled cells.
		if (hexamanager.IsEnablePutBlock(block_index, posi_x, posi_y))
		{

			blockmanager.ShowShadowBlock(block_index, posi_x, posi_y);
		}
		else
		{
			blockmanager.HideShadowBlock(block_index);
		}
	}

	// Real Case
	private void CallBackEndDragBlock(int block_index, int posi_x, int posi_y)
	{
		// Hides the shadow and rechecks placement at the drop cell. On success the logic map, then
		// the states, then the view are updated in that order; on failure the block goes back to
		// waiting.
		blockmanager.HideShadowBlock(block_index);

		if (hexamanager.IsEnablePutBlock(block_index, posi_x, posi_y))
		{
			SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.BLOCK_PUT_MAP);

			hexamanager.PutBlockToMap(block_index, posi_x, posi_y);

			hexamanager.ChangeBlockState(block_index, BLOCK_STATE.PUT_MAP);
			blockmanager.SetBlockStage(block_index, BLOCK_STATE.PUT_MAP);

			blockmanager.PutBlockToMap(block_index, posi_x, posi_y);
		}
		else
		{
			PutFailedBlock(block_index);
		}

		current_x = -1;
		current_y = -1;

		// Checked after every drop, even a failed one.
		CheckEndGame();
	}

	public void PutFailedBlock(int block_index)
	{
		// The logic state becomes PUT_WAIT while the view gets RESET_BLOCK and restores its wait
		// position.
		SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.BLOCK_PUT_FAIL);

		hexamanager.PuBlockToWait(block_index);

		hexamanager.ChangeBlockState(block_index, BLOCK_STATE.PUT_WAIT);
		blockmanager.SetBlockStage(block_index, BLOCK_STATE.RESET_BLOCK);
		blockmanager.ResetWaitPoision(block_index, false);
	}

	public void CheckEndGame()
	{
		// The end coroutine starts only once every enabled map cell is covered.
		if (!hexamanager.IsEndGame())
		{
		}
		else
		{
			Debug.Log("End Game");
			StartCoroutine(EndGame());
		}
	}

	IEnumerator EndGame()
	{
		// Stops idle tracking, the hint animation and block movement, and closes the pause popup
		// before the clear effects.
		m_check_any_action = false;
		SetActiveWaitTimeOutAction(false);
		blockmanager.SetEnableMoveBlock(false);

		ChangeDragThreshold(false);

		Singleton<DataManager>.Instance.SetGameState(GAME_STATE.END_EFFECT);

		MonoSingleTon<UIManager>.Instance.ClosePopup(UIManager.POPUP_TYPE.POPUP_PAUSE);

		List<BlockData> list_block_datas = hexamanager.GetListBlockData();

		WaitForSeconds wfs = new WaitForSeconds(0.2f);
		SoundManager.Instance.m_block_clear_effect_index = 0;
		// One clear effect and sound per block in PUT_MAP state, 0.2 s apart, then one extra 0.2 s
		// wait before END.
		for(int i = 0, i_max = list_block_datas.Count; i < i_max; i++)
		{
			if(list_block_datas[i].state == BLOCK_STATE.PUT_MAP)
			{
				blockmanager.ShowGameEndBlockEffect(list_block_datas[i].table_data.index);
				SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.BLOCK_CLEAR_EFFECT);

				yield return wfs;
			}
		}

		yield return wfs;

		Singleton<DataManager>.Instance.SetGameState(GAME_STATE.END);

		// NORMAL games save the clear and theme data and open the bonus-stage or plain clear
		// popup; DAILY games open a popup only if CheckClearDaily returns true; any other type
		// gets no popup.
		if (Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL)
		{
			Singleton<DataManager>.Instance.stage.ClearStage(hexamanager.GetClearBlocksInfo());
			Singleton<DataManager>.Instance.stage.SaveThemeData(
				Singleton<DataManager>.Instance.stage.m_selected_mode,
				Singleton<DataManager>.Instance.stage.m_selected_theme_index);

			if (Singleton<DataManager>.Instance.stage.m_is_show_bonus_stage_popup)
			{
				MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_RESULT_CLEAR_HINT_STAGE);
			}
			else
			{
				MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_RESULT_CLEAR_STAGE);
			}
		}
		else if (Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.DAILY && Singleton<DataManager>.Instance.daily.CheckClearDaily())
		{
			MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_DAILY_CLEAR);
		}
	}

	// Real Case
	public void ReSetAllBlocks()
	{
		// Resets logic and then the view; block movement is re-enabled because EndGame turned it
		// off.
		hexamanager.ReSetAllBlocks();

		blockmanager.SetEnableMoveBlock(true);
		blockmanager.ReSetAllBlocks();
	}

	public bool ShowHintBlock()
	{
		// An index of -1 means no hint: it returns false with no sound and no hint count.
		int hint_block_index = hexamanager.ShowHintBlockIndex();
		if (hint_block_index == -1)
		{
			return false;
		}

		SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.HINT_USE);

		Singleton<DataManager>.Instance.stage.m_stage_use_hint++;


		GameBlock hint_block = blockmanager.GetBlockByIndex(hint_block_index);

		float gap_x = Singleton<TableManager>.Instance.m_tile_gap_x;
		float gap_y = Singleton<TableManager>.Instance.m_tile_gap_y;

		float posi_x = gap_x * hint_block.GetBlockData.hint_posi_x;
		// Uses the same hex layout as the map, where odd columns move by half a tile. For example,
		// with gaps 100 and 80, cell (3,2) gives x = 300 and y = 160 + 40 = 200.
		float posi_y = gap_y * hint_block.GetBlockData.hint_posi_y + (hint_block.GetBlockData.hint_posi_x % 2 == 0 ? 0.0f : gap_y / 2.0f);

		// The hint block is shown only when the hint effect calls back.
		hintEffect.ShowHintItem(new Vector3(posi_x, posi_y, 0.0f), ()=>
			{
				blockmanager.ShowHintBlock(hint_block_index);
			});

		return true;
	}

	public void ChangeDragThreshold(bool inGame)
	{
		// 터치 민감하게
		if(inGame)
		{
			// In play a 5-pixel threshold starts drags quickly.
			event_system.pixelDragThreshold = 5;
		}
		// 터치 덜 민감하게
		else
		{
			// Outside play the threshold is half a centimetre in pixels; for example, 320 dpi
			// gives 0.5 × 320 / 2.54 ≈ 62.
			event_system.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);
		}
	}

	/// <summary>
	/// Adds frame time only while no animation is showing; after more than 10 s it zeroes the timer
	/// and turns the hint animation on.
	/// </summary>
	private void CheckAnimAction()
	{
		if(m_twinkle_show)
			return;

		m_any_action_time += Time.deltaTime;
		if(m_any_action_time > 10.0f)
		{
			m_any_action_time = 0.0f;
			SetActiveWaitTimeOutAction(true);
		}
	}

	private void Update()
	{
		if(!m_check_any_action)
			return;

		// With no touches, the block view is asked to check for a selected block.
		if(Input.touchCount == 0)
		{
			blockmanager.CheckAnySelectedBlock();
		}

		// Any key or button held resets the idle timer and hides the animation.
		if(Input.anyKey)
		{
			m_any_action_time = 0.0f;
			SetActiveWaitTimeOutAction(false);
		}
		else
		{
			CheckAnimAction();
		}
	}

	/// <summary>
	/// Keeps the block twinkle, the UI hint animation and m_twinkle_show in step.
	/// </summary>
	private void SetActiveWaitTimeOutAction(bool isActive)
	{
		blockmanager.SetActiveTwinkleAnmation(isActive);
		inGameUI.ShowHintAnimation(isActive);
		m_twinkle_show = isActive;
	}
}
