/*
 * Serializable stage: index, even-layout flags, its map and its blocks.
 */
using System;
using UnityEngine;

[Serializable]
public class TableStage
{
    public int index;
    public bool isEvenMap;
    public bool isEvenWaitBlock;
    public TableMap map;
    public TableBlock[] blocks;
}
