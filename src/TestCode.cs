/*
 * Debug harness for the puzzle game. Inspector flags, checked and cleared in Update, add stars,
 * fill every block at its hint position, check for game end, log the current scene, open a notice
 * popup, send batches of test analytics events, or start an automated run through the selected
 * theme's stages. Pressing Space fills the board and checks for game end. The auto-run coroutine
 * speeds up time and polls result popups to move from one stage to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class TestCode : MonoBehaviour
{
    public bool check_end = false;

    public bool clear_stage = false;

    public bool auto_clear = false;

    public bool add_star = false;

    public bool send_analytics = false;

    public int count;

    public bool check_current_scene = false;

    public bool open_mode_popup = false;

    public bool put_all = false;

    void Start()
    {
        // Keeps Update and coroutines running while the window is unfocused, so long automated
        // runs continue in the background.
        Application.runInBackground = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (add_star)
        {
            add_star = false;
            DataManager.Instance.AddStarCount(count);
        }

        if (put_all)
        {
            put_all = false;
            PutAllBlock();
        }

        if (check_end)
        {
            check_end = false;
            GameManager.Instance.CheckEndGame();
        }

        if (clear_stage)
        {
            clear_stage = false;
            PutAllBlock();
            GameManager.Instance.CheckEndGame();
        }

        if (auto_clear)
        {
            auto_clear = false;
            StartCoroutine(TestAutoClearGame());
        }

        if (send_analytics)
        {
            send_analytics = false;
            StartCoroutine(TestSendUnityAnalytics());
        }

        // Unlike the flags, this fires on every Space press and is never reset.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            PutAllBlock();
            GameManager.Instance.CheckEndGame();
        }

        if (check_current_scene)
        {
            check_current_scene = false;

            // The open shop popup is checked first; during a FADING transition the previous scene
            // type is logged instead of FADING.
            if (UIManager.Instance.isOpenPopup(typeof(PopupShop)))
            {
                Debug.LogError("Shop");
            }
            else if (DataManager.Instance.m_scene_type == SCENE_TYPE.FADING)
            {
                Debug.LogError(DataManager.Instance.m_pre_scene_type);
            }
            else
            {
                Debug.LogError(DataManager.Instance.m_scene_type);
            }
        }

        if (open_mode_popup)
        {
            open_mode_popup = false;
            DataManager.Instance.SetNoticeType(NOTICE_TYPE.OPEN_MODE_STAR);
            UIManager.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_NOTICE);
        }
    }

    /// <summary>
    /// Repeatedly asks the hex manager for the next hint block index until it returns -1. Each
    /// block that fits is placed at its hint cell, and both managers record the PUT_MAP state
    /// before the block manager places it.
    /// </summary>
    void PutAllBlock()
    {
        while (true)
        {
            int idx = GameManager.Instance.hexamanager.ShowHintBlockIndex();
            if (idx == -1)
                break;

            GameBlock block = GameManager.Instance.blockmanager.GetBlockByIndex(idx);

            float x = TableManager.Instance.m_tile_gap_x * block.GetBlockData.hint_posi_x;
            float y = TableManager.Instance.m_tile_gap_y * block.GetBlockData.hint_posi_y + (block.GetBlockData.hint_posi_x % 2 == 0 ? 0f : TableManager.Instance.m_tile_gap_y / 2f);

            block.SetActiveShadow(false);

			if (GameManager.Instance.hexamanager.IsEnablePutBlock(idx, block.GetBlockData.hint_posi_x, block.GetBlockData.hint_posi_y))
			{
				GameManager.Instance.hexamanager.PutBlockToMap(idx, block.GetBlockData.hint_posi_x, block.GetBlockData.hint_posi_y);
				GameManager.Instance.hexamanager.ChangeBlockState(idx, BLOCK_STATE.PUT_MAP);
                GameManager.Instance.blockmanager.SetBlockStage(idx, BLOCK_STATE.PUT_MAP);

				GameManager.Instance.blockmanager.PutBlockToMap(idx, block.GetBlockData.hint_posi_x, block.GetBlockData.hint_posi_y);
			}
        }
    }

    public IEnumerator TestSendUnityAnalytics()
    {
        Debug.LogError("First");

        // Range(1, 120) gives 1 to 119, and i starts at 1, so count - 1 events are sent; a count
        // of 1 sends none.
        for (int i = 1, count = UnityEngine.Random.Range(1, 120); i < count; i++)
        {
            // Groups i into decades; for example, i = 13 gives 13 / 10 * 10 = 10, so the name is
            // stage_11-20.
            string param_name = string.Format("stage_{0}-{1}", i / 10 * 10 + 1, i / 10 * 10 + 10);

            string str_event = "";
            str_event = str_event + string.Format("{0}_{1}_{2}", "TestClear", MODE_TYPE.CLASSIC.ToString(), 1);
            
            Analytics.CustomEvent(str_event, new Dictionary<string, object>
            {
                { param_name, i },
            });

            Debug.Log((i + 1) + " / " + count);

            // Spaces the events half a second apart in scaled time.
            yield return new WaitForSeconds(0.5f);
        }

        Debug.LogError("Second");

        for (int i = 1, count = UnityEngine.Random.Range(1, 120); i < count; i++)
        {
            string param_name = string.Format("stage_{0}-{1}", i / 10 * 10 + 1, i / 10 * 10 + 10);

            string str_event = "";
            str_event = str_event + string.Format("{0}_{1}_{2}", "TestClear", MODE_TYPE.CLASSIC.ToString(), 2);


            Analytics.CustomEvent(str_event, new Dictionary<string, object>
            {
                { param_name, i },
            });

            Debug.Log((i + 1) + " / " + count);

            yield return new WaitForSeconds(0.5f);
        }

        Debug.LogError("End");
    }

    IEnumerator TestAutoClearGame()
    {
        // WaitForSeconds uses scaled time, so at 3x every wait below lasts about a third as long
        // in real time; for example, 2.5 seconds becomes about 0.83 seconds.
        Time.timeScale = 3f;

        // The three result popups are opened and then closed to get references; the loop later
        // polls their activeSelf to detect when game end reopens them.
        PopupResultClearStage popup_stage = UIManager.Instance.OpenPopup<PopupResultClearStage>();
        PopupResultClearHintStage popup_stage_20 = UIManager.Instance.OpenPopup<PopupResultClearHintStage>();
        PopupResultClearTheme popup_theme = UIManager.Instance.OpenPopup<PopupResultClearTheme>();

        yield return new WaitForSeconds(5f);

        popup_theme.Close();
        popup_stage_20.Close();
        popup_stage.Close();

        yield return new WaitForSeconds(3f);

        StageSaveData[] array_stage_data = DataManager.Instance.stage.m_selected_theme_data.save_data.stages;
        int max_stage_count = array_stage_data.Length;

        // Runs until the selected stage index reaches the number of stages in the selected theme;
        // each pass clears the board, waits for the result popups, and then advances.
        while (DataManager.Instance.stage.m_selected_stage_index != max_stage_count)
        {
            Debug.LogError(DataManager.Instance.stage.m_selected_stage_index + " / " + max_stage_count);
            // 블록을 모두 채운다.
            yield return new WaitForSeconds(2.5f);
            PutAllBlock();

            GameManager.Instance.CheckEndGame();

            // On stages whose index is a multiple of m_hint_stage_gap, the hint-stage popup also
            // appears and must be waited on and closed first.
            if (DataManager.Instance.stage.m_selected_stage_index % TableManager.Instance.m_hint_stage_gap == 0)
            {
                while (popup_stage_20.gameObject.activeSelf == false)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(3f);
                popup_stage_20.Close();
            }

            while (popup_stage.gameObject.activeSelf == false)
            {
                yield return null;
            }

            yield return new WaitForSeconds(2.5f);
            popup_stage.Close();

            // Advances the stage index before restarting, so StartGame loads the next stage.
            DataManager.Instance.stage.SetNextStage();

            GameManager.Instance.CloseGame();
            GameManager.Instance.StartGame();

        }

        // After the loop, the board is filled and checked once more, outside the per-stage popup
        // handling.
        yield return new WaitForSeconds(2.5f);
        PutAllBlock();
        GameManager.Instance.CheckEndGame();

        // Restores normal speed; this line is reached only when the loop above exits.
        Time.timeScale = 1f;
    }
}
