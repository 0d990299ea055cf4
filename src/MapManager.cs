/*
 * Logical hex grid where each cell holds a tile type and an occupied flag; m_list_enable_map lists
 * the current stage's ENABLE cells. Placement check, put and select all map block shapes to cells
 * by the same offset rule. The game ends when every listed cell is occupied.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapManager
{
	private MapTileData[][] m_array_map;

	private List<MapTileData> m_list_enable_map;

	private int m_max_x;
	private int m_max_y;
	
	/// <summary>
	/// Allocates every cell once; must run before SetTableData.
	/// </summary>
	public void Init()
	{
		m_list_enable_map = new List<MapTileData>();

		m_max_x = Singleton<TableManager>.Instance.m_map_max_x;
		m_max_y = Singleton<TableManager>.Instance.m_map_max_y;

		m_array_map = new MapTileData[m_max_x][];

		for (int i = 0, i_max = m_array_map.Length; i < i_max; i++)
		{
			m_array_map[i] = new MapTileData[m_max_y];

			for (int j = 0, j_max = m_array_map[i].Length; j < j_max; j++)
			{
				m_array_map[i][j] = new MapTileData();
			}
		}
	}

	public void SetTableData(TableStage stage_data, StageSaveData saved_data)
	{
		m_list_enable_map.Clear();

		for (int i = 0, i_max = stage_data.map.tiles.Length; i < i_max; i++)
		{
			for (int j = 0, j_max = stage_data.map.tiles[i].Length; j < j_max; j++)
			{
				// Cells are addressed by the tile's own x and y, not by the loop position.
				int x = stage_data.map.tiles[i][j].x;
				int y = stage_data.map.tiles[i][j].y;

				// 맵 타일 데이터 넣기
				m_array_map[x][y].SetData(stage_data.map.tiles[i][j]);

				// 기입 가능한 타일이면 가능한 타일 리스트에 저장
				if(m_array_map[x][y].tile_type == MAP_TILE_TYPE.ENABLE)
				{
					// A cleared stage reloaded in NORMAL mode with isLoadClearData starts with
					// every enabled cell occupied.
					if(	saved_data.isClear && 
						Singleton<DataManager>.Instance.m_game_type == GAME_TYPE.NORMAL && 
						Singleton<DataManager>.Instance.isLoadClearData)
					{
						m_array_map[x][y].isOnBlock = true;
					}

					m_list_enable_map.Add(m_array_map[x][y]);
				}
			}
		}
	}

	public bool IsEndGame()
	{
		bool isEndGame = true;

		// With an empty list the loop never runs, so the game counts as finished.
		for(int i = 0, i_max = m_list_enable_map.Count; i < i_max; i++)
		{
			if(m_list_enable_map[i].isOnBlock == false)
			{
				isEndGame = false;
				break;
			}
		}

		return isEndGame;
	}

	public bool IsEnablePutBlock(TableBlockTile[] tiles, int posi_x, int posi_y)
	{
		bool enable = true;

		// isOdd is true for odd anchor columns. In that case the block tiles in
		// odd columns shift down one row. For example, with anchor x=3 and a tile at (1,0), the
		// tile lands on cell (4,1).
		bool isOdd = posi_x % 2 == 0 ? false : true;

		for(int i = 0, i_max = tiles.Length; i<i_max; i++)
		{
			int comp_x = tiles[i].x + posi_x;
			int comp_y = tiles[i].y + posi_y;

			if(isOdd)
			{
				if(tiles[i].x % 2 != 0)
				{
					comp_y++;
				}
			}

			// Any tile off the grid rejects the whole block.
			if(comp_x < 0 || comp_y < 0 || comp_x >= m_max_x || comp_y >= m_max_y)
			{
				enable = false;
				break;
			}

			// Each target must be an ENABLE cell that is not already occupied.
			if(m_array_map[comp_x][comp_y].tile_type != MAP_TILE_TYPE.ENABLE || m_array_map[comp_x][comp_y].isOnBlock)
			{
				enable = false;
				break;
			}
		}

		return enable;
	}

	public void PutBlockToMap(TableBlockTile[] tiles, int posi_x, int posi_y)
	{
		// Marks cells without checking, so run IsEnablePutBlock on the same cell first.
		bool isOdd = posi_x % 2 == 0 ? false : true;
		for(int i = 0, i_max = tiles.Length; i<i_max; i++)
		{
			int comp_x = tiles[i].x + posi_x;
			int comp_y = tiles[i].y + posi_y;

			if(isOdd)
			{
				if(tiles[i].x % 2 != 0)
				{
					comp_y++;
				}
			}

			m_array_map[comp_x][comp_y].isOnBlock = true;
		}
	}

	public void SelectBlockOnTheMap(TableBlockTile[] tiles, int posi_x, int posi_y)
	{
		// Undoes PutBlockToMap; posi must be the cell used when the block was put, or different
		// cells are freed.
		bool isOdd = posi_x % 2 == 0 ? false : true;
		for (int i = 0, i_max = tiles.Length; i < i_max; i++)
		{
			int comp_x = tiles[i].x + posi_x;
			int comp_y = tiles[i].y + posi_y;

			if(isOdd)
			{
				if(tiles[i].x % 2 != 0)
				{
					comp_y++;
				}
			}

			m_array_map[comp_x][comp_y].isOnBlock = false;
		}
	}

	public void ReSetAllBlocks()
	{
		// Frees every enabled cell; tile types stay as they are.
		for(int i = 0, i_max = m_list_enable_map.Count; i<i_max; i++)
		{
			m_list_enable_map[i].isOnBlock = false;
		}
	}
}
