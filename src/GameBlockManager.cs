/*
 * Sets up and drives all the pieces of a stage. SetStageData shuffles the tile sprites, clears the
 * previous stage and places the map and wait roots. It then builds, for every block, a hidden
 * ghost copy under the shadow root and the live block, which starts in the wait area or, for a
 * cleared saved stage, at its solved spot. Pointer events from each GameBlock come back through
 * the CallBack methods, which move the block under the pointer, turn its local position into a
 * column and row, and forward these with the block index to the actions from SetBlockActions. Init
 * must run before any grid math, because it caches the tile gaps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class GameBlockManager : MonoBehaviour
{
    /// <summary>
    /// The hint, shadow, put and drag roots are moved together in MoveBlock, so one grid coordinate
    /// means the same spot in each.
    /// </summary>
    public Transform m_trans_root_hint;
    public Transform m_trans_root_shadow;
    public Transform m_trans_root_put;
    /// <summary>
    /// Parent for the wait area; its position comes from the wait settings, and each waiting block
    /// sits at its wait_posi coordinates under it.
    /// </summary>
    public Transform m_trans_root_wait;
    public Transform m_trans_root_block;

    public Sprite[] m_sprite_block_tiles;

    public TweenPosition m_twp_wait_block;
    public TweenPosition m_twp_put_block;

    /// <summary>
    /// Cached by Init; they stay zero until then, which breaks every grid conversion.
    /// </summary>
    float m_tile_gap_x;
    float m_tile_gap_y;

    /// <summary>
    /// Set by SetStageData; while it is false, all three pointer callbacks return at once.
    /// </summary>
    bool m_is_enable_move_block;

    /// <summary>
    /// These receive the block index, the column and the row.
    /// </summary>
    UnityAction<int, int, int> m_action_select_block;
    UnityAction<int, int, int> m_action_drag_block;
    UnityAction<int, int, int> m_action_end_drag_block;

    Coroutine m_coroutine_twinkle;

    /// <summary>
    /// m_list_blocks and m_list_shadow are filled in the same order from stage_data.blocks, so
    /// ApplicationFocus can pair them by list position.
    /// </summary>
    List<GameBlock> m_list_blocks = new List<GameBlock>();
    List<GameBlock> m_list_shadow = new List<GameBlock>();
    List<GameBlock> m_list_hint = new List<GameBlock>();

    /// <summary>
    /// Shuffled copy of the sprite table, indexed by TableBlock.index so a block, its shadow and
    /// its hint share one sprite.
    /// </summary>
    List<Sprite> m_list_tile_sprite = new List<Sprite>();

    public void Init()
    {
        m_tile_gap_x = Singleton<TableManager>.Instance.m_tile_gap_x;
        m_tile_gap_y = Singleton<TableManager>.Instance.m_tile_gap_y;
    }

    /// <summary>
    /// Both tweens are set to start 800 units left of the roots' current positions and end at them,
    /// so this should run after SetStageData has placed the roots.
    /// </summary>
    public void InitStartEffect()
    {
        Vector3 vec_from_block = m_trans_root_block.localPosition;
        vec_from_block.x -= 800f;
        m_twp_put_block.m_from = vec_from_block;
        m_twp_put_block.m_to = m_trans_root_block.localPosition;

        Vector3 vec_from_wait = m_trans_root_wait.localPosition;
        vec_from_wait.x -= 800f;
        m_twp_wait_block.m_from = vec_from_wait;
        m_twp_wait_block.m_to = m_trans_root_wait.localPosition;

        m_twp_put_block.ResetStart();
        m_twp_wait_block.ResetStart();
    }

    public void ShowStartEffectClearBlock()
    {
        m_twp_put_block.Play();
    }

    public void ShowStartEffect()
    {
        m_twp_wait_block.Play();
    }

    /// <summary>
    /// Moving the block to the last place among its siblings draws it above the others during the
    /// effect.
    /// </summary>
    public void ShowGameEndBlockEffect(int block_index)
    {
        GameBlock gameBlock = GetBlockByIndex(block_index);
        gameBlock.transform.SetAsLastSibling();
        gameBlock.EndEffectAction();
    }

    public void SetBlockStage(int block_index, BLOCK_STATE block_state)
    {
        GameBlock gameBlock = GetBlockByIndex(block_index);
        gameBlock.BlockState = block_state;
    }

    /// <summary>
    /// Any running sequence is stopped first so two never overlap; turning the effect off clears
    /// the twinkle on every block.
    /// </summary>
    public void SetActiveTwinkleAnmation(bool isActive)
    {
        if (m_coroutine_twinkle != null)
        {
            StopCoroutine(m_coroutine_twinkle);
        }
        m_coroutine_twinkle = null;

        if (isActive)
        {
            m_coroutine_twinkle = StartCoroutine(PlayTwinkleAnimation());
        }
        else
        {
            for (int i = 0, nLength = m_list_blocks.Count; i < nLength; ++i)
            {
                m_list_blocks[i].SetActiveTwinkle(false);
            }
        }
    }

    /// <summary>
    /// Blocks already on the map twinkle first and the rest follow 0.2 seconds later; the effect is
    /// not turned off here.
    /// </summary>
    IEnumerator PlayTwinkleAnimation()
    {
        for (int i = 0, nLength = m_list_blocks.Count; i < nLength; ++i)
        {
            if (m_list_blocks[i].BlockState == BLOCK_STATE.PUT_MAP)
            {
                m_list_blocks[i].SetActiveTwinkle(true);
            }
        }

        yield return new WaitForSeconds(0.2f);

        for (int i = 0, nLength = m_list_blocks.Count; i < nLength; ++i)
        {
            if (m_list_blocks[i].BlockState != BLOCK_STATE.PUT_MAP)
            {
                m_list_blocks[i].SetActiveTwinkle(true);
            }
        }
    }

    /// <summary>
    /// A block still in state NONE when focus returns is sent back to the wait area with an
    /// animation, and its ghost is hidden. Block and shadow are paired by their shared list
    /// position.
    /// </summary>
    public void ApplicationFocus()
    {
        for (int i = 0, nLength = m_list_blocks.Count; i < nLength; ++i)
        {
            if (m_list_blocks[i].BlockState == BLOCK_STATE.NONE)
            {
                ResetWaitPoision(m_list_blocks[i]);
                HideShadowBlock(m_list_shadow[i]);
            }
        }
    }

    public void SetBlockActions(UnityAction<int, int, int> action_select_block, UnityAction<int, int, int> action_drag_block, UnityAction<int, int, int> action_end_drag_block)
    {
        m_action_select_block = action_select_block;
        m_action_drag_block = action_drag_block;
        m_action_end_drag_block = action_end_drag_block;
    }

    /// <summary>
    /// A cleared normal stage loaded with clear data is shown solved and locked. Every other case
    /// starts with all pieces waiting and movable.
    /// </summary>
    public void SetStageData(TableStage stage_data, StageSaveData saved_data)
    {
        // Only a normal game that loads clear data can lock the blocks, and only when the saved
        // stage is cleared.
        if (Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL && Singleton<DataManager>.Instance.isLoadClearData)
        {
            SetEnableMoveBlock(!saved_data.isClear);
        }
        else
        {
            SetEnableMoveBlock(true);
        }

        // Must come before any block is made, since blocks read their sprite from this list.
        SetSpriteList(stage_data.blocks.Length);

        // CreateShadowBlocks and the loop below append to the lists, so the old blocks must be
        // gone first.
        RemoveBlocks();
        MoveBlock(stage_data.isEvenMap, stage_data.isEvenWaitBlock);
        CreateShadowBlocks(stage_data);

        for (int i = 0, nLength = stage_data.blocks.Length; i < nLength; ++i)
        {
            TableBlock block_data = stage_data.blocks[i];

            GameBlock game_block = MonoSingleTon<BlockTileManager>.Instance.PopBlock();
            game_block.SetBlockData(block_data, m_list_tile_sprite[block_data.index]);
            game_block.SetPointerActions(CallBackSelectBlock, CallBackDragBlock, CallBackEndDragBlock);
            game_block.SetActiveShadow(false);

            if (saved_data.isClear && Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL && Singleton<DataManager>.Instance.isLoadClearData)
            {
                float posi_x = 0f;
                float posi_y = 0f;

                // A negative hint x means the block has no solved spot, so it goes back to the
                // wait area.
                if (block_data.hint_posi_x < 0)
                {
                    ResetWaitPoision(game_block, true);
                }
                else
                {
                    posi_x = m_tile_gap_x * block_data.hint_posi_x;
                    posi_y = m_tile_gap_y * block_data.hint_posi_y + (block_data.hint_posi_x % 2 == 0 ? 0 : (m_tile_gap_y / 2f));

                    // Solved blocks go straight under the put root in state PUT_MAP and skip the
                    // wait area.
                    game_block.transform.SetParent(m_trans_root_put);
                    game_block.transform.localPosition = new Vector3(posi_x, posi_y, 0f);
                    game_block.transform.localScale = Vector3.one;
                    game_block.BlockState = BLOCK_STATE.PUT_MAP;
                }
            }
            else
            {
                ResetWaitPoision(game_block, true);
            }

            m_list_blocks.Add(game_block);
        }
    }

    /// <summary>
    /// Draws the indices 0 to count-1 in random order without repeats; for a count of 3 the result
    /// might be sprites 2, 0, 1. count must not exceed the sprite table length, and block indices
    /// must be below count.
    /// </summary>
    void SetSpriteList(int count)
    {
        m_list_tile_sprite.Clear();

        List<int> list_temp = new List<int>();

        for (int i = 0; i < count; ++i)
        {
            list_temp.Add(i);
        }

        while (list_temp.Count > 0)
        {
            int list_index = Random.Range(0, list_temp.Count);
            int index = list_temp[list_index];

            list_temp.Remove(index);
            m_list_tile_sprite.Add(m_sprite_block_tiles[index]);
        }
    }

    /// <summary>
    /// Shadows get no dark underlay, start hidden and use a half-transparent white so they read as
    /// a preview of where the block would land.
    /// </summary>
    void CreateShadowBlocks(TableStage stage_data)
    {
        for (int i = 0, nLength = stage_data.blocks.Length; i < nLength; ++i)
        {
            TableBlock block_data = stage_data.blocks[i];

            GameBlock shadow_block = MonoSingleTon<BlockTileManager>.Instance.PopBlock();

            shadow_block.SetBlockData(block_data, m_list_tile_sprite[block_data.index], false);
            shadow_block.SetActiveShadow(false);
            shadow_block.transform.SetParent(m_trans_root_shadow);
            shadow_block.transform.localScale = Vector3.one;
            shadow_block.gameObject.SetActive(false);
            shadow_block.ChangeColor(new Color(1f, 1f, 1f, 0.5f));

            m_list_shadow.Add(shadow_block);
        }
    }

    /// <summary>
    /// Even and odd maps use different origins from TableManager; all four map roots take the same
    /// one.
    /// </summary>
    void MoveBlock(bool isEvenMap, bool isEvenWaitBlock)
    {
        if (isEvenMap)
        {
            m_trans_root_shadow.localPosition = new Vector3(Singleton<TableManager>.Instance.m_even_map_x, Singleton<TableManager>.Instance.m_even_map_y, 0f);
            m_trans_root_hint.localPosition = new Vector3(Singleton<TableManager>.Instance.m_even_map_x, Singleton<TableManager>.Instance.m_even_map_y, 0f);
            m_trans_root_block.localPosition = new Vector3(Singleton<TableManager>.Instance.m_even_map_x, Singleton<TableManager>.Instance.m_even_map_y, 0f);
            m_trans_root_put.localPosition = new Vector3(Singleton<TableManager>.Instance.m_even_map_x, Singleton<TableManager>.Instance.m_even_map_y, 0f);
        }
        else
        {
            m_trans_root_shadow.localPosition = new Vector3(Singleton<TableManager>.Instance.m_odd_map_x, Singleton<TableManager>.Instance.m_odd_map_y, 0f);
            m_trans_root_hint.localPosition = new Vector3(Singleton<TableManager>.Instance.m_odd_map_x, Singleton<TableManager>.Instance.m_odd_map_y, 0f);
            m_trans_root_block.localPosition = new Vector3(Singleton<TableManager>.Instance.m_odd_map_x, Singleton<TableManager>.Instance.m_odd_map_y, 0f);
            m_trans_root_put.localPosition = new Vector3(Singleton<TableManager>.Instance.m_odd_map_x, Singleton<TableManager>.Instance.m_odd_map_y, 0f);
        }

        if (isEvenWaitBlock)
        {
            m_trans_root_wait.localPosition = new Vector3(Singleton<TableManager>.Instance.m_even_wait_block_x, Singleton<TableManager>.Instance.m_even_wait_block_y, 0f);
        }
        else
        {
            m_trans_root_wait.localPosition = new Vector3(Singleton<TableManager>.Instance.m_odd_wait_block_x, Singleton<TableManager>.Instance.m_even_wait_block_y, 0f);
        }
    }

    /// <summary>
    /// Each loop takes the first entry until the list is empty, releasing the tiles before the
    /// block goes back through PushBlock. Blocks and shadows also lose their pointer actions, so a
    /// reused object cannot call into this stage.
    /// </summary>
    public void RemoveBlocks()
    {
        //Remove Blocks
        while (m_list_blocks.Count > 0)
        {
            GameBlock gameBlock = m_list_blocks[0];
            gameBlock.RemoveTiles();
            gameBlock.SetPointerActions(null, null, null);

            MonoSingleTon<BlockTileManager>.Instance.PushBlock(gameBlock);
            m_list_blocks.Remove(gameBlock);
        }

        //Remove Shadow
        while (m_list_shadow.Count > 0)
        {
            GameBlock gameBlock = m_list_shadow[0];
            gameBlock.RemoveTiles();
            gameBlock.SetPointerActions(null, null, null);

            MonoSingleTon<BlockTileManager>.Instance.PushBlock(gameBlock);
            m_list_shadow.Remove(gameBlock);
        }

        //Remove Hint
        while (m_list_hint.Count > 0)
        {
            GameBlock gameBlock = m_list_hint[0];
            gameBlock.RemoveTiles();

            MonoSingleTon<BlockTileManager>.Instance.PushBlock(gameBlock);
            m_list_hint.Remove(gameBlock);
        }
    }

    /// <summary>
    /// Converts grid to local coordinates, with odd columns raised half a row: with gaps of 50 and
    /// 60, cell (3,2) becomes (150, 150). The block's state is left unchanged.
    /// </summary>
    public void PutBlockToMap(int index, int posi_x, int posi_y)
    {
        GameBlock gameBlock = GetBlockByIndex(index);

        float x = m_tile_gap_x * posi_x;
        float y = m_tile_gap_y * posi_y + (posi_x % 2 == 0 ? 0 : (m_tile_gap_y / 2f));

        gameBlock.transform.SetParent(m_trans_root_put);
        gameBlock.transform.localPosition = new Vector3(x, y, 0f);
        gameBlock.transform.localScale = Vector3.one;
    }

    public void ResetWaitPoision(int blockIndex, bool isImmediately = false)
    {
        GameBlock gameBlock = GetBlockByIndex(blockIndex);

        ResetWaitPoision(gameBlock, isImmediately);
    }

    /// <summary>
    /// RESET_BLOCK makes select and drag ignore the block while it travels. The state becomes
    /// PUT_WAIT once the block arrives, either at once or after MoveBlock finishes.
    /// </summary>
    void ResetWaitPoision(GameBlock block, bool isImmediately = false)
    {
        block.BlockState = BLOCK_STATE.RESET_BLOCK;
        block.SetActiveTileBack(false);

        block.transform.SetParent(m_trans_root_wait);

        float posi_x = block.GetBlockData.wait_posi_x * Singleton<TableManager>.Instance.m_tile_gap_x;
        float posi_y = Singleton<TableManager>.Instance.m_tile_gap_y * block.GetBlockData.wait_posi_y + (block.GetBlockData.wait_posi_x % 2 == 0 ? 0 : Singleton<TableManager>.Instance.m_tile_gap_y / 2);

        if (isImmediately)
        {
            block.transform.localScale = Vector3.one;
            block.transform.localPosition = new Vector3(posi_x, posi_y, 0f);

            block.SetActiveShadow(true);
            block.BlockState = BLOCK_STATE.PUT_WAIT;
        }
        else
        {
            StartCoroutine(MoveBlock(block, new Vector3(posi_x, posi_y, 0f)));
        }
    }

    /// <summary>
    /// time grows ten times faster than real time, so the move takes about a tenth of a second.
    /// Because time can pass 1, the final position and scale are set exactly after the loop.
    /// </summary>
    IEnumerator MoveBlock(GameBlock block, Vector3 vec_target)
    {
        Transform trans_target = block.transform;

        float time = 0;
        Vector3 vec_from_posi = trans_target.localPosition;
        Vector3 vec_from_scale = trans_target.localScale;

        while (time < 1f)
        {
            time += Time.deltaTime * 10f;

            trans_target.localPosition = Vector3.Lerp(vec_from_posi, vec_target, time);
            trans_target.localScale = Vector3.Lerp(vec_from_scale, Vector3.one, time);

            yield return null;
        }

        block.SetActiveShadow(true);
        trans_target.localScale = Vector3.one;
        trans_target.localPosition = vec_target;

        block.BlockState = BLOCK_STATE.PUT_WAIT;
    }

    public void SetEnableMoveBlock(bool isEnable)
    {
        m_is_enable_move_block = isEnable;
    }

    /// <summary>
    /// Sends every block back to the wait area with an animation, whatever its state.
    /// </summary>
    public void ReSetAllBlocks()
    {
        for (int i = 0, nLength = m_list_blocks.Count; i < nLength; ++i)
        {
            ResetWaitPoision(m_list_blocks[i]);
        }
    }

    /// <summary>
    /// Each call adds a new pulsing copy placed at the block's hint cell; the copies stay until
    /// RemoveBlocks.
    /// </summary>
    public void ShowHintBlock(int block_index)
    {
        GameBlock findBlock = GetBlockByIndex(block_index);

        GameBlock hint_block = MonoSingleTon<BlockTileManager>.Instance.PopBlock();
        hint_block.SetBlockData(findBlock.GetBlockData, m_list_tile_sprite[findBlock.GetBlockData.index], false);
        hint_block.transform.SetParent(m_trans_root_hint);
        hint_block.transform.localScale = Vector3.one;
        hint_block.StartHintAlpha();

        float posi_x = m_tile_gap_x * findBlock.GetBlockData.hint_posi_x;
        float posi_y = m_tile_gap_y * findBlock.GetBlockData.hint_posi_y + (findBlock.GetBlockData.hint_posi_x % 2 == 0 ? 0 : (m_tile_gap_y / 2f));

        hint_block.transform.localPosition = new Vector3(posi_x, posi_y, 0f);

        m_list_hint.Add(hint_block);
    }

    /// <summary>
    /// Uses the same grid formula as PutBlockToMap, under the shadow root, which shares the put
    /// root's origin.
    /// </summary>
    public void ShowShadowBlock(int block_index, int posi_x, int posi_y)
    {
        GameBlock shadow_block = GetShadowByIndex(block_index);
        shadow_block.gameObject.SetActive(true);

        float x = m_tile_gap_x * posi_x;
        float y = m_tile_gap_y * posi_y + (posi_x % 2 == 0 ? 0 : (m_tile_gap_y / 2f));

        shadow_block.transform.localPosition = new Vector3(x, y, 0f);
    }

    public void HideShadowBlock(int block_index)
    {
        GameBlock shadow_block = GetShadowByIndex(block_index);

        HideShadowBlock(shadow_block);
    }

    void HideShadowBlock(GameBlock shadow_block)
    {
        shadow_block.gameObject.SetActive(false);
    }

    /// <summary>
    /// Any block still in state NONE is reported to GameManager as a failed placement.
    /// </summary>
    public void CheckAnySelectedBlock()
    {
        for (int i = 0, nLength = m_list_blocks.Count; i < nLength; ++i)
        {
            if (m_list_blocks[i].BlockState == BLOCK_STATE.NONE)
            {
                MonoSingleTon<GameManager>.Instance.PutFailedBlock(m_list_blocks[i].GetBlockData.index);
            }
        }
    }

    /// <summary>
    /// Linear search by block index. It returns null if nothing matches, and callers use the result
    /// without a check, so the index must exist.
    /// </summary>
    GameBlock GetShadowByIndex(int index)
    {
        GameBlock block = null;
        for (int i = 0, nLength = m_list_shadow.Count; i < nLength; ++i)
        {
            if (m_list_shadow[i].GetBlockData.index == index)
            {
                block = m_list_shadow[i];
                break;
            }
        }

        return block;
    }

    public GameBlock GetBlockByIndex(int index)
    {
        GameBlock block = null;
        for (int i = 0, nLength = m_list_blocks.Count; i < nLength; ++i)
        {
            if (m_list_blocks[i].GetBlockData.index == index)
            {
                block = m_list_blocks[i];
                break;
            }
        }

        return block;
    }

    /// <summary>
    /// Blocks on their way back to the wait area cannot be picked up.
    /// </summary>
    void CallBackSelectBlock(GameBlock block, Vector3 vec_position, Vector3 vec_center)
    {
        if (!m_is_enable_move_block)
        {
            return;
        }

        if (block.BlockState == BLOCK_STATE.RESET_BLOCK)
        {
            return;
        }
        block.SetActiveShadow(false);
        block.SetActiveTileBack(true);
        // Moving the block under the drag root and to the last sibling place draws the held block
        // above all others.
        block.transform.SetParent(m_trans_root_block);
        block.transform.SetAsLastSibling();
        block.transform.localScale = Vector3.one;

        // The block is first put at the pointer, then raised by its center offset and 150 units so
        // it sits above the finger.
        GetWorldToLocalPotion(block.transform, vec_position);
        SetSelectBlockPosition(block.transform, vec_center);

        Vector3 vec_local = block.transform.localPosition;
        // This reverses the placement formula. Local (148, 152) with gaps of 50 and 60 gives
        // column 3, which is odd, so the row is round((152 - 30) / 60) = 2.
        int x = Mathf.RoundToInt(vec_local.x / m_tile_gap_x);
        int y = Mathf.RoundToInt((vec_local.y - (x % 2 == 0 ? 0 : m_tile_gap_y / 2f)) / m_tile_gap_y);

        if (m_action_select_block != null)
        {
            m_action_select_block(block.GetBlockData.index, x, y);
        }
    }

    void CallBackDragBlock(GameBlock block, Vector3 vec_position, Vector3 vec_center)
    {
        if (!m_is_enable_move_block)
        {
            return;
        }

        if (block.BlockState == BLOCK_STATE.RESET_BLOCK)
        {
            return;
        }

        // While the state is not NONE, every drag event repeats the whole select step, including
        // the select action.
        if (block.BlockState != BLOCK_STATE.NONE)
        {
            CallBackSelectBlock(block, vec_position, vec_center);
        }

        GetWorldToLocalPotion(block.transform, vec_position);
        SetSelectBlockPosition(block.transform, vec_center);

        Vector3 vec_local = block.transform.localPosition;
        int x = Mathf.RoundToInt(vec_local.x / m_tile_gap_x);
        int y = Mathf.RoundToInt((vec_local.y - (x % 2 == 0 ? 0 : m_tile_gap_y / 2f)) / m_tile_gap_y);

        if (m_action_drag_block != null)
        {
            m_action_drag_block(block.GetBlockData.index, x, y);
        }
    }

    /// <summary>
    /// Pointer up still moves the block to the pointer and reports its cell, so the receiver
    /// decides where the block ends up; the tile backs are hidden first.
    /// </summary>
    void CallBackEndDragBlock(GameBlock block, Vector3 vec_position, Vector3 vec_center)
    {
        if (!m_is_enable_move_block)
        {
            return;
        }

        block.SetActiveTileBack(false);

        GetWorldToLocalPotion(block.transform, vec_position);
        SetSelectBlockPosition(block.transform, vec_center);

        Vector3 vec_local = block.transform.localPosition;
        int x = Mathf.RoundToInt(vec_local.x / m_tile_gap_x);
        int y = Mathf.RoundToInt((vec_local.y - (x % 2 == 0 ? 0 : m_tile_gap_y / 2f)) / m_tile_gap_y);

        if (m_action_end_drag_block != null)
        {
            m_action_end_drag_block(block.GetBlockData.index, x, y);
        }
    }

    /// <summary>
    /// Adds the block's center offset, plus 150 units up, to its current local position.
    /// </summary>
    void SetSelectBlockPosition(Transform target, Vector3 vec_center)
    {
        Vector3 vec_local = target.localPosition;
        vec_local += vec_center;
        vec_local.y += 150f;

        target.localPosition = vec_local;
    }

    /// <summary>
    /// Moves the transform itself to the world point, then zeroes the local z so the block stays on
    /// its parent's plane; the result is also returned.
    /// </summary>
    Vector3 GetWorldToLocalPotion(Transform target, Vector3 world_position)
    {
        target.position = world_position;
        Vector3 vecStored = target.localPosition;
        vecStored.z = 0f;
        target.localPosition = vecStored;

        return vecStored;
    }
}
