/*
 * Builds the visible hex map as three stacked layers of tile objects, one object per grid cell per
 * layer, with odd columns moved by half a tile. SetStageData places the map root at the even or
 * odd offset, then shows, hides and skins tiles by the stage's tile types. After that,
 * InitStartEffect prepares the slide-in tweens that ShowStartEffect plays.
 */
using UnityEngine;

public class GameMapManager : MonoBehaviour
{
	public Transform m_trans_root_map_tile;

	public TweenPosition m_twp_map;
	public TweenPosition m_twp_map_back;
	public TweenScale m_tws_map_back;

	/// <summary>
	/// Indexed [x][y]; all three layers are m_max_x by m_max_y and share the same cell positions.
	/// </summary>
	private GameMapTile[][] m_array_map_tiles;
	private GameMapTile[][] m_array_map_back_tiles;
	private GameMapTile[][] m_array_map_back_tiles_2;

	private int m_max_x;
	private int m_max_y;

	public void Init()
	{
		m_max_x = Singleton<TableManager>.Instance.m_map_max_x;
		m_max_y = Singleton<TableManager>.Instance.m_map_max_y;

		CreateMapTiles();
	}

	private void CreateMapTiles()
	{
		// One prefab is instantiated 3 × m_max_x × m_max_y times; for example, a 7 by 9 grid makes
		// 189 tiles.
		GameObject obj_map_tile = Resources.Load<GameObject>("InGame/GameMapTile");

		m_array_map_back_tiles = new GameMapTile[m_max_x][];
		for(int i = 0, i_max = m_max_x; i<i_max; i++)
		{
			m_array_map_back_tiles[i] = new GameMapTile[m_max_y];
			
			for(int j = 0, j_max = m_max_y; j<j_max; j++)
			{
				float posi_x = Singleton<TableManager>.Instance.m_tile_gap_x * i;
				// Odd columns are offset by half gap_y, so column 1, row 0 sits at (gap_x, gap_y /
				// 2).
				float posi_y = Singleton<TableManager>.Instance.m_tile_gap_y * j + (i % 2 == 0 ? 0 : Singleton<TableManager>.Instance.m_tile_gap_y / 2);

				GameMapTile map_tile = GameObject.Instantiate(obj_map_tile).GetComponent<GameMapTile>();

				map_tile.name = string.Format("map_tile_({0},{1})", i, j);
				map_tile.transform.SetParent(m_trans_root_map_tile);

				map_tile.transform.localPosition = new Vector3(posi_x, posi_y, 0.0f);
				map_tile.transform.localScale = Vector3.one;

				// The first back layer uses sprite 0, and the second uses sprite 1.
				map_tile.SetMapBackTile(true);

				m_array_map_back_tiles[i][j] = map_tile;
			}
		}

		m_array_map_back_tiles_2 = new GameMapTile[m_max_x][];
		for(int i = 0, i_max = m_max_x; i<i_max; i++)
		{
			m_array_map_back_tiles_2[i] = new GameMapTile[m_max_y];

			for(int j = 0, j_max = m_max_y; j<j_max; j++)
			{
				float posi_x = Singleton<TableManager>.Instance.m_tile_gap_x * i;
				float posi_y = Singleton<TableManager>.Instance.m_tile_gap_y * j + (i % 2 == 0 ? 0 : Singleton<TableManager>.Instance.m_tile_gap_y / 2);

				GameMapTile map_tile_2 = GameObject.Instantiate(obj_map_tile).GetComponent<GameMapTile>();

				map_tile_2.name = string.Format("map_tile_({0},{1})", i, j);
				map_tile_2.transform.SetParent(m_trans_root_map_tile);

				map_tile_2.transform.localPosition = new Vector3(posi_x, posi_y, 0.0f);
				map_tile_2.transform.localScale = Vector3.one;

				map_tile_2.SetMapBackTile(false);

				m_array_map_back_tiles_2[i][j] = map_tile_2;
			}
		}

		// Created after both back layers, so as later siblings under the same parent these tiles
		// draw above them in the UI.
		m_array_map_tiles = new GameMapTile[m_max_x][];
		for(int i = 0, i_max = m_max_x; i<i_max; i++)
		{
			m_array_map_tiles[i] = new GameMapTile[m_max_y];

			for(int j = 0, j_max = m_max_y; j<j_max; j++)
			{
				float posi_x = Singleton<TableManager>.Instance.m_tile_gap_x * i;
				float posi_y = Singleton<TableManager>.Instance.m_tile_gap_y * j + (i % 2 == 0 ? 0 : Singleton<TableManager>.Instance.m_tile_gap_y / 2);

				GameMapTile map_tile = GameObject.Instantiate(obj_map_tile).GetComponent<GameMapTile>();

				map_tile.transform.SetParent(m_trans_root_map_tile);

				map_tile.transform.localPosition = new Vector3(posi_x, posi_y, 0.0f);
				map_tile.transform.localScale = Vector3.one;

				m_array_map_tiles[i][j] = map_tile;
			}
		}
	}

	public void SetStageData(TableStage stage_data)
	{
		MoveMap(stage_data.isEvenMap);

		// The stage tile arrays are indexed by loop position and must not be larger than the grid.
		for (int i = 0, i_max = stage_data.map.tiles.Length; i < i_max; i++)
		{
			for (int j = 0, j_max = stage_data.map.tiles[i].Length; j < j_max; j++)
			{
				m_array_map_tiles[i][j].SetMapTile(stage_data.map.tiles[i][j].type);
				// EMPTY cells hide all three layers; other types set the top sprite.
				m_array_map_back_tiles[i][j].gameObject.SetActive(stage_data.map.tiles[i][j].type != MAP_TILE_TYPE.EMPTY);
				m_array_map_back_tiles_2[i][j].gameObject.SetActive(stage_data.map.tiles[i][j].type != MAP_TILE_TYPE.EMPTY);
			}
		}
	}

	public void InitStartEffect()
	{
		// Reads the current root position as the tween end, so SetStageData must run first; the
		// map slides in from 800 units to the left.
		Vector3 posi_from = m_trans_root_map_tile.localPosition;
		posi_from.x -= 800.0f;

		m_twp_map.m_from = posi_from;
		m_twp_map.m_to = m_trans_root_map_tile.localPosition;
		m_twp_map.ResetStart();

		m_twp_map_back.ResetStart();

		m_tws_map_back.ResetStart();
	}

	public void ShowStartEffect()
	{
		// The back scale tween starts only when the back position tween finishes.
		m_twp_map_back.m_action_complete = () =>
		{
			m_tws_map_back.Play();
		};

		m_twp_map.Play();
		m_twp_map_back.Play();
	}

	private void MoveMap(bool isEven)
	{
		// Even and odd maps use separate root offsets from TableManager.
		if(isEven)
		{
			m_trans_root_map_tile.localPosition = new Vector3(Singleton<TableManager>.Instance.m_even_map_x, Singleton<TableManager>.Instance.m_even_map_y, 0.0f);
		}
		else
		{
			m_trans_root_map_tile.localPosition = new Vector3(Singleton<TableManager>.Instance.m_odd_map_x, Singleton<TableManager>.Instance.m_odd_map_y, 0.0f);
		}
	}
}
