/*
 * Logic-only coordinator with no scene objects. It owns a BlockManager for block data and states
 * and a MapManager for cell occupancy, and GameManager reaches both only through it. Most calls
 * look up a block's tile shape by index and pass it, with a grid cell, to the map.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 유기적으로 매니져들을 움직이게 하는 매니져
/// </summary>
public class HexaManager
{
	private BlockManager blockManager;
	private MapManager mapManager;

	public void Init()
	{
		blockManager = new BlockManager();
		blockManager.Init();

		mapManager = new MapManager();
		mapManager.Init();
	}

	public void SetStageData(TableStage stage_data, StageSaveData saved_data)
	{
		mapManager.SetTableData(stage_data, saved_data);
		blockManager.SetTableData(stage_data, saved_data);
	}

	public bool IsEnablePutBlock(int index, int posi_x, int posi_y)
	{
		BlockData block_data = blockManager.GetBlockDataByIndex(index);
		// An unknown index logs an error and counts as not placeable.
		if (block_data == null)
		{
			Debug.LogError("No Block By Index // index = " + index);
			return false;
		}
		
		return mapManager.IsEnablePutBlock(block_data.table_data.tiles, posi_x, posi_y);
	}

	public void PutBlockToMap(int index, int posi_x, int posi_y)
	{
		BlockData block_data = blockManager.GetBlockDataByIndex(index);

		// Map cells are marked before the block records its position. Nothing is checked here, so
		// callers test IsEnablePutBlock first.
		mapManager.PutBlockToMap(block_data.table_data.tiles, posi_x, posi_y);
		blockManager.PutBlockToMap(index, posi_x, posi_y);
	}

	public void PuBlockToWait(int index)
	{
		blockManager.PuBlockToWait(index);
	}

	public void ChangeBlockState(int index, BLOCK_STATE block_state)
	{
		blockManager.ChangeBlockState(index, block_state);
	}

	public void SelectBlock(int index, int posi_x, int posi_y)
	{
		BlockData block_data = blockManager.GetBlockDataByIndex(index);
		// Only a block already on the map frees its cells, using the position saved when it was
		// put.
		if (block_data.state == BLOCK_STATE.PUT_MAP)
		{
			mapManager.SelectBlockOnTheMap(block_data.table_data.tiles, block_data.m_put_posi_x, block_data.m_put_posi_y);
		}
	}

	public List<BlockData> GetListBlockData()
	{
		return blockManager.getListBlock;
	}

	public List<ClearBlockData> GetClearBlocksInfo()
	{
		return blockManager.GetClearBlocksInfo();
	}

	public void ReSetAllBlocks()
	{
		blockManager.ReSetAllBlocks();
		mapManager.ReSetAllBlocks();
	}


	public bool IsEndGame()
	{
		return mapManager.IsEndGame();
	}

	public int ShowHintBlockIndex()
	{
		return blockManager.ShowHintBlockIndex();
	}

}
