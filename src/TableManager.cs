/*
 * Holds layout constants for the map and waiting-block grids, plus three table data nodes: in-app
 * products, stages and theme info. InAppData finds a product by id or index with a linear search
 * and returns null when none matches. StageData looks stages up in a dictionary keyed by mode,
 * theme and stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class TableManager : Singleton<TableManager> {
    public float m_odd_map_y;
    public float m_even_map_y;

    public int m_map_max_x = 9;
    public int m_map_max_y = 6;

    public int m_wait_max_x = 17;
    public int m_wait_max_y = 6;

    public float m_odd_map_x = -277.5f;
    public float m_even_map_x = -243.0f;

    public float m_odd_wait_block_x = -310.5f;
    public float m_odd_wait_block_y = -380.0f;
    public float m_even_wait_block_x = -276.0f;
    public float m_even_wait_block_y = -380.0f;

    public int m_tile_size_x = 88;
    public int m_tile_size_y = 79;
    public int m_tile_gap_x = 69;
    public int m_tile_gap_y = 81;
    public int m_hint_stage_gap = 20;

    [DataNode]
    public InAppData inapp { get; private set; }

    [DataNode]
    public StageData stage { get; private set; }

    [DataNode]
    public ThemeData theme { get; private set; }

    public class InAppData
    {
        public TableInApp[] array_inapp;

        /// <summary>
        /// Compares ids with string ==, which is ordinal and case-sensitive; the first match wins.
        /// </summary>
        public TableInApp getInappDataByID(string id)
        {
            TableInApp result = null;

            for (int i = 0, iMax = array_inapp.Length; i < iMax; ++i)
            {
                if (array_inapp[i].id == id)
                {
                    result = array_inapp[i];
                    break;
                }
            }

            return result;
        }

        public TableInApp getInappDataByIndex(int index)
        {
            TableInApp result = null;

            for (int i = 0, iMax = array_inapp.Length; i < iMax; ++i)
            {
                if (array_inapp[i].index == index)
                {
                    result = array_inapp[i];
                    break;
                }
            }

            return result;
        }
    }

    public class StageData
    {
        public Dictionary<string, TableStage> dic_stage = new Dictionary<string, TableStage>();

        public TableStage GetStageData(MODE_TYPE mode, int theme, int stage)
        {
            // Keys take the form mode_theme_stage, with the mode written as its integer value;
            // mode 1, theme 2, stage 5 gives "1_2_5". The indexer throws KeyNotFoundException when
            // no stage has that key.
            string index = string.Format("{0}_{1}_{2}", (int)mode, theme, stage);
            return dic_stage[index];
        }
    }

    public class ThemeData
    {
        public TableThemeInfo[] array_theme_info;
    }
}
