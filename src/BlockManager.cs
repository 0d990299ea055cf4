/*
 * Tracks the runtime state of a stage's blocks. SetTableData builds one waiting BlockData per
 * table block, then restores saved placements when clear data is loaded in normal mode. The other
 * methods find blocks by their table index with a linear search and update their state or
 * position. GetClearBlocksInfo collects the blocks that are on the map, and ShowHintBlockIndex
 * hands out hint blocks one at a time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a block's table row with its changeable state and its current position.
/// </summary>
public class BlockData
{
    public int m_put_posi_x;
    public int m_put_posi_y;
    public BLOCK_STATE state;
    public TableBlock table_data;

    public BlockData()
    {

    }

    public BlockData(BLOCK_STATE state, TableBlock table_data)
    {
        this.state = state;
        this.table_data = table_data;
    }
}

public class BlockManager
{
    private List<BlockData> m_list_blocks = new List<BlockData>();

    /// <summary>
    /// Stores list positions, not table indices, of hints already given; it is cleared only by
    /// SetTableData.
    /// </summary>
    private List<int> m_list_show_hint = new List<int>();

    public List<BlockData> getListBlock
    {
        get { return m_list_blocks; }
    }

    public void Init()
    {

    }

    public void SetTableData(TableStage stage_data, StageSaveData saved_data)
    {
        m_list_show_hint.Clear();
        m_list_blocks.Clear();
        for (int i = 0, iMax = stage_data.blocks.Length; i < iMax; ++i)
        {
            var block_data = new BlockData(BLOCK_STATE.PUT_WAIT, stage_data.blocks[i]);
            m_list_blocks.Add(block_data);
        }

        // Saved placements apply only when the save is marked clear, the game type is NORMAL and
        // DataManager asks to load clear data. Otherwise every block stays PUT_WAIT.
        if (saved_data.isClear && Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL && Singleton<DataManager>.Instance.isLoadClearData)
        {
            for (int i = 0, iMax = saved_data.list_clear_blocks.Count; i < iMax; ++i)
            {
                var block_data = GetBlockDataByIndex(saved_data.list_clear_blocks[i].index);
                block_data.state = BLOCK_STATE.PUT_MAP;
                block_data.m_put_posi_x = saved_data.list_clear_blocks[i].x;
                block_data.m_put_posi_y = saved_data.list_clear_blocks[i].y;
            }
        }     
    }

    public void ChangeBlockState(int index, BLOCK_STATE state)
    {
        var data = GetBlockDataByIndex(index);
        data.state = state;
    }

    /// <summary>
    /// Returns the first block whose table_data.index matches, or null when none matches.
    /// </summary>
    public BlockData GetBlockDataByIndex(int index)
    {
        BlockData data = null;
        for (int i = 0, iMax = m_list_blocks.Count; i < iMax; ++i)
        {
            if(m_list_blocks[i].table_data.index == index)
            {
                data = m_list_blocks[i];
                break;
            }
        }

        return data;
    }

    /// <summary>
    /// Records only the position; the state is changed separately through ChangeBlockState.
    /// </summary>
    public void PutBlockToMap(int index, int posi_x, int posi_y)
    {
        var block_data = GetBlockDataByIndex(index);
        block_data.m_put_posi_x = posi_x;
        block_data.m_put_posi_y = posi_y;
    }

    public void PuBlockToWait(int index)
    {
        var block_data = GetBlockDataByIndex(index);
        PuBlockToWait(block_data);
    }

    private void PuBlockToWait(BlockData block)
    {
        // Resets the block to its waiting position from the table; its state is left unchanged.
        block.m_put_posi_x = block.table_data.wait_posi_x;
        block.m_put_posi_y = block.table_data.wait_posi_y;
    }

    public List<ClearBlockData> GetClearBlocksInfo()
    {
        var result = new List<ClearBlockData>();
        for (int i = 0, iMax = m_list_blocks.Count; i < iMax; ++i)
        {
            if(m_list_blocks[i].state == BLOCK_STATE.PUT_MAP)
            {
                result.Add(new ClearBlockData(m_list_blocks[i]));
            }
        }

        return result;
    }

    public void ReSetAllBlocks()
    {
        for (int i = 0, iMax = m_list_blocks.Count; i < iMax; ++i)
        {
            // Each block gets PUT_WAIT and its table waiting position, so afterwards
            // GetClearBlocksInfo returns an empty list.
            ChangeBlockState(m_list_blocks[i].table_data.index, BLOCK_STATE.PUT_WAIT);
            PuBlockToWait(m_list_blocks[i]);
        }
    }

    /// <summary>
    /// Returns the table index of the first waiting block that has a hint (hint_posi_x ≥ 0) and has
    /// not yet been shown, or -1 if there is none. Example: if blocks at list positions 0 and 2
    /// have hints, calls return block 0's index, then block 2's, then -1.
    /// </summary>
    public int ShowHintBlockIndex()
    {
        for (int i = 0, iMax = m_list_blocks.Count; i < iMax; ++i)
        {
            if (m_list_blocks[i].state == BLOCK_STATE.PUT_WAIT && m_list_blocks[i].table_data.hint_posi_x >= 0 && m_list_show_hint.Contains(i) == false)
            {
                m_list_show_hint.Add(i);
                return m_list_blocks[i].table_data.index;
            }
        }

        return -1;
    }
}
