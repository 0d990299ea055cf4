using System;
using UnityEngine;

/// <summary>
/// 블럭을 이루는 타일 하나. 블럭 기준 좌표 (홀수 열은 반칸 위)
/// </summary>
[Serializable]
public class TableBlockTile
{
    public int x;
    public int y;
}
