using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameThemeData
{
    public MODE_TYPE mode;
    public int sort;
    public int index;
    public int open;
    public int clear_count;
    public int max_count;
    public string theme;
    public string info;
    public ThemeSaveData save_data;
    public bool show_clear_effect;

    public GameThemeData() { }

    public GameThemeData(MODE_TYPE mode, int index)
    {
        this.mode = mode;
        this.index = index;
    }

    public StageSaveData GetStageByIndex(int stage_index)
    {
        // Stage numbers are 1-based; stage N is first looked for at array slot N-1, and anything
        // past the array end gives null.
        if (stage_index - 1 >= save_data.stages.Length)
            return null;

        // Fast path when stages are stored in order; otherwise fall back to a linear search by
        // index.
        if (save_data.stages[stage_index - 1].index.Equals(stage_index))
        {
            return save_data.stages[stage_index - 1];
        }

        for (int i = 0, iMax = save_data.stages.Length; i < iMax; ++i)
        {
            if (save_data.stages[i].index.Equals(stage_index))
            {
                return save_data.stages[i];
            }
        }

        return null;
    }

    public void SetThemeInfoData(TableThemeInfo info_data)
    {
        theme = info_data.theme;
        info = info_data.info;
        open = info_data.open;
    }

    /// <summary>
    /// Recounts from scratch, so it can be called again after any stage changes state.
    /// </summary>
    public void CalculateClearCount()
    {
        clear_count = 0;
        for (int i = 0, iMax = save_data.stages.Length; i < iMax; ++i)
        {
            if (save_data.stages[i].isClear)
            {
                clear_count++;
            }
        }
    }

    /// <summary>
    /// Returns the slot before the first closed stage, so -1 means the first stage is closed; if
    /// every stage is open it returns the last slot.
    /// </summary>
    public int GetLastOpenStageArrayIndex()
    {
        for (int i = 0, iMax = save_data.stages.Length; i < iMax; ++i)
        {
            if (save_data.stages[i].isOpen == false)
            {
                return i - 1;
            }
        }

        return save_data.stages.Length - 1;
    }

    /// <summary>
    /// Same rule as the open scan: -1 when the first stage is not cleared, the last slot when all
    /// are cleared.
    /// </summary>
    public int GetLastClearStageArrayIndex()
    {
        for (int i = 0, iMax = save_data.stages.Length; i < iMax; ++i)
        {
            if (save_data.stages[i].isClear == false)
            {
                return i - 1;
            }
        }

        return save_data.stages.Length - 1;
    }
}

public class StageSaveData
{
    public int index;
    public bool isOpen;
    public bool isClear;
    public List<ClearBlockData> list_clear_blocks = new List<ClearBlockData>();
    public bool isHintItem;

    public StageSaveData() { }

    public StageSaveData(int index)
    {
        this.index = index;
        isOpen = false;
        isClear = false;
        // Every m_hint_stage_gap-th stage carries a hint item, so with a gap of 20 stages 20, 40
        // and 60 do; a gap of zero would throw on the modulo.
        isHintItem = index % Singleton<TableManager>.Instance.m_hint_stage_gap == 0;
        list_clear_blocks.Clear();
    }

    public void SetSaveData(StageSaveData save_data)
    {
        isOpen = save_data.isOpen;
        isClear = save_data.isClear;
        isHintItem = save_data.isHintItem;
        // Shares the list reference with the source rather than copying it.
        list_clear_blocks = save_data.list_clear_blocks;
    }
}

public class StageScrollItemData
{
    public bool isShowAds;
    public StageSaveData[] stage_data;
    public IN_HOUSE_ADS_TYPE inhouse_type;

    public StageScrollItemData()
    {
        // One scroll row holds four stages.
        stage_data = new StageSaveData[4];
    }
}

public class ThemeSaveData
{
    public int index;
    public bool isOpen;
    public bool isClear;
    public bool isGetReward;
    public StageSaveData[] stages;

    public ThemeSaveData() { }

    public ThemeSaveData(int index)
    {
        this.index = index;
        isOpen = false;
        isClear = false;
    }

    /// <summary>
    /// Only stages that already exist here receive saved state; saved stages with unknown indices
    /// are skipped, so stages must be built before this is called.
    /// </summary>
    public void SetSaveData(ThemeSaveData save_data)
    {
        isOpen = save_data.isOpen;
        isClear = save_data.isClear;

        if (save_data.stages != null)
        {
            for (int i = 0, iMax = save_data.stages.Length; i < iMax; ++i)
            {
                var stage = GetStageByIndex(save_data.stages[i].index);
                if (stage == null)
                    continue;
                stage.SetSaveData(save_data.stages[i]);
            }
        }
    }


    public StageSaveData GetStageByIndex(int index)
    {
        if (stages == null)
            return null;

        // Stage numbers are 1-based, so stage N sits at slot N-1 when the stages are stored in
        // order.
        if (stages.Length <= index - 1)
            return null;

        if (stages[index - 1].index.Equals(index))
        {
            return stages[index - 1];
        }

        for (int i = 0, iMax = stages.Length; i < iMax; ++i)
        {
            if (stages[i].index.Equals(index))
            {
                return stages[i];
            }
        }

        return null;
    }
}

public class StaticData
{
    public static int hint_reward_AD = 5;
    public static int hint_reward_clear_stage_20th = 1;
    public static int hint_reward_clear_theme = 1;
}

public struct AchievementSaveData
{
    public int index;
    public int current;
    public int max;
    public int clear_count;
    public bool complete;
    public AchievementSaveData(AchievementData orgin_data)
    {
        index = orgin_data.index;
        current = orgin_data.current;
        max = orgin_data.max;
        clear_count = orgin_data.clear_count;
        complete = orgin_data.complete;
    }
}
