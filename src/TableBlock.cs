/*
 * Serializable table row for one block: its index, waiting and hint positions, and its tiles.
 */
using System;
using UnityEngine;

[Serializable]
public class TableBlock {
    public int index;
    public int wait_posi_x;
    public int wait_posi_y;
    public int hint_posi_x;
    public int hint_posi_y;
    public TableBlockTile[] tiles;
}
