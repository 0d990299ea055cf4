/*
 * Benchmarks stage table loading. Start initializes the managers through DataNode, then loads
 * every mode's themes from JSON or BinaryFormatter resources, depending on load_binary, and logs
 * the elapsed real time. Both loaders read the mode list from Tables/info. They rebuild
 * DataManager's mode, theme and stage save data and register every stage in TableManager's stage
 * dictionary. SetWrite writes a theme table in the binary form that LoadBinaryStageData reads.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class TestLoadFile : MonoBehaviour
{
    public bool load_binary = false;

    void Start()
    {
        // Both managers go through DataNode.Init before any loader touches their stage members.
        DataNode.Init(TableManager.Instance);
        DataNode.Init(DataManager.Instance);

        // realtimeSinceStartup ignores timeScale, so the logged time is real seconds spent
        // loading.
        float cur_time = Time.realtimeSinceStartup;

        if (load_binary)
            LoadBinaryStageData();
        else
            LoadStageData();

        Debug.LogError("Time = " + (Time.realtimeSinceStartup - cur_time));
    }

    /// <summary>
    /// Replaces DataManager's mode array with one GameModeData per info entry, each with one
    /// GameThemeData per entry in theme_index. Each theme gets fresh save data with one
    /// StageSaveData per stage in its table.
    /// </summary>
    void LoadStageData()
    {
        TextAsset textasset_info = Resources.Load<TextAsset>("Tables/info");
        TableModeInfo[] mode_infos = JsonConvert.DeserializeObject<TableModeInfo[]>(textasset_info.text);

        DataManager.Instance.stage.m_mode_data = new GameModeData[mode_infos.Length];

        for (int i = 0, cnt = mode_infos.Length; i < cnt; i++)
        {
            DataManager.Instance.stage.m_mode_data[i] = new GameModeData((MODE_TYPE)mode_infos[i].index);
            DataManager.Instance.stage.m_mode_data[i].themes = new GameThemeData[mode_infos[i].theme_index.Length];

            GameModeData mode_data = DataManager.Instance.stage.m_mode_data[i];

            for (int j = 0, theme_cnt = mode_infos[i].theme_index.Length; j < theme_cnt; j++)
            {
                mode_data.themes[j] = new GameThemeData(mode_data.mode, mode_infos[i].theme_index[j]);

                GameThemeData data = mode_data.themes[j];

                // For example, mode index 1 and theme 3 load Resources/Tables/mode_1/theme_3.
                TextAsset textasset = Resources.Load<TextAsset>(string.Format("Tables/mode_{0}/theme_{1}", mode_infos[i].index, mode_infos[i].theme_index[j]));
                TableTheme table = JsonConvert.DeserializeObject<TableTheme>(textasset.text);

                data.save_data = new ThemeSaveData(mode_infos[i].theme_index[j]);
                data.save_data.stages = new StageSaveData[table.stages.Length];

                for (int z = 0, stage_cnt = table.stages.Length; z < stage_cnt; z++)
                {
                    data.save_data.stages[z] = new StageSaveData(table.stages[z].index);
                    // The key joins the mode index, the theme table's own index and the stage
                    // index; for example, 1, 3 and 7 give "1_3_7".
                    string key = string.Format("{0}_{1}_{2}", mode_infos[i].index, table.index, table.stages[z].index);

                    // Assigning through the indexer overwrites an existing key instead of
                    // throwing, so the last stage with a repeated key wins.
                    TableManager.Instance.stage.dic_stage[key] = table.stages[z];
                }
            }
        }
    }

    void LoadBinaryStageData()
    {
        TextAsset textasset_info = Resources.Load<TextAsset>("Tables/info");
        TableModeInfo[] mode_infos = JsonConvert.DeserializeObject<TableModeInfo[]>(textasset_info.text);

        DataManager.Instance.stage.m_mode_data = new GameModeData[mode_infos.Length];

        for (int i = 0, cnt = mode_infos.Length; i < cnt; i++)
        {
            DataManager.Instance.stage.m_mode_data[i] = new GameModeData((MODE_TYPE)mode_infos[i].index);
            DataManager.Instance.stage.m_mode_data[i].themes = new GameThemeData[mode_infos[i].theme_index.Length];

            GameModeData mode_data = DataManager.Instance.stage.m_mode_data[i];

            for (int j = 0, theme_cnt = mode_infos[i].theme_index.Length; j < theme_cnt; j++)
            {
                mode_data.themes[j] = new GameThemeData(mode_data.mode, mode_infos[i].theme_index[j]);

                GameThemeData data = mode_data.themes[j];

                // Same walk as LoadStageData, but each theme is read from the TextAsset's raw
                // bytes under Tables/Binary and deserialized with BinaryFormatter.
                TextAsset textasset = Resources.Load<TextAsset>(string.Format("Tables/Binary/mode_{0}/theme_{1}", mode_infos[i].index, mode_infos[i].theme_index[j]));

                Stream _stream = new MemoryStream(textasset.bytes);
                BinaryFormatter _bFormatter = new BinaryFormatter();
                TableTheme table = (TableTheme)_bFormatter.Deserialize(_stream);


                data.save_data = new ThemeSaveData(mode_infos[i].theme_index[j]);
                data.save_data.stages = new StageSaveData[table.stages.Length];

                for (int z = 0, stage_cnt = table.stages.Length; z < stage_cnt; z++)
                {
                    data.save_data.stages[z] = new StageSaveData(table.stages[z].index);
                    string key = string.Format("{0}_{1}_{2}", mode_infos[i].index, table.index, table.stages[z].index);

                    TableManager.Instance.stage.dic_stage[key] = table.stages[z];
                }
            }
        }
    }

    /// <summary>
    /// Serializes one theme table with BinaryFormatter into Assets/Resources/Tables/Binary.
    /// FileMode.Create overwrites an existing file, and the .txt extension lets Resources load it
    /// back as a TextAsset.
    /// </summary>
    void SetWrite(TableTheme table, string file_name)
    {
        FileStream _fStream = new FileStream(Application.dataPath + string.Format("/Resources/Tables/Binary/{0}.txt", file_name), FileMode.Create, FileAccess.Write);
        
        BinaryFormatter _bFormatter = new BinaryFormatter();
        _bFormatter.Serialize(_fStream, table);

        _fStream.Close();
    }
}
