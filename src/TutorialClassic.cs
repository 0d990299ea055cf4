/*
 * Runs a scripted tutorial that guides the player to place block 0 and then block 1, each onto one
 * fixed cell. It reparents itself under Canvas/Tutorial and fades in the how-to-play image, then
 * shows a hint block and a hand pointer for the current step. Pointer callbacks from the two
 * GameBlocks are ignored unless they belong to the current step. The rest are converted to
 * hex-grid cells and forwarded to the GameManager's hexamanager and blockmanager. When the game
 * state reaches END_EFFECT or END, it records the finished stage in PlayerPrefs and destroys
 * itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialClassic : MonoBehaviour {
    /// <summary>
    /// PlayerPrefs keys set to 1 when the tutorial for stage index 1 or 2 finishes.
    /// </summary>
    public const string TUTORIAL_CLASSIC_FIRST = "TUTORIAL_CLASSIC_FIRST";
    public const string TUTORIAL_CLASSIC_SECOND = "TUTORIAL_CLASSIC_SECOND";


    public Image m_img_howtoplay;
    public Transform m_trans_root_block;
    public GameObject[] obj_hands;

    GameBlock[] blocks;

    /// <summary>
    /// Current step: the block index (0 or 1) to place next, which also indexes obj_hands.
    /// </summary>
    int current_index;
    /// <summary>
    /// Last cell seen while dragging. -1 means none, so the next drag event always re-evaluates.
    /// </summary>
    int current_x;
    int current_y;

    /// <summary>
    /// Seconds since a key or mouse button was last held. After 3 the hand pointer comes back.
    /// </summary>
    float m_time_any_input;
    bool m_isShowHand;


    IEnumerator Start()
    {
        // OnDestroy undoes both the tutorial flag and this listener.
        Singleton<DataManager>.Instance.m_is_tutorial = true;
        Singleton<DataManager>.Instance.m_event_change_game_state.AddListener(ChangeGameState);

        // Requires a Canvas/Tutorial object in the scene. The local position and scale are reset
        // after reparenting.
        GameObject obj_root = GameObject.Find("Canvas/Tutorial");
        transform.SetParent(obj_root.transform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        current_index = 0;

        blocks = new GameBlock[2];

        blocks[0] = MonoSingleTon<GameManager>.Instance.blockmanager.GetBlockByIndex(0);
        blocks[1] = MonoSingleTon<GameManager>.Instance.blockmanager.GetBlockByIndex(1);

        blocks[0].SetPointerActions(CallBackSelectBlock, CallBackDragBlock, CallBackEndDragBlock);
        blocks[1].SetPointerActions(CallBackSelectBlock, CallBackDragBlock, CallBackEndDragBlock);

        m_trans_root_block.localPosition = MonoSingleTon<GameManager>.Instance.blockmanager.m_trans_root_block.localPosition;

        float fade_time = 0f;

        // Fades the image alpha from 0 to 1 over about one second; Lerp clamps it at 1.
        while( fade_time < 1f)
        {
            fade_time += Time.deltaTime;
            m_img_howtoplay.color = new Color(1, 1, 1, Mathf.Lerp(0f, 1f, fade_time));
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        MonoSingleTon<GameManager>.Instance.blockmanager.ShowHintBlock(current_index);
        ActiveHandAnimation(current_index, true);
       

    }

    void OnDestroy()
    {
        Singleton<DataManager>.Instance.m_is_tutorial = false;
        Singleton<DataManager>.Instance.m_event_change_game_state.RemoveListener(ChangeGameState);
    }



    private void CallBackSelectBlock(GameBlock block, Vector3 vec_position, Vector3 vec_center)
    {
        // 맞지 않는 블럭이었으면 패스
        if (block.GetBlockData.index != current_index)
        {
            return;
        }


        block.SetActiveShadow(false);
        block.SetActiveTileBack(true);

        // Moving the block under the tutorial root as the last sibling draws it above the other
        // children there.
        block.transform.SetParent(m_trans_root_block);
        block.transform.SetAsLastSibling();
        block.transform.localScale = Vector3.one;

        // The block is first put at the pointer's world position, then shifted by vec_center and
        // raised 150 units. That final local position becomes the grid cell.
        GetWorldToLocalPotion(block.transform, vec_position);
        SetSelectBlockPosition(block.transform, vec_center);

        Vector3 posi = block.transform.localPosition;
        // Hex conversion: columns are m_tile_gap_x apart, and odd columns sit half a row higher.
        // With gaps 100 and 80, local (300, 200) gives x 3, which is odd, so y = round((200 - 40)
        // / 80) = 2.
        int posi_x = Mathf.RoundToInt(posi.x / Singleton<TableManager>.Instance.m_tile_gap_x);
        int posi_y = Mathf.RoundToInt((posi.y - (posi_x % 2 == 0 ? 0f : Singleton<TableManager>.Instance.m_tile_gap_y / 2f)) / Singleton<TableManager>.Instance.m_tile_gap_y);

        CallBackSelectBlock(block.GetBlockData.index, posi_x, posi_y);
    }

    private void CallBackDragBlock(GameBlock block, Vector3 vec_position, Vector3 vec_center)
    {
        // 맞지 않는 블럭이었으면 패스
        if (block.GetBlockData.index != current_index)
        {
            return;
        }
        //** 드래그 이벤트 로직 시작
        GetWorldToLocalPotion(block.transform, vec_position);

        SetSelectBlockPosition(block.transform, vec_center);

        Vector3 posi = block.transform.localPosition;
        int posi_x = Mathf.RoundToInt(posi.x / Singleton<TableManager>.Instance.m_tile_gap_x);
        int posi_y = Mathf.RoundToInt((posi.y - (posi_x % 2 == 0 ? 0f : Singleton<TableManager>.Instance.m_tile_gap_y / 2f)) / Singleton<TableManager>.Instance.m_tile_gap_y);

        CallBackDragBlock(block.GetBlockData.index, posi_x, posi_y);
    }

    private void CallBackEndDragBlock(GameBlock block, Vector3 vec_position, Vector3 vec_center)
    {
        // 맞지 않는 블럭이었으면 패스
        if (block.GetBlockData.index != current_index)
        {
            return;
        }
        // Tile back turns off as soon as the drag ends, whether or not the drop succeeds.
        block.SetActiveTileBack(false);

        GetWorldToLocalPotion(block.transform, vec_position);

        SetSelectBlockPosition(block.transform, vec_center);

        Vector3 posi = block.transform.localPosition;
        int posi_x = Mathf.RoundToInt(posi.x / Singleton<TableManager>.Instance.m_tile_gap_x);
        int posi_y = Mathf.RoundToInt((posi.y - (posi_x % 2 == 0 ? 0f : Singleton<TableManager>.Instance.m_tile_gap_y / 2f)) / Singleton<TableManager>.Instance.m_tile_gap_y);


        CallBackEndDragBlock(block.GetBlockData.index, posi_x, posi_y);
    }


    void SetSelectBlockPosition(Transform target, Vector3 vec_center)
    {
        // UI 캔버스 중심좌표를 기준으로 한 터치 정중 앙 좌표 
        Vector3 posi = target.localPosition;
        posi += vec_center;
        // 터치 영역 가려져서  손가락 버퍼 얼마로 할지 
        posi.y += 150f;
        target.localPosition = posi;
    }

    /// <summary>
    /// Callers here ignore the return value and use only the effect on target: its world position
    /// is set, then its local z is flattened to 0.
    /// </summary>
    Vector3 GetWorldToLocalPotion(Transform target, Vector3 world_position)
    {
        target.position = world_position;
        Vector3 posi = target.localPosition;
        posi.z = 0;
        target.localPosition = posi;

        return posi;
    }

    void CallBackSelectBlock(int block_index, int posi_x, int posi_y)
    {

        SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.BLOCK_SELECT);
        MonoSingleTon<GameManager>.Instance.hexamanager.SelectBlock(block_index, posi_x, posi_y);
        MonoSingleTon<GameManager>.Instance.hexamanager.ChangeBlockState(block_index, BLOCK_STATE.SELECTED);

        current_x = -1;
        current_y = -1;
    }

    void CallBackDragBlock(int block_index, int posi_x, int posi_y)
    {
        // Skips work while the pointer stays in the same cell, so the shadow refreshes only on
        // cell changes.
        if (current_x == posi_x && current_y == posi_y)
        {
            return;
        }

        current_x = posi_x;
        current_y = posi_y;




        // Outside the TableManager map bounds, the shadow is hidden without consulting
        // isEnableBlock.
        if (posi_x < 0 || posi_y < 0 || posi_x >= Singleton<TableManager>.Instance.m_map_max_x || posi_y >= Singleton<TableManager>.Instance.m_map_max_y)
        {
            MonoSingleTon<GameManager>.Instance.blockmanager.HideShadowBlock(block_index);
            return;
        }
        // Only the step's one target cell is valid, so the shadow appears there and nowhere else.
        if (isEnableBlock(block_index, posi_x, posi_y))
        {
            MonoSingleTon<GameManager>.Instance.blockmanager.ShowShadowBlock(block_index, posi_x, posi_y);
        }
        else
        {
            MonoSingleTon<GameManager>.Instance.blockmanager.HideShadowBlock(block_index);
        }
    }

    void CallBackEndDragBlock(int block_index, int posi_x, int posi_y)
    {
        MonoSingleTon<GameManager>.Instance.blockmanager.HideShadowBlock(block_index);
        if (isEnableBlock(block_index, posi_x, posi_y))
        {
            SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.BLOCK_PUT_MAP);
            MonoSingleTon<GameManager>.Instance.hexamanager.PutBlockToMap(block_index, posi_x, posi_y);
            MonoSingleTon<GameManager>.Instance.hexamanager.ChangeBlockState(block_index, BLOCK_STATE.PUT_MAP);
            MonoSingleTon<GameManager>.Instance.blockmanager.SetBlockStage(block_index, BLOCK_STATE.PUT_MAP);
            MonoSingleTon<GameManager>.Instance.blockmanager.PutBlockToMap(block_index, posi_x, posi_y);

            // The hand for the finished step is hidden before current_index advances. CheckEndGame
            // may then change the game state, and ChangeGameState is called directly to show the
            // next step or finish.
            ActiveHandAnimation(current_index, false);
            current_index++;

            MonoSingleTon<GameManager>.Instance.CheckEndGame();
            ChangeGameState();

        }
        else
        {
            SoundManager.Instance.PlayEffectSound(SoundManager.SOUND_EFFECT_TYPE.BLOCK_PUT_FAIL);
            // A failed drop returns the block to waiting in both managers and keeps the same step.
            MonoSingleTon<GameManager>.Instance.hexamanager.PuBlockToWait(block_index);
            MonoSingleTon<GameManager>.Instance.hexamanager.ChangeBlockState(block_index, BLOCK_STATE.PUT_WAIT);
            MonoSingleTon<GameManager>.Instance.blockmanager.SetBlockStage(block_index, BLOCK_STATE.PUT_WAIT);
            MonoSingleTon<GameManager>.Instance.blockmanager.ResetWaitPoision(block_index, false);

        }
    
        
        current_x = -1;
        current_y = -1;
    }

    void ChangeGameState()
    {
        // Ends only on END_EFFECT or END. Any other state re-shows the hint and hand for
        // current_index.
        if(Singleton<DataManager>.Instance.m_game_state == GAME_STATE.END_EFFECT || Singleton<DataManager>.Instance.m_game_state == GAME_STATE.END)
        {
            // Only stage indexes 1 and 2 set a completion flag; other stages are destroyed without
            // one.
            if(Singleton<DataManager>.Instance.stage.m_selected_stage_index == 1)
            {
                PlayerPrefs.SetInt(TUTORIAL_CLASSIC_FIRST, 1);
            }else if(Singleton<DataManager>.Instance.stage.m_selected_stage_index == 2)
            {
                PlayerPrefs.SetInt(TUTORIAL_CLASSIC_SECOND, 1);
            }
            Destroy(gameObject);
        }else
        {
            ActiveHandAnimation(current_index, true);
            MonoSingleTon<GameManager>.Instance.blockmanager.ShowHintBlock(current_index);
        }
    }

    bool isEnableBlock(int index, int posi_x, int posi_y)
    {
        // Stage index 1 wants block 0 at (1,3) and block 1 at (5,2). Any other stage wants (2,1)
        // and (3,1). Other block indexes are never valid.
        switch (index)
        {
            case 0:
                if(Singleton<DataManager>.Instance.stage.m_selected_stage_index == 1)
                {
                    return posi_x == 1 && posi_y == 3;
                }else
                {
                    return posi_x == 2 && posi_y == 1;
                }
                
            case 1:
                if (Singleton<DataManager>.Instance.stage.m_selected_stage_index == 1)
                {
                    return posi_x == 5 && posi_y == 2;
                }else
                {
                    return posi_x == 3 && posi_y == 1;
                }
            default:
                return false;
        }
    }

    void Update()
    {
        // Any held key or mouse button hides the hand and resets the idle timer on every frame it
        // is held.
        if (Input.anyKey)
        {
            m_time_any_input = 0;
            ActiveHandAnimation(current_index, false);
        }
        CheckShowHandAniTime();
    }

    void CheckShowHandAniTime()
    {
        // Once past 3 seconds idle, the hand is re-activated on every frame until input resets the
        // timer.
        m_time_any_input += Time.deltaTime;
        if(m_time_any_input > 3f)
        {
            ActiveHandAnimation(current_index, true);
        }

    }

    void ActiveHandAnimation(int index, bool isShow)
    {
        obj_hands[index].SetActive(isShow);
    }
}
