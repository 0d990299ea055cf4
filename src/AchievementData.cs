using UnityEngine;

/// <summary>
/// Tables/mission 의 한 줄: 업적 종류와 정렬 순서
/// </summary>
public class AchievementInfoData
{
    public int index;
    public int sort;
    public ACHIEVEMENT_TYPE type;
    public MODE_TYPE mode;  // CLEAR_THEME 만 사용
    public int theme;       // CLEAR_THEME 만 사용 (1부터)
}

/// <summary>
/// Tables/achievement 의 한 줄: 업적 목표와 보상 (index 로 mission 과 연결)
/// </summary>
public class AchievementTableData
{
    public int index;
    public int clear;       // 목표 단위. 첫 목표 = clear, 반복 업적은 보상 받을 때마다 clear 만큼 늘어남
    public int reward;      // 보상 힌트 개수
    public bool repeat;     // 반복 업적
}

/// <summary>
/// 게임에서 쓰는 업적 하나 (테이블 + 진행 상황). 진행 상황은 AchievementSaveData 로 저장된다.
/// </summary>
public class AchievementData
{
    public int index;
    public int sort;
    public ACHIEVEMENT_TYPE type;
    public MODE_TYPE mode;
    public int theme;

    public int clear;
    public int reward;
    public bool repeat;

    public int current;         // 현재 진행 수치
    public int max;             // 현재 목표 수치
    public int clear_count;     // 보상 받은 횟수
    public bool complete;       // 더 받을 보상 없음 (테마 업적)

    public ACHIEVEMENT_STATE state;

    public AchievementData(AchievementInfoData info_data)
    {
        index = info_data.index;
        sort = info_data.sort;
        type = info_data.type;
        mode = info_data.mode;
        theme = info_data.theme;

        ChangeState();
    }

    public void SetTableData(AchievementTableData table_data)
    {
        clear = table_data.clear;
        reward = table_data.reward;
        repeat = table_data.repeat;
        // 저장 데이터가 없으면 첫 목표는 clear
        max = table_data.clear;

        ChangeState();
    }

    public void SetSaveData(AchievementSaveData save_data)
    {
        current = save_data.current;
        max = save_data.max;
        clear_count = save_data.clear_count;
        complete = save_data.complete;

        ChangeState();
    }

    /// <summary>
    /// 수치로 상태를 다시 정한다.
    /// 완료(또는 반복 아닌 업적을 이미 받음) -> COMPLETE, 목표 달성 -> CLEAR,
    /// 한번 이상 받고 다음 목표 진행중 -> ENABLE, 그 외 -> NORMAL
    /// </summary>
    public void ChangeState()
    {
        if (complete || (repeat == false && clear_count > 0))
        {
            state = ACHIEVEMENT_STATE.COMPLETE;
        }
        else if (max > 0 && current >= max)
        {
            state = ACHIEVEMENT_STATE.CLEAR;
        }
        else if (clear_count > 0)
        {
            state = ACHIEVEMENT_STATE.ENABLE;
        }
        else
        {
            state = ACHIEVEMENT_STATE.NORMAL;
        }
    }
}
