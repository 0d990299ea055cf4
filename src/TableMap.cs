/*
 * Serializable map layout: a jagged array of typed tiles with coordinates.
 */
using System;
using UnityEngine;

[Serializable]
public class TableMap
{
    public TableMapTile[][] tiles;
}

[Serializable]
public class TableMapTile
{
    public MAP_TILE_TYPE type;
    public int x;
    public int y;
}
