/*
 * Shows one map cell image: it hides itself for EMPTY and picks a sprite by tile type or back
 * layer.
 */
using UnityEngine;

using UnityEngine.UI;

public class GameMapTile : MonoBehaviour
{
	public Image m_img_tile;

	public Sprite[] m_sprite_map_tiles;

	private MAP_TILE_TYPE m_tile_type;

	public void Init()
	{

	}

	public void SetMapTile(MAP_TILE_TYPE tile_type)
	{
		m_tile_type = tile_type;
		this.gameObject.SetActive(m_tile_type != MAP_TILE_TYPE.EMPTY);
		SetSpriteByType();
	}

	public void SetMapBackTile(bool isBottom)
	{
		m_img_tile.sprite = m_sprite_map_tiles[isBottom ? 0 : 1];

		m_img_tile.SetNativeSize();
	}

	private void SetSpriteByType()
	{
		if(m_tile_type == MAP_TILE_TYPE.EMPTY)
		{
			return;
		}

		// Sprites 0 and 1 belong to the back layers; a type with value n uses sprite n + 1.
		m_img_tile.sprite = m_sprite_map_tiles[(int)m_tile_type + 1];
	}
}
