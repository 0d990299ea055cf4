using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 데일리 미션 하나. 테이블(type, open, 뽑을 테마들) + 오늘의 스테이지와 진행 상황.
/// daily.json 에 DailySaveData.array_dailys 로 저장된다 (테마 목록은 저장 안함).
/// </summary>
public class DailyMissionData
{
    public DAILY_MISSION_TYPE type;
    public int open;            // 여는데 드는 별

    public bool isOpen;
    public bool isClear;
    public bool isGetReward;
    public int hint_count;      // 클리어 보상 힌트

    // 오늘의 스테이지
    public MODE_TYPE mode;
    public int theme_index;
    public int stage_index;

    /// <summary>
    /// 스테이지를 뽑을 테마들 (테이블에서 만들고 저장하지 않음)
    /// </summary>
    [JsonIgnore]
    public GameThemeData[] array_themes;

    public DailyMissionData() { }

    /// <summary>
    /// 테마 키(mode * 100 + theme)를 이미 읽어둔 모드/테마 데이터로 바꾼다. 없는 테마는 빼고 로그
    /// </summary>
    public DailyMissionData(TableDaily table_data)
    {
        type = table_data.type;
        open = table_data.open;

        List<GameThemeData> list_themes = new List<GameThemeData>();
        int l = table_data.themes == null ? 0 : table_data.themes.Length;
        for (int i = 0; i < l; i++)
        {
            MODE_TYPE theme_mode = (MODE_TYPE)(table_data.themes[i] / 100);
            int theme_number = table_data.themes[i] % 100;

            GameModeData mode_data = Singleton<DataManager>.Instance.stage.GetModeByType(theme_mode);
            GameThemeData theme_data = mode_data == null ? null : mode_data.GetThemeByIndex(theme_number);
            if (theme_data == null)
            {
                Debug.LogError("Daily Theme Null // " + table_data.themes[i]);
                continue;
            }
            list_themes.Add(theme_data);
        }
        array_themes = list_themes.ToArray();
    }

    /// <summary>
    /// 저장된 오늘의 스테이지와 진행 상황을 입힌다 (type, open, 테마 목록은 테이블 것 유지)
    /// </summary>
    public void SetSavedData(DailyMissionData saved_data)
    {
        isOpen = saved_data.isOpen;
        isClear = saved_data.isClear;
        isGetReward = saved_data.isGetReward;
        hint_count = saved_data.hint_count;
        mode = saved_data.mode;
        theme_index = saved_data.theme_index;
        stage_index = saved_data.stage_index;
    }
}

/// <summary>
/// daily.json 저장 형식
/// </summary>
public class DailySaveData
{
    public DateTime time;               // 데일리 미션을 바꾼 날 (자정)
    public DateTime time_daily_bonus;   // 출석 보너스를 받은 날 (자정)
    public DailyMissionData[] array_dailys;

    public DailySaveData() { }

    public DailySaveData(DataManager.DailyData daily)
    {
        time = daily.m_daily_time;
        time_daily_bonus = daily.m_daily_bonus_time;
        array_dailys = daily.m_daily_data;
    }
}
