using UnityEngine;

/// <summary>
/// Tables/info 의 한 줄: 모드와 그 모드의 테마 번호들
/// </summary>
public class TableModeInfo
{
    /// <summary>
    /// MODE_TYPE 값 (CLASSIC 1, DOUBLE 2, TRICK 3)
    /// </summary>
    public int index;
    /// <summary>
    /// 테마 번호들. Tables/mode_{index}/theme_{n} 파일이 하나씩 있어야 한다
    /// </summary>
    public int[] theme_index;
}
