using UnityEngine;

/// <summary>
/// Tables/daily 의 한 줄: 데일리 미션 하나
/// </summary>
public class TableDaily
{
    public DAILY_MISSION_TYPE type;
    /// <summary>
    /// 여는데 드는 별 개수
    /// </summary>
    public int open;
    /// <summary>
    /// 스테이지를 뽑을 테마들. mode * 100 + theme (theme.json 의 index 와 같은 키), 예: 203 = DOUBLE 3
    /// </summary>
    public int[] themes;
}
