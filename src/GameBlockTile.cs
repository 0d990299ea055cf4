/*
 * Holds one block tile's visuals: it sets the tile image's sprite, colour or alpha and switches
 * the twinkle and back child objects on or off.
 */
using UnityEngine;

using UnityEngine.UI;

public class GameBlockTile : MonoBehaviour
{
	public GameObject m_obj_twinkle;
	public GameObject m_obj_back;

	public Image m_img_tile;

	public void Init()
	{

	}

	public void SetTileSprite(Sprite sprite_tile)
	{
		// Setting a new sprite also switches the twinkle effect off.
		m_img_tile.sprite = sprite_tile;
		SetActiveTwinkleEffect(false);
	}

	public void SetSpriteColor(Color color)
	{
		m_img_tile.color = color;
	}

	public void SetSpriteAlpha(float alpha)
	{
		// Resets the colour to white with the given alpha, so any tint from SetSpriteColor is
		// lost.
		m_img_tile.color = new Color(1.0f, 1.0f, 1.0f, alpha);
	}

	public void SetActiveTwinkleEffect(bool isActive)
	{
		m_obj_twinkle.SetActive(isActive);
	}

	public void SetActiveBack(bool isEnable)
	{
		m_obj_back.SetActive(isEnable);
	}
}
