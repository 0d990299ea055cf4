/*
 * Runs the startup scene: after an optional permission popup it fades a logo in and out,
 * initializes the ad, play-services and analytics managers, then fills the DataManager and
 * TableManager singletons from bundled JSON tables and saved files before loading the Main scene.
 * LoadJsonData calls the loaders in a fixed order because later steps read what earlier ones
 * built: stage structures first, then theme info, saves, sort order and open state, then the
 * one-time checks guarded by PlayerPrefs flags. A loading slider advances once per theme plus
 * three extra steps, and StartIntro waits on m_isloadingdata to know when loading is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Networking;

public class Intro : MonoBehaviour
{
    public Transform m_trans_slider_handle;
    public Slider m_slider_loading;
    /// <summary>
    /// Set to true only as the last step of LoadJsonData; StartIntro waits on it before continuing.
    /// </summary>
    private bool m_isloadingdata = false;

    private string url = "http://203.0.113.7:8080/Tables/Studio/BlockPuzzleHexa/";

    /// <summary>
    /// m_slider_current counts ChangeLoadingSlider calls, and m_slider_max is the total number of
    /// calls LoadStageData expects, so their ratio runs from 0 to 1.
    /// </summary>
    private float m_slider_current = 0.0f;
    private float m_slider_max = 0.0f;

    public TestPopupPermission test_permission;
    public Image img_logo;
    public GameObject m_obj_loding;

    /// <summary>
    /// Order matters: LoadTableStageData, LoadSaveStageData and the later steps walk m_mode_data,
    /// which only exists once LoadStageData has finished; CheckAddGetStar and
    /// SendAnalyticsQuestData need the achievements from LoadAchievementData.
    /// </summary>
    private IEnumerator LoadJsonData()
    {
        m_isloadingdata = false;
        // Waits for the whole coroutine, because LoadStageData yields a frame after each theme.
        yield return StartCoroutine(LoadStageData());
        LoadTableStageData();
        LoadSaveStageData();
        SetThemeListSort();
        CalculateModeThemeOpen();
        LoadInappData();
        LoadTranslateData();
        LoadAchievementData();
        LoadDailyQuestData();
        // These two slider steps plus the one at the start of LoadStageData are the 3 extra steps
        // added to m_slider_max.
        ChangeLoadingSlider();
        // Yielding a frame lets the slider update appear before the next group of work.
        yield return null;
        CheckDontOpenTheme();
        CheckAddGetStar();
        CheckClearTheme();
        SendAnalyticsQuestData();
        ChangeLoadingSlider();
        yield return null;

        m_isloadingdata = true;
    }
    /// <summary>
    /// Advances the bar by one step and pulses the handle: even counts scale it to 1.2, odd counts
    /// restore it. For example, with m_slider_max 25 the third call gives value 3/25 = 0.12 and
    /// normal scale.
    /// </summary>
    private void ChangeLoadingSlider()
    {
        m_slider_current++;
        if (m_slider_current % 2.0f == 0.0f)
        {
            m_trans_slider_handle.localScale = new Vector3(1.2f, 1.2f, 1.0f);
        }
        else
        {
            m_trans_slider_handle.localScale = Vector3.one;
        }
        m_slider_loading.value = m_slider_current / m_slider_max;
    }
    /// <summary>
    /// Builds one AchievementData per entry in the mission table, adds the matching achievement
    /// table row and saved progress, each matched on index, then orders the array by sort.
    /// </summary>
    private void LoadAchievementData()
    {
        string path = string.Format("{0}/{1}/mission.gg", Application.persistentDataPath, "Data");
        string data = FileInOut.ReadFile(path, true);
        TextAsset assets_mission = Resources.Load<TextAsset>("Tables/mission");
        AchievementInfoData[] array_mission = JsonConvert.DeserializeObject<AchievementInfoData[]>(assets_mission.text);
        TextAsset assets_achievement = Resources.Load<TextAsset>("Tables/achievement");
        AchievementTableData[] array_achievement = JsonConvert.DeserializeObject<AchievementTableData[]>(assets_achievement.text);


        // Deserialization can yield null, for example when nothing has been saved yet, which is
        // why the save lookup below is guarded.
        AchievementSaveData[] savedatas = JsonConvert.DeserializeObject<AchievementSaveData[]>(data);

        Singleton<DataManager>.Instance.achievement.m_achievement_datas = new AchievementData[array_mission.Length];
        for (int i = 0; i < Singleton<DataManager>.Instance.achievement.m_achievement_datas.Length; i++)
        {
            Singleton<DataManager>.Instance.achievement.m_achievement_datas[i] = new AchievementData(array_mission[i]);
            int index = Singleton<DataManager>.Instance.achievement.m_achievement_datas[i].index;
            // Only the first table row with the same index is used; an achievement without a match
            // keeps whatever the constructor set.
            for (int j = 0; j < array_achievement.Length; j++)
            {
                if(index == array_achievement[j].index)
                {
                    Singleton<DataManager>.Instance.achievement.m_achievement_datas[i].SetTableData(array_achievement[j]);
                    break;
                }
            }

            if(null != savedatas)
            {
                for (int j = 0; j < savedatas.Length; j++)
                {
                    if (index == savedatas[j].index)
                    {
                        Singleton<DataManager>.Instance.achievement.m_achievement_datas[i].SetSaveData(savedatas[j]);
                        break;
                    }
                }
            }

        }
        // Array.Sort is not stable, so achievements with equal sort values may end up in any
        // order.
        Array.Sort(Singleton<DataManager>.Instance.achievement.m_achievement_datas,
                (x, y) =>
                {
                    return x.sort.CompareTo(y.sort);
                });
    }

    /// <summary>
    /// Builds the mode and theme structure from the info table and registers every stage in the
    /// TableManager stage dictionary, yielding one frame per theme so the loading slider can move.
    /// </summary>
    private IEnumerator LoadStageData()
    {
        TextAsset info_assets = Resources.Load<TextAsset>("Tables/info");
        TableModeInfo[] array_info = JsonConvert.DeserializeObject<TableModeInfo[]>(info_assets.text);


        Singleton<DataManager>.Instance.stage.m_mode_data = new GameModeData[array_info.Length];

        for (int i = 0; i < array_info.Length; i++)
        {
            // The slider total is the number of themes across all modes plus 3; for example, modes
            // with 10 and 12 themes give 25.
            m_slider_max += array_info[i].theme_index.Length;
        }
        m_slider_max += 3f;
        ChangeLoadingSlider();
        yield return null;

        for (int i = 0; i < array_info.Length; i++)
        {
            // Mode types are taken directly from the index values in the info table.
            Singleton<DataManager>.Instance.stage.m_mode_data[i] = new GameModeData((MODE_TYPE)(array_info[i].index));
            Singleton<DataManager>.Instance.stage.m_mode_data[i].themes = new GameThemeData[array_info[i].theme_index.Length];
            var mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            for (int j = 0; j < array_info[i].theme_index.Length; j++)
            {
                mode.themes[j] = new GameThemeData(mode.mode, array_info[i].theme_index[j]);
                var theme = mode.themes[j];

                
                // Each theme has its own table at Tables/mode_{mode}/theme_{theme}, for example
                // Tables/mode_1/theme_3.
                TextAsset theme_asset = Resources.Load<TextAsset>(string.Format("Tables/mode_{0}/theme_{1}", array_info[i].index, array_info[i].theme_index[j]));
                TableTheme theme_data = JsonConvert.DeserializeObject<TableTheme>(theme_asset.text);

                //Stage
                theme.save_data = new ThemeSaveData(array_info[i].theme_index[j]);
                theme.save_data.stages = new StageSaveData[theme_data.stages.Length];
                for (int k = 0; k < theme_data.stages.Length; k++)
                {
                    theme.save_data.stages[k] = new StageSaveData(theme_data.stages[k].index);

                    // The key is mode, theme and stage index joined by underscores, for example
                    // "1_3_7"; the theme part comes from the theme table's own index, and a
                    // repeated key overwrites the earlier stage.
                    string key = string.Format("{0}_{1}_{2}", array_info[i].index, theme_data.index, theme_data.stages[k].index);
                    Singleton<TableManager>.Instance.stage.dic_stage[key] = theme_data.stages[k];
                }
                ChangeLoadingSlider();
                yield return null;
            }
        }
    }
    private IEnumerator LoadBinaryStageData()
    {
        TextAsset info_assets = Resources.Load<TextAsset>("Tables/info");
        TableModeInfo[] array_info = JsonConvert.DeserializeObject<TableModeInfo[]>(info_assets.text);


        Singleton<DataManager>.Instance.stage.m_mode_data = new GameModeData[array_info.Length];

        for (int i = 0; i < array_info.Length; i++)
        {
            m_slider_max += array_info[i].theme_index.Length;
        }
        m_slider_max += 3f;
        ChangeLoadingSlider();
        yield return null;

        for (int i = 0; i < array_info.Length; i++)
        {
            Singleton<DataManager>.Instance.stage.m_mode_data[i] = new GameModeData((MODE_TYPE)(array_info[i].index));
            Singleton<DataManager>.Instance.stage.m_mode_data[i].themes = new GameThemeData[array_info[i].theme_index.Length];
            var mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            for (int j = 0; j < array_info[i].theme_index.Length; j++)
            {
                mode.themes[j] = new GameThemeData(mode.mode, array_info[i].theme_index[j]);
                var theme = mode.themes[j];


                TextAsset text_asset = Resources.Load<TextAsset>(string.Format("Tables/Binary/mode_{0}/theme_{1}", array_info[i].index, array_info[i].theme_index[j]));
                System.IO.Stream st = new System.IO.MemoryStream(text_asset.bytes);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                TableTheme theme_data = (TableTheme)bf.Deserialize(st);

                //Stage
                theme.save_data = new ThemeSaveData(array_info[i].theme_index[j]);
                theme.save_data.stages = new StageSaveData[theme_data.stages.Length];
                for (int k = 0; k < theme_data.stages.Length; k++)
                {
                    theme.save_data.stages[k] = new StageSaveData(theme_data.stages[k].index);

                    string key = string.Format("{0}_{1}_{2}", array_info[i].index, theme_data.index, theme_data.stages[k].index);
                    Singleton<TableManager>.Instance.stage.dic_stage[key] = theme_data.stages[k];
                }
                ChangeLoadingSlider();
                yield return null;
            }
        }
    }
    /// <summary>
    /// Overlays saved progress from persistentDataPath/Data onto the theme save records made by
    /// LoadStageData, then restores each mode's open flag from mode.json.
    /// </summary>
    private void LoadSaveStageData()
    {
        string base_path = string.Format("{0}/{1}/", Application.persistentDataPath, "Data");
        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            for (int j = 0; j < mode.themes.Length; j++)
            {
                var theme = mode.themes[j];

                // The file name is "theme", the mode number and a two-digit theme index; mode 1
                // theme 3 reads theme103.json.
                string path = string.Format("{0}theme{1}{2:D2}.json", base_path, (int)mode.mode, theme.index);
                string data = FileInOut.ReadFile(path, true);

                // When deserialization yields null, the theme keeps the defaults from
                // LoadStageData.
                ThemeSaveData savedata = JsonConvert.DeserializeObject<ThemeSaveData>(data);
                if(savedata == null)
                {
                    continue;
                }
                theme.save_data.SetSaveData(savedata);
            }
            
        }

        string mode_path = string.Format("{0}/{1}/mode.json", Application.persistentDataPath, "Data");
        string mode_data = FileInOut.ReadFile(mode_path, true);

        ModeSaveData[] savedatas = JsonConvert.DeserializeObject<ModeSaveData[]>(mode_data);
        // Without saved mode data the open flags stay as they are; CalculateModeThemeOpen can
        // still open modes later.
        if(null == savedatas || savedatas.Length == 0)
        {
            return;
        }

        for (int i = 0; i < savedatas.Length; i++)
        {
            // Saved modes with no matching loaded mode are skipped.
            var mode = Singleton<DataManager>.Instance.stage.GetModeByType(savedatas[i].mode);

            if (mode != null)
            {
                mode.isOpen = savedatas[i].isOpen;
            }
        }

    }

    /// <summary>
    /// Attaches each theme's info row from the theme table; a theme without a row is logged and
    /// left without info.
    /// </summary>
    private void LoadTableStageData()
    {
        // Theme Info
        TextAsset assets_theme = Resources.Load<TextAsset>("Tables/theme");
        TableThemeInfo[] array_theme_info = JsonConvert.DeserializeObject<TableThemeInfo[]>(assets_theme.text);

        //테이블데이터 셋팅
        TableThemeInfo themeinfo_data = null;
        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            for (int j = 0; j < mode.themes.Length; j++)
            {
                GameThemeData theme = mode.themes[j];

                themeinfo_data = GetThemeInfoData(array_theme_info, (int)mode.mode, theme.index);
                if (themeinfo_data == null)
                {
                    Debug.LogError("Theme Info Null(LoadTableData)");
                    continue;
                }
                theme.SetThemeInfoData(themeinfo_data);
            }
        }


    }
    /// <summary>
    /// Builds the lookup key by writing the mode number followed by a two-digit theme index and
    /// parsing it: mode 2 theme 5 gives "205", so 205; returns the first row with that index, or
    /// null when none matches.
    /// </summary>
    private TableThemeInfo GetThemeInfoData(TableThemeInfo[] array_theme_info, int mode_index, int theme_index)
    {
        int index = -1;
        if (int.TryParse(string.Format("{0}{1:D2}", mode_index, theme_index), out index))
        {
            for (int i = 0; i < array_theme_info.Length; i++)
            {
                if (array_theme_info[i].index == index)
                {
                    return array_theme_info[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reads a sort table for each of the three modes, gives every theme its order value, and
    /// reorders each mode's themes array by that value.
    /// </summary>
    private void SetThemeListSort()
    {
        TextAsset assets_sort_classic = Resources.Load<TextAsset>("Tables/sort_classic");
        TableThemeSort[] array_theme_sort_classic = JsonConvert.DeserializeObject<TableThemeSort[]>(assets_sort_classic.text);
        for (int i = 0; i < array_theme_sort_classic.Length; i++)
        {
            // SetThemeIndex fills theme_index on each row, which the matching loop below compares
            // against.
            array_theme_sort_classic[i].SetThemeIndex();
        }

        TextAsset assets_sort_double = Resources.Load<TextAsset>("Tables/sort_double");
        TableThemeSort[] array_theme_sort_double = JsonConvert.DeserializeObject<TableThemeSort[]>(assets_sort_double.text);
        for (int i = 0; i < array_theme_sort_double.Length; i++)
        {
            array_theme_sort_double[i].SetThemeIndex();
        }

        TextAsset assets_sort_trick = Resources.Load<TextAsset>("Tables/sort_trick");
        TableThemeSort[] array_theme_sort_trick = JsonConvert.DeserializeObject<TableThemeSort[]>(assets_sort_trick.text);
        for (int i = 0; i < array_theme_sort_trick.Length; i++)
        {
            array_theme_sort_trick[i].SetThemeIndex();
        }

        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];

            // Only CLASSIC, DOUBLE and TRICK have a sort table here.
            TableThemeSort[] array_sort = null;
            switch (mode.mode)
            {
                case MODE_TYPE.CLASSIC:
                    array_sort = array_theme_sort_classic;
                    break;
                case MODE_TYPE.DOUBLE:
                    array_sort = array_theme_sort_double;
                    break;
                case MODE_TYPE.TRICK:
                    array_sort = array_theme_sort_trick;
                    break;
            }

            for (int j = 0; j < mode.themes.Length; j++)
            {
                GameThemeData theme = mode.themes[j];

                // A theme missing from its sort table gets order 0 and so sorts to the front.
                int order = 0;
                for (int k = 0; k < array_sort.Length; k++)
                {
                    if (array_sort[k].theme_index == theme.index)
                    {
                        order = array_sort[k].order;
                        break;
                    }
                }
                theme.sort = order;
            }

            // After this sort, themes[0] is the theme with the lowest order, which
            // CheckDontOpenTheme relies on; like all Array.Sort calls it is not stable for equal
            // values.
            Array.Sort(mode.themes,
                (x, y) =>
                {
                    return x.sort.CompareTo(y.sort);
                });
        }
    }

    /// <summary>
    /// Derives open state from table data and saves: themes whose open value is 0 are opened, the
    /// first stage of every theme is opened, the next stage after a cleared one is unlocked, and a
    /// mode opens when its theme with index 1 is open.
    /// </summary>
    private void CalculateModeThemeOpen()
    {
        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];

            // Found by theme index, not array position, because the sort above may have moved
            // theme 1 away from slot 0.
            GameThemeData theme1 = null;
            for (int j = 0; j < mode.themes.Length; j++)
            {
                GameThemeData theme = mode.themes[j];
                if(theme.index == 1)
                {
                    theme1 = theme;
                }
                
                if(theme.open == 0)
                {
                    theme.save_data.isOpen = true;
                }

                // Opening stage 0 first is what makes the loop below safe at k = 0: its isOpen
                // check fails, so stages[k - 1] is never read with k - 1 = -1.
                if(theme.save_data.stages.Length > 0)
                {
                    theme.save_data.stages[0].isOpen = true;
                }
                // Unlocks at most one stage per theme per run: the first closed stage whose
                // predecessor is cleared. For example, with stages 0 to 2 cleared and stage 3
                // closed, stage 3 opens and the loop stops.
                for (int k = 0; k < theme.save_data.stages.Length; k++)
                {
                    if (!theme.save_data.stages[k].isOpen && theme.save_data.stages[k - 1].isClear)
                    {
                        theme.save_data.stages[k].isOpen = true;
                        break;
                    }
                }

                // Runs after the unlock so the clear count reflects the final stage states.
                theme.CalculateClearCount();
            }
            // A mode can be opened here but is never closed, so an open flag restored from
            // mode.json is kept.
            if (theme1 != null && theme1.save_data.isOpen)
            {
                mode.isOpen = true;
            }


        }
    }
    private void LoadInappData()
    {
        TextAsset assets = Resources.Load<TextAsset>("Tables/inapp");
        // Replaces the whole in-app product table in the TableManager.
        Singleton<TableManager>.Instance.inapp.array_inapp = JsonConvert.DeserializeObject<TableInApp[]>(assets.text);
    }

    private void LoadTranslateData()
    {
        TextAsset assets = Resources.Load<TextAsset>("Tables/language");
        TableLanguageData[] array = JsonConvert.DeserializeObject<TableLanguageData[]>(assets.text);

        // Fills one dictionary per language from the same key; a repeated key keeps the values of
        // its last row.
        for (int i = 0; i < array.Length; i++)
        {
            Singleton<TranslateManager>.Instance.dic_korean[array[i].key] = array[i].KO;
            Singleton<TranslateManager>.Instance.dic_english[array[i].key] = array[i].EN;
            Singleton<TranslateManager>.Instance.dic_spanish[array[i].key] = array[i].ES;
            Singleton<TranslateManager>.Instance.dic_russian[array[i].key] = array[i].RU;
            Singleton<TranslateManager>.Instance.dic_chinese[array[i].key] = array[i].ZH;
            Singleton<TranslateManager>.Instance.dic_hindi[array[i].key] = array[i].HI;
            Singleton<TranslateManager>.Instance.dic_german[array[i].key] = array[i].DE;
            Singleton<TranslateManager>.Instance.dic_japanese[array[i].key] = array[i].JA;
            Singleton<TranslateManager>.Instance.dic_french[array[i].key] = array[i].FR;
            Singleton<TranslateManager>.Instance.dic_indonesio[array[i].key] = array[i].ID;
            Singleton<TranslateManager>.Instance.dic_portuguese[array[i].key] = array[i].PT;
        }
    }

    /// <summary>
    /// Builds daily missions from the table, lets ChangeDailyMissionData work from a placeholder
    /// time, overlays saved times and progress when a save exists, then checks whether a new day's
    /// missions are due.
    /// </summary>
    private void LoadDailyQuestData()
    {
        TextAsset assets = Resources.Load<TextAsset>("Tables/daily");
        TableDaily[] array_daily = JsonConvert.DeserializeObject<TableDaily[]>(assets.text);

        Singleton<DataManager>.Instance.daily.m_daily_data = new DailyMissionData[array_daily.Length];
        // A fixed past value, so a player without a save is treated as last active long ago.
        Singleton<DataManager>.Instance.daily.m_daily_time = new DateTime(1986, 10, 20);//아무값이나
        for (int i = 0; i < array_daily.Length; i++)
        {
            Singleton<DataManager>.Instance.daily.m_daily_data[i] = new DailyMissionData(array_daily[i]);
        }
        Singleton<DataManager>.Instance.daily.ChangeDailyMissionData();

        string path = string.Format("{0}/{1}/daily.json", Application.persistentDataPath, "Data");
        string data = FileInOut.ReadFile(path, true);
        DailySaveData savedata = JsonConvert.DeserializeObject<DailySaveData>(data);
        // Without a save, the placeholder time stays and CheckNewDayMission works from it.
        if (savedata != null)
        {
            Singleton<DataManager>.Instance.daily.m_daily_time = savedata.time;
            Singleton<DataManager>.Instance.daily.m_daily_bonus_time = savedata.time_daily_bonus;

            //저장된 데이타 입히기
            if (savedata.array_dailys != null)
            {
                for (int i = 0; i < savedata.array_dailys.Length; i++)
                {
                    // Saved entries are matched by mission type; SetSavedData is called on the
                    // result without a null check.
                    DailyMissionData daily = Singleton<DataManager>.Instance.daily.GetDailyDataByType(savedata.array_dailys[i].type);
                    daily.SetSavedData(savedata.array_dailys[i]);
                }
            }


        }
        // Runs last so it sees the restored times rather than the placeholder.
        Singleton<DataManager>.Instance.daily.CheckNewDayMission();

    }

    private string ConvertUTF8(WWW www)
    {
        // Decodes the downloaded bytes as UTF-8, starting after the first three bytes.
        return System.Text.Encoding.UTF8.GetString(www.bytes, 3, www.bytes.Length - 3);
    }

    /// <summary>
    /// Makes sure every open mode has its first theme in sort order open, and saves all theme data
    /// only when something changed.
    /// </summary>
    private void CheckDontOpenTheme()
    {
        bool is_change = false;

        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            if (mode.isOpen)
            {
                if (!mode.themes[0].save_data.isOpen)
                {
                    mode.themes[0].save_data.isOpen = true;
                    is_change = true;
                }
            }

        }
        if(is_change)
        {
            Singleton<DataManager>.Instance.stage.SaveAllThemeData();
        }
    }

    /// <summary>
    /// One-time pass guarded by a PlayerPrefs flag: counts every cleared stage as one star across
    /// all modes and themes, sets that total on the GET_STAR achievement and saves it. Later runs
    /// skip it once the flag is 1.
    /// </summary>
    private void CheckAddGetStar()
    {
        bool check_get_star = PlayerPrefs.GetInt("CHECK_GET_CLEAR_STAR_COUNT", 0) == 1;

        if (check_get_star)
        {
            return;
        }

        int get_star_count = 0;

        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            for (int j = 0; j < mode.themes.Length; j++)
            {
                GameThemeData theme = mode.themes[j];
                for (int k = 0; k < theme.save_data.stages.Length; k++)
                {
                    StageSaveData stage = theme.save_data.stages[k];
                    if (stage.isClear)
                    {
                        get_star_count++;
                    }
                }
            }
        }

        // Sets the count instead of adding to it, so running the pass twice would not double the
        // stars.
        AchievementData achi = Singleton<DataManager>.Instance.achievement.getAchievementByType(ACHIEVEMENT_TYPE.GET_STAR);
        achi.current = get_star_count;
        achi.ChangeState();
        Singleton<DataManager>.Instance.achievement.SaveAchievementData();
        PlayerPrefs.SetInt("CHECK_GET_CLEAR_STAR_COUNT", 1);

    }

    /// <summary>
    /// One-time pass guarded by a PlayerPrefs flag: reports each cleared theme to the achievement
    /// system, then saves achievements and sets the flag.
    /// </summary>
    private void CheckClearTheme()
    {
        bool check_clear_theme = PlayerPrefs.GetInt("CHECK_GET_CLEAR_THEME", 0) == 1;
        if (check_clear_theme)
        {
            return;
        }

        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
            for (int j = 0; j < mode.themes.Length; j++)
            {
                var theme = mode.themes[j];
                if (theme.save_data.isClear)
                {
                    Singleton<DataManager>.Instance.achievement.ClearTheme(mode.mode, theme.index);
                }
            }
        }
        Singleton<DataManager>.Instance.achievement.SaveAchievementData();
        PlayerPrefs.SetInt("CHECK_GET_CLEAR_THEME", 1);
    }

    /// <summary>
    /// One-time pass guarded by a PlayerPrefs flag: sends an analytics event for each cleared theme
    /// and one for each star milestone already reached, then sets the flag.
    /// </summary>
    private void SendAnalyticsQuestData()
    {
        if (PlayerPrefs.GetInt("GET_SEND_ANALYTICS_QUEST", 0) == 0)
        {
            for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
            {
                GameModeData mode = Singleton<DataManager>.Instance.stage.m_mode_data[i];
                for (int j = 0; j < mode.themes.Length; j++)
                {
                    var theme = mode.themes[j];

                    if (theme.save_data.isClear)
                    {
                        Singleton<AnalyticsManager>.Instance.SendQuestTheme(mode.mode, theme.index);
                    }
                }
            }
            AchievementData achi = Singleton<DataManager>.Instance.achievement.getAchievementByType(ACHIEVEMENT_TYPE.GET_STAR);
            // Integer division gives the milestones reached; for example, current 25 with clear 10
            // gives 2, so milestones 1 and 2 are sent.
            int quest_count = achi.current / achi.clear;
            for(int i=0;i<quest_count;i++)
            {
                Singleton<AnalyticsManager>.Instance.SendQuestStar(i+1);
            }

            PlayerPrefs.SetInt("GET_SEND_ANALYTICS_QUEST", 1);
        }

    }

    private void TestClearTheme()
    {
        for (int i = 0; i < Singleton<DataManager>.Instance.stage.m_mode_data.Length; i++)
        {
            for (int j = 0; j < Singleton<DataManager>.Instance.stage.m_mode_data[i].themes.Length; j++)
            {
                for (int k = 0; k < Singleton<DataManager>.Instance.stage.m_mode_data[i].themes[j].save_data.stages.Length; k++)
                {
                    if (k != Singleton<DataManager>.Instance.stage.m_mode_data[i].themes[j].save_data.stages.Length - 1)
                    {
                        Singleton<DataManager>.Instance.stage.m_mode_data[i].themes[j].save_data.stages[k].isOpen = true;
                        Singleton<DataManager>.Instance.stage.m_mode_data[i].themes[j].save_data.stages[k].isClear = true;



                    }
                    else
                    {
                        Singleton<DataManager>.Instance.stage.m_mode_data[i].themes[j].save_data.stages[k].isOpen = true;
                    }

                }
            }
        }
    }


    /// <summary>
    /// Hides the loading UI and makes the logo fully transparent, then starts StartIntro at once
    /// when permissions are ready, or from the permission popup's completion callback.
    /// </summary>
    IEnumerator Start()
    {

        m_obj_loding.SetActive(false);
        img_logo.color = new Color(1f, 1f, 1f, 0f);

        test_permission.Init();
        if (!test_permission.IsReadyPermissions())
        {
            test_permission.m_obj_popup.SetActive(true);
            // The popup gets a frame to appear before the completion callback is set and the
            // permission check starts.
            yield return null;
            test_permission.m_complete = () =>
            {
                StartCoroutine(StartIntro());
            };
            test_permission.CheckPermissions();
        }
        else
        {
            StartCoroutine(StartIntro());
        }





    }

    /// <summary>
    /// Fades the logo in and out over about one second each, initializes services, waits for
    /// LoadJsonData, finishes setup and loads the Main scene.
    /// </summary>
    private IEnumerator StartIntro()
    {
        DataNode.Init(Singleton<TableManager>.Instance);
        DataNode.Init(Singleton<DataManager>.Instance);
        // The fade in stops once time reaches 1 or a little past it, and the fade out counts down
        // from there to 0 or slightly below.
        float time = 0.0f;
        while (time < 1.0f)
        {
            time += Time.deltaTime;
            img_logo.color = new Color(1f, 1f, 1f, time);
            yield return null;
        }
        while (time > 0.0f)
        {
            time -= Time.deltaTime;
            img_logo.color = new Color(1f, 1f, 1f, time);
            yield return null;
        }


        // These managers are initialized before data loading; DataManager.Init and
        // InAppManager.Init come after it.
        AdManager.Instance.Init();
        GPGSManager.Instance.Init();
        Singleton<AnalyticsManager>.Instance.Init();
        StartCoroutine(LoadJsonData());
        m_obj_loding.SetActive(true);
        // Polled once per frame until LoadJsonData sets the flag as its last step.
        yield return new WaitUntil(() =>
        {
            return m_isloadingdata == true;
        });
        m_obj_loding.SetActive(false);
        Singleton<DataManager>.Instance.Init();
        InAppManager.Instance.Init();
        // Logs in to Google Play Games only when a PlayerPrefs flag is set to 1.
        if(PlayerPrefs.GetInt("KEY_GOOGLE_LOGIN_ENABLE", 0) == 1)
        {
            GPGSManager.Instance.Login();
        }   
        // Runs after the data load, so the remove-ads flag ShowBanner reads is already in the
        // DataManager.
        AdManager.Instance.ShowBanner();

        SceneManager.LoadScene("Main");
    }

}
