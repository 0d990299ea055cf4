/*
 * Builds one draggable piece from a TableBlock. SetBlockData takes a tile from BlockTileManager
 * for each entry and lays the tiles out on a column grid where odd columns sit half a row higher.
 * It can also add a darkened copy under the shadow root, and it records a center offset. Init
 * hooks pointer down, drag and pointer up on this object; each handler turns the screen point into
 * a world point and passes it, with the center offset, to the actions given in SetPointerActions.
 * RemoveTiles hands all tiles back, and the hint coroutine and the tweens give visual feedback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class GameBlock : MonoBehaviour
{
    /// <summary>
    /// Parent for the visible tiles; the tile positions set in SetBlockData are local to it.
    /// </summary>
    public Transform m_trans_root;
    /// <summary>
    /// Parent for the dark shadow tiles, which SetActiveShadow turns on or off as a whole.
    /// </summary>
    public Transform m_trans_root_shadow;

    public TweenScale m_tws_block;
    public TweenPosition m_twp_block;

    /// <summary>
    /// Null until SetBlockData runs; OnPointDown ignores presses while it is null.
    /// </summary>
    private TableBlock m_block_data;
    /// <summary>
    /// Offset from CalculateCenter, passed with every pointer event so the receiver can place the
    /// piece by its tile bounds rather than by its origin.
    /// </summary>
    private Vector3 m_center_posi;
    private BLOCK_STATE m_block_state;

    private UnityAction<GameBlock, Vector3, Vector3> m_action_point_down;
    private UnityAction<GameBlock, Vector3, Vector3> m_action_drag;
    private UnityAction<GameBlock, Vector3, Vector3> m_action_enddrag;

    /// <summary>
    /// Handle of the running hint alpha loop, kept so OnDisable can stop it.
    /// </summary>
    private Coroutine m_coroutine_hint;

    private List<GameBlockTile> m_list_tiles = new List<GameBlockTile>();
    private List<GameBlockTile> m_list_shadow_tiles = new List<GameBlockTile>();


    public TableBlock GetBlockData
    {
        get { return m_block_data; }
    }
    public Vector3 GetCenterPosition
    {
        get { return m_center_posi; }
    }
    public BLOCK_STATE BlockState
    {
        get { return m_block_state; }
        set { m_block_state = value; }
    }

    /// <summary>
    /// The hint loop never ends on its own, so it is stopped here when the object is disabled.
    /// </summary>
    void OnDisable()
    {
        if (m_coroutine_hint != null)
        {
            StopCoroutine(m_coroutine_hint);
        }
        m_coroutine_hint = null;
    }

    /// <summary>
    /// Each call appends another entry for each of the three events, so calling it twice would run
    /// every handler twice; call it once per object.
    /// </summary>
    public void Init()
    {
        AddEventTrigger(this.gameObject, EventTriggerType.PointerDown, OnPointDown);
        AddEventTrigger(this.gameObject, EventTriggerType.Drag, OnDraged);
        AddEventTrigger(this.gameObject, EventTriggerType.PointerUp, OnEndDrag);
    }

    public void SetPointerActions(UnityAction<GameBlock, Vector3, Vector3> action_point_down, UnityAction<GameBlock, Vector3, Vector3> action_drag, UnityAction<GameBlock, Vector3, Vector3> action_enddrag)
    {
        m_action_point_down = action_point_down;
        m_action_drag = action_drag;
        m_action_enddrag = action_enddrag;
    }

    /// <summary>
    /// Tiles are appended to the lists, so RemoveTiles must run before the same object is filled
    /// with another block.
    /// </summary>
    public void SetBlockData(TableBlock block_data, Sprite tile_sprite, bool isShowShadow = true)
    {
        m_block_data = block_data;

        //make Shadow
        if (isShowShadow)
        {
            SetShadowTile(block_data, tile_sprite);
        }

        for (int i = 0, nLength = block_data.tiles.Length; i < nLength; ++i)
        {
            TableBlockTile table_tile = block_data.tiles[i];

            GameBlockTile game_tile = MonoSingleTon<BlockTileManager>.Instance.PopTile(m_trans_root);
            game_tile.SetTileSprite(tile_sprite);

            int posi_x = table_tile.x * Singleton<TableManager>.Instance.m_tile_gap_x;
            // Odd columns are raised by half a row. With a gap_x of 50 and a gap_y of 60, tile
            // (3,2) lands at (150, 150) and tile (2,2) at (100, 120). The half is taken with
            // integer division.
            int posi_y = Singleton<TableManager>.Instance.m_tile_gap_y * table_tile.y + (table_tile.x % 2 == 0 ? 0 : Singleton<TableManager>.Instance.m_tile_gap_y / 2);
            game_tile.transform.localPosition = new Vector3(posi_x, posi_y);

            m_list_tiles.Add(game_tile);
        }

        // Needs m_block_data to be set above, because the bounds are read from it.
        CalculateCenter();
    }

    public void SetActiveShadow(bool isActive)
    {
        m_trans_root_shadow.gameObject.SetActive(isActive);
    }

    public void SetActiveTileBack(bool isActive)
    {
        for (int i = 0, nLength = m_list_tiles.Count; i < nLength; ++i)
        {
            m_list_tiles[i].SetActiveBack(isActive);
        }
    }

    public void SetActiveTwinkle(bool isActive)
    {
        for (int i = 0, nLength = m_list_tiles.Count; i < nLength; ++i)
        {
            m_list_tiles[i].SetActiveTwinkleEffect(isActive);
        }
    }

    /// <summary>
    /// Mirrors the tile layout of SetBlockData under the shadow root, tinted black at 30% alpha.
    /// </summary>
    void SetShadowTile(TableBlock block_data, Sprite tile_sprite)
    {
        for (int i = 0, nLength = block_data.tiles.Length; i < nLength; ++i)
        {
            TableBlockTile table_tile = block_data.tiles[i];

            GameBlockTile game_tile = MonoSingleTon<BlockTileManager>.Instance.PopTile(m_trans_root_shadow);
            game_tile.SetTileSprite(tile_sprite);
            game_tile.SetSpriteColor(new Color(0f, 0f, 0f, 0.3f));

            int posi_x = table_tile.x * Singleton<TableManager>.Instance.m_tile_gap_x;
            int posi_y = Singleton<TableManager>.Instance.m_tile_gap_y * table_tile.y + (table_tile.x % 2 == 0 ? 0 : Singleton<TableManager>.Instance.m_tile_gap_y / 2);
            game_tile.transform.localPosition = new Vector3(posi_x, posi_y);

            m_list_shadow_tiles.Add(game_tile);
        }
    }

    /// <summary>
    /// The x offset is minus the midpoint of the leftmost and rightmost columns. The y offset is
    /// minus the lowest row, moved half a gap up when that row is raised. With columns 0 to 2,
    /// lowest row 1, gaps of 50 and 60 and no raise, the result is (-50, -60, 0).
    /// </summary>
    void CalculateCenter()
    {
        bool isHalfUp;
        int nMinX, nMaxX, nMinY, nMaxY;
        GetMinMaxTilePosi(m_block_data, out isHalfUp, out nMinX, out nMaxX, out nMinY, out nMaxY);

        float counts = nMinX + nMaxX;
        float gapX = Singleton<TableManager>.Instance.m_tile_gap_x;
        float gapY = Singleton<TableManager>.Instance.m_tile_gap_y;

        float px = (counts / 2.0f) * gapX * (-1);
        float py = nMinY * gapY * (-1) + (isHalfUp ? gapY / 2.0f : 0f);

        m_center_posi = new Vector3(px, py, 0f);
    }

    /// <summary>
    /// The sentinels start at plus and minus 100, so tile coordinates must lie within that range.
    /// With no tiles, the mins stay 100, the maxes stay -100 and isHalfUp stays false.
    /// </summary>
    void GetMinMaxTilePosi(TableBlock block_data, out bool isHalfUp, out int min_x, out int max_x, out int min_y, out int max_y)
    {
        isHalfUp = false;
        min_x = 100;
        max_x = -100;
        min_y = 100;
        max_y = -100;

        for (int i = 0, nLength = block_data.tiles.Length; i < nLength; ++i)
        {
            int x = block_data.tiles[i].x;
            int y = block_data.tiles[i].y;

            if (x < min_x)
            {
                min_x = x;
            }

            if (x > max_x)
            {
                max_x = x;
            }

            // isHalfUp holds only when every tile of the lowest row is in an odd column, whatever
            // the order of the tiles.
            if (y < min_y)
            {
                min_y = y;
                isHalfUp = (x % 2 == 0 ? false : true);
            }
            else if (y == min_y && x % 2 == 0)
            {
                isHalfUp = false;
            }

            if (y > max_y)
            {
                max_y = y;
            }
        }
    }

    /// <summary>
    /// Takes the first tile on each pass until both lists are empty, handing each one back through
    /// PushTile.
    /// </summary>
    public void RemoveTiles()
    {
        //Remove Tiles
        while (m_list_tiles.Count > 0)
        {
            GameBlockTile blockTile = m_list_tiles[0];

            MonoSingleTon<BlockTileManager>.Instance.PushTile(blockTile);
            m_list_tiles.Remove(blockTile);
        }

        //Remove Shadow Tiles
        while (m_list_shadow_tiles.Count > 0)
        {
            GameBlockTile blockTile = m_list_shadow_tiles[0];

            MonoSingleTon<BlockTileManager>.Instance.PushTile(blockTile);
            m_list_shadow_tiles.Remove(blockTile);
        }
    }

    /// <summary>
    /// Reuses an EventTrigger already on the target or adds one, then appends a new entry for the
    /// event type.
    /// </summary>
    private void AddEventTrigger(GameObject target, EventTriggerType triggerType, UnityAction<BaseEventData> callBack)
    {
        EventTrigger trigger = GetEventtrigger(target);
        EventTrigger.Entry eventEntry = new EventTrigger.Entry();
        eventEntry.eventID = triggerType;
        eventEntry.callback = new EventTrigger.TriggerEvent();
        eventEntry.callback.AddListener(callBack);
        trigger.triggers.Add(eventEntry);
    }

    private EventTrigger GetEventtrigger(GameObject target)
    {
        EventTrigger trigger = target.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = target.AddComponent<EventTrigger>();
        }
        return trigger;
    }

    void OnPointDown(BaseEventData e)
    {
        if (m_block_data == null)
        {
            return;
        }

        PointerEventData eventData = (PointerEventData)e;
        // pressEventCamera is the camera that saw the press; the screen point is turned into a
        // world point for the receiver.
        Vector3 vec_position = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);

        if (m_action_point_down != null)
        {
            m_action_point_down(this, vec_position, m_center_posi);
        }
    }

    /// <summary>
    /// Sends the same data as OnPointDown on every drag event, so the receiver can follow the
    /// pointer continuously.
    /// </summary>
    void OnDraged(BaseEventData e)
    {
        PointerEventData eventData = (PointerEventData)e;
        Vector3 vec_postion = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);

        if (m_action_drag != null)
        {
            m_action_drag(this, vec_postion, m_center_posi);
        }
    }

    void OnEndDrag(BaseEventData e)
    {
        PointerEventData eventData = (PointerEventData)e;
        Vector3 vec_postion = eventData.pressEventCamera.ScreenToWorldPoint(eventData.position);

        if (m_action_enddrag != null)
        {
            m_action_enddrag(this, vec_postion, m_center_posi);
        }
    }

    /// <summary>
    /// Pulses the block to 110% scale and starts the alpha loop; the handle is kept for OnDisable.
    /// </summary>
    public void StartHintAlpha()
    {
        m_tws_block.m_from = Vector3.one;
        m_tws_block.m_to = new Vector3(1.1f, 1.1f, 1f);
        m_tws_block.Play();

        m_coroutine_hint = StartCoroutine(ChangeHintBlockAlpha());
    }

    /// <summary>
    /// time grows at twice the frame time, so each half of the cycle lasts about half a second,
    /// after which the direction flips and time restarts at 0. Alpha swings between 0.3 and 0.5
    /// until the coroutine is stopped.
    /// </summary>
    IEnumerator ChangeHintBlockAlpha()
    {
        float time = 0f;

        bool isUp = true;

        while (true)
        {
            time += Time.deltaTime * 2;
            if (time > 1f)
            {
                time = 0f;
                isUp = !isUp;
            }

            if (isUp)
            {
                ChangeAlpha(Mathf.Lerp(0.3f, 0.5f, time));
            }
            else
            {
                ChangeAlpha(Mathf.Lerp(0.5f, 0.3f, time));
            }

            yield return null;
        }
    }

    /// <summary>
    /// Only the main tiles change; the shadow tiles keep their tint.
    /// </summary>
    public void ChangeAlpha(float alpha)
    {
        for (int i = 0, nLength = m_list_tiles.Count; i < nLength; ++i)
        {
            m_list_tiles[i].SetSpriteAlpha(alpha);
        }
    }

    public void ChangeColor(Color color)
    {
        for (int i = 0, nLength = m_list_tiles.Count; i < nLength; ++i)
        {
            m_list_tiles[i].SetSpriteColor(color);
        }
    }

    /// <summary>
    /// Shows the tile backs while the block rises 20 units and grows to 130%, then hides them when
    /// the position tween completes.
    /// </summary>
    public void EndEffectAction()
    {
        SetActiveTileBack(true);

        m_twp_block.m_from = transform.localPosition;
        m_twp_block.m_to = transform.localPosition + new Vector3(0f, 20f, 0f);
        m_twp_block.Play();
        m_twp_block.m_action_complete = () =>
        {
            SetActiveTileBack(false);
        };

        m_tws_block.m_from = Vector3.one;
        m_tws_block.m_to = new Vector3(1.3f, 1.3f, 1f);
        m_tws_block.Play();
    }
}
