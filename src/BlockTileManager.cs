/*
 * Pools GameBlockTile and GameBlock objects loaded from Resources so they are reused rather than
 * instantiated again. Start creates an inactive "Hide" holder and fills the pools with 100 tiles
 * and 10 blocks. Push methods reset an object and park it under the holder. Pop methods add 10
 * tiles or 2 blocks when the pool is empty before handing one out, optionally reparenting it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockTileManager : MonoSingleTon<BlockTileManager>
{
    /// <summary>
    /// Inactive parent for pooled objects, so everything under it is hidden from the hierarchy.
    /// </summary>
    Transform m_trans_hide;
    Stack<GameBlock> m_stack_block = new Stack<GameBlock>();
    Stack<GameBlockTile> m_stack_block_tile = new Stack<GameBlockTile>();

    void Start()
    {
        Init();

        for (int i = 0; i < 100; ++i)
        {
            CreateTile();
        }
        for (int i = 0; i < 10; ++i)
        {
            CreateBlock();
        }
    }

    // Use this for initialization
    void Init()
    {
        GameObject go_hide = new GameObject("Hide");
        // Deactivating the holder hides every pooled child at once, without toggling each child.
        go_hide.SetActive(false);
        m_trans_hide = go_hide.transform;
        m_trans_hide.SetParent(transform);
        m_trans_hide.localScale = Vector3.one;
    }

    void CreateTile()
    {
        GameBlockTile block_tile = Instantiate(Resources.Load<GameObject>("InGame/GameBlockTile")).GetComponent<GameBlockTile>();
        block_tile.Init();
        PushTile(block_tile);
    }

    public void PushTile(GameBlockTile block_tile)
    {
        // Clears the effect, background and tint so a reused tile starts out plain.
        block_tile.SetActiveTwinkleEffect(false);
        block_tile.SetActiveBack(false);
        block_tile.SetSpriteColor(Color.white);
        block_tile.transform.SetParent(m_trans_hide);
        m_stack_block_tile.Push(block_tile);
    }

    public GameBlockTile PopTile()
    {
        if (m_stack_block_tile.Count == 0)
        {
            for (int i = 0; i < 10; ++i)
            {
                CreateTile();
            }
        }

        // Without a parent, the tile stays under the inactive holder until the caller reparents
        // it.
        return m_stack_block_tile.Pop();
    }

    public GameBlockTile PopTile(Transform parent)
    {
        if (m_stack_block_tile.Count == 0)
        {
            for (int i = 0; i < 10; ++i)
            {
                CreateTile();
            }
        }

        GameBlockTile block_tile = m_stack_block_tile.Pop();
        block_tile.transform.SetParent(parent);
        // SetParent keeps world scale by default, so the local scale is reset to one after the
        // move.
        block_tile.transform.localScale = Vector3.one;
        return block_tile;
    }

    void CreateBlock()
    {
        GameBlock block = Instantiate(Resources.Load<GameObject>("InGame/GameBlock")).GetComponent<GameBlock>();
        block.Init();
        PushBlock(block);
    }

    public void PushBlock(GameBlock block)
    {
        block.transform.SetParent(m_trans_hide);
        // Blocks stay active inside the pool and are hidden only by the holder, so they appear as
        // soon as they are reparented.
        block.gameObject.SetActive(true);
        m_stack_block.Push(block);
    }

    public GameBlock PopBlock()
    {
        if (m_stack_block.Count == 0)
        {
            for (int i = 0; i < 2; ++i)
            {
                CreateBlock();
            }
        }

        return m_stack_block.Pop();
    }

    public GameBlock PopBlock(Transform parent)
    {
        if (m_stack_block.Count == 0)
        {
            for (int i = 0; i < 2; ++i)
            {
                CreateBlock();
            }
        }

        GameBlock block = m_stack_block.Pop();
        block.transform.SetParent(parent);
        block.transform.localScale = Vector3.one;
        return block;
    }
}
