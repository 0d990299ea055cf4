/*
 * Central game state, reached as a singleton. Simple settings and the star and hint balances are
 * kept in PlayerPrefs, while three nested nodes hold achievements, daily missions and stage
 * progress and write themselves as JSON files under persistentDataPath/Data. Setters update the
 * field, write it straight through to storage and raise an event so listeners can refresh. Init
 * must run before anything else, because it fills the language list that SetLanguage needs and
 * then loads every stored value. A stage clear in StageData pays out stars and hints through the
 * achievement node and back into this class's counters.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// PlayerPrefs keys that LoadData reads and the matching setters write; changing a key's string
    /// leaves values already saved under the old string unread.
    /// </summary>
    public const string KEY_GET_SHOW_RATING_POPUP = "KEY_GET_SHOW_RATING_POPUP";
    public const string KEY_GET_STAR_COUNT = "KEY_GET_STAR_COUNT";
    public const string KEY_GET_HINT_COUNT = "KEY_GET_HINT_COUNT";
    public const string KEY_GET_LANGUAGE = "KEY_GET_LANGUAGE";
    public const string KEY_GET_BGM_ON = "KEY_GET_BGM_ON";
    public const string KEY_GET_SFX_ON = "KEY_GET_SFX_ON";
    public const string KEY_GET_LOAD_CLEAR_DATA = "KEY_GET_LOAD_CLEAR_DATA";
    public const string KEY_GET_REMOVE_AD = "KEY_GET_REMOVE_AD";
    public const string KEY_GOOGLE_LOGIN_ENABLE = "KEY_GOOGLE_LOGIN_ENABLE";

    /// <summary>
    /// Holds the scene that was current before the latest SetSceneType call, skipping FADING, so it
    /// names the real scene left behind rather than the transition.
    /// </summary>
    public SCENE_TYPE m_pre_scene_type { get; private set; }
    public SCENE_TYPE m_scene_type { get; private set; }
    public GAME_STATE m_game_state { get; private set; }
    public GAME_TYPE m_game_type { get; private set; }
    public NOTICE_TYPE m_notice_type { get; private set; }

    /// <summary>
    /// Change these only through the Set and Add methods, which keep the value, its event and
    /// PlayerPrefs in step.
    /// </summary>
    public int m_star_count { get; private set; }
    public int m_hint_count { get; private set; }
    /// <summary>
    /// Each fires with the new total after every Set or Add of its counter, including the calls
    /// made during LoadData.
    /// </summary>
    public EventInteger m_event_star_count = new EventInteger();
    public EventInteger m_event_hint_count = new EventInteger();

    public SystemLanguage m_language { get; private set; }
    /// <summary>
    /// The array order is the cycle ChangeLanguage steps through. It stays null until Init runs,
    /// and SetLanguage reads it.
    /// </summary>
    public SystemLanguage[] m_enable_languages { get; private set; }
    public EventVoid m_event_change_language = new EventVoid();

    public EventVoid m_event_change_game_state = new EventVoid();


    public EventVoid m_event_change_sound_onoff = new EventVoid();
    public bool isBGM_ON { get; private set; }
    public bool isSFX_ON { get; private set; }
    public bool isLoadClearData { get; private set; }
    public bool isRemoveAD { get; private set; }

    [DataNode]
    public AchievementNode achievement { get; private set; }
    [DataNode]
    public DailyData daily { get; private set; }
    [DataNode]
    public StageData stage { get; private set; }

    public int m_reward_hint_count { get; set; }

    public bool m_isEnableShowRewardedInStage { get; private set; }

    public EventVoid m_event_isshow_reward_ad_ingame = new EventVoid();

    public bool m_is_shown_rating_popup { get; private set; }

    public bool m_is_tutorial { get; set; }

    /// <summary>
    /// ClearStage adds one to the stage clear count on every clear, replays included.
    /// </summary>
    public int m_interstitial_stage_clear_count { get; set; }
    public int m_interstitial_change_scene_count { get; set; }
    public float m_interstitial_time { get; set; }

    public bool m_is_normal_quit { get; set; }

    /// <summary>
    /// The language list must exist before LoadData, because LoadData calls SetLanguage, which
    /// checks the saved language against that list.
    /// </summary>
    public void Init()
    {
        m_enable_languages = new SystemLanguage[] {
            SystemLanguage.English,
            SystemLanguage.Korean,
            SystemLanguage.Spanish,
            SystemLanguage.Russian,
            SystemLanguage.ChineseSimplified,
            SystemLanguage.German,
            SystemLanguage.Japanese,
            SystemLanguage.French,
            SystemLanguage.Indonesian,
            SystemLanguage.Portuguese,
        };

        LoadData();
    }

    private void LoadData()
    {
        // Missing keys fall back to these defaults: rating popup, stars, hints and ad removal
        // start off or zero; BGM, SFX and load-clear-data start on. Each setter writes its value
        // back at once, so after the first launch every key exists.
        SetShowRatingPopup(PlayerPrefs.GetInt(KEY_GET_SHOW_RATING_POPUP, 0) != 0);
        SetStarCount(PlayerPrefs.GetInt(KEY_GET_STAR_COUNT, 0));
        SetHintCount(PlayerPrefs.GetInt(KEY_GET_HINT_COUNT, 0));
        // When no language is saved, the device language is used, and SetLanguage swaps it for
        // English if it is not in the enabled list.
        SetLanguage((SystemLanguage)PlayerPrefs.GetInt(KEY_GET_LANGUAGE, (int)Application.systemLanguage));
        SetBGMActive(PlayerPrefs.GetInt(KEY_GET_BGM_ON, 1) != 0);
        SetSFXActive(PlayerPrefs.GetInt(KEY_GET_SFX_ON, 1) != 0);
        SetLoadClearDataActive(PlayerPrefs.GetInt(KEY_GET_LOAD_CLEAR_DATA, 1) != 0);
        SetRemoveAD(PlayerPrefs.GetInt(KEY_GET_REMOVE_AD, 0) != 0);

        // Reset at every load, so it reads true only if something sets it during the current
        // session.
        m_is_normal_quit = false;
    }

    public void SetShowRatingPopup(bool isShow)
    {
        m_is_shown_rating_popup = isShow;
        PlayerPrefs.SetInt(KEY_GET_SHOW_RATING_POPUP, isShow ? 1 : 0);
    }


    /// <summary>
    /// When the current scene is FADING, the previous scene stays as it was. For example, going
    /// MENU → FADING → GAME leaves the previous scene as MENU.
    /// </summary>
    public void SetSceneType(SCENE_TYPE type)
    {
        if (m_scene_type != SCENE_TYPE.FADING)
        {
            m_pre_scene_type = m_scene_type;
        }
        m_scene_type = type;
    }

    public void SetGameState(GAME_STATE state)
    {
        m_game_state = state;
        m_event_change_game_state.Invoke();
    }

    /// <summary>
    /// Turning removal on hides both banner kinds at once; turning it off only stores the flag and
    /// shows nothing again.
    /// </summary>
    public void SetRemoveAD(bool isRemove)
    {
        isRemoveAD = isRemove;
        PlayerPrefs.SetInt(KEY_GET_REMOVE_AD, isRemove ? 1 : 0);

        if (isRemoveAD == true)
        {
            AdManager.Instance.HideBanner();
            AdManager.Instance.HideBicBanner();
        }
    }

    /// <summary>
    /// BGM and SFX share one change event, so a listener must read both flags to see what changed.
    /// </summary>
    public void SetBGMActive(bool isActive)
    {
        isBGM_ON = isActive;
        PlayerPrefs.SetInt(KEY_GET_BGM_ON, isActive ? 1 : 0);
        m_event_change_sound_onoff.Invoke();
    }

    public void SetSFXActive(bool isActive)
    {
        isSFX_ON = isActive;
        PlayerPrefs.SetInt(KEY_GET_SFX_ON, isActive ? 1 : 0);
        m_event_change_sound_onoff.Invoke();
    }

    public void SetLoadClearDataActive(bool isActive)
    {
        isLoadClearData = isActive;
        PlayerPrefs.SetInt(KEY_GET_LOAD_CLEAR_DATA, isActive ? 1 : 0);
    }

    public void SetShowRewardedInStage(bool isEnable)
    {
        m_isEnableShowRewardedInStage = isEnable;
        m_event_isshow_reward_ad_ingame.Invoke();
    }

    /// <summary>
    /// Moves to the next enabled language in array order and wraps around. For example, from
    /// Portuguese (the last entry) it goes to English. If the current language is not in the list,
    /// the loop finds no match and nothing changes.
    /// </summary>
    public void ChangeLanguage()
    {
        int l = m_enable_languages.Length;
        for (int i = 0; i < l; i++)
        {
            if (m_enable_languages[i] == m_language)
            {
                // Stepping i inside the loop is safe only because of the break that follows. When
                // i reaches the length, it wraps to 0.
                i++;
                if (i == l)
                {
                    i = 0;
                }
                SetLanguage(m_enable_languages[i]);
                break;
            }
        }
    }

    public void SetLanguage(SystemLanguage language)
    {
        // Any language outside the enabled list is replaced by English instead of being refused.
        if (System.Array.Exists(m_enable_languages, any => { return any.Equals(language); }) == false)
        {
            language = SystemLanguage.English;
        }

        // m_language starts as the enum's default value, which is not in the enabled list, so the
        // first call from LoadData always loads the translation data. Later calls with the current
        // language do nothing and raise no event.
        if (m_language != language)
        {
            m_language = language;
            TranslateManager.Instance.SetLanguageData(language);
            PlayerPrefs.SetInt(KEY_GET_LANGUAGE, (int)language);
            m_event_change_language.Invoke();
        }
    }

    public void SetGameType(GAME_TYPE type)
    {
        m_game_type = type;
    }

    public void SetStarCount(int star_count)
    {
        m_star_count = star_count;
        m_event_star_count.Invoke(m_star_count);

        PlayerPrefs.SetInt(KEY_GET_STAR_COUNT, m_star_count);
    }
    /// <summary>
    /// Negative deltas spend stars; the Open methods check the balance before they pass one in.
    /// Nothing here stops the total from dropping below zero.
    /// </summary>
    public void AddStarCount(int star_delta)
    {
        m_star_count += star_delta;
        m_event_star_count.Invoke(m_star_count);

        PlayerPrefs.SetInt(KEY_GET_STAR_COUNT, m_star_count);
    }

    public void SetHintCount(int hint_count)
    {
        m_hint_count = hint_count;
        m_event_hint_count.Invoke(m_hint_count);

        PlayerPrefs.SetInt(KEY_GET_HINT_COUNT, m_hint_count);
    }
    public void AddHintCount(int hint_delta)
    {
        m_hint_count += hint_delta;
        m_event_hint_count.Invoke(m_hint_count);

        PlayerPrefs.SetInt(KEY_GET_HINT_COUNT, m_hint_count);
    }

    public void SetNoticeType(NOTICE_TYPE notice)
    {
        m_notice_type = notice;
    }

    /// <summary>
    /// Achievement entries sit in m_achievement_datas and are found by their index, type or theme
    /// fields. Each progress method follows the same order: bump current, let the entry update its
    /// state, recompute the reward flag, save to disk, then raise the change event.
    /// </summary>
    public class AchievementNode
    {
        public AchievementData[] m_achievement_datas;
        public AchievementData m_selected_achievement_data;

        public EventVoid m_event_change_achievement = new EventVoid();
        public EventBool m_event_enable_reward = new EventBool();

        public void SetSelectAchievemntData(int achievement_index)
        {
            m_selected_achievement_data = getAchievementByIndex(achievement_index);
        }

        public void AddDailyLogin()
        {
            // The type lookup returns null when no entry matches, and the result is used without a
            // check, so a VISIT entry must be loaded before this runs.
            AchievementData achivement_data = getAchievementByType(ACHIEVEMENT_TYPE.VISIT);
            achivement_data.current++;
            achivement_data.ChangeState();

            CheckEnableReward();
            SaveAchievementData();
            m_event_change_achievement.Invoke();
        }

        public void AddShowAD()
        {
            AchievementData achivement_data = getAchievementByType(ACHIEVEMENT_TYPE.VIEW_AD);
            achivement_data.current++;
            achivement_data.ChangeState();


            CheckEnableReward();
            SaveAchievementData();
            m_event_change_achievement.Invoke();
        }

        public void AddGetStar()
        {
            AchievementData achivement_data = getAchievementByType(ACHIEVEMENT_TYPE.GET_STAR);
            achivement_data.current++;
            achivement_data.ChangeState();

            // The analytics event fires each time the count reaches a multiple of clear. For
            // example, with clear 10 it fires at current 20 and sends 2.
            if (achivement_data.current % achivement_data.clear == 0)
            {
                AnalyticsManager.Instance.SendQuestStar(achivement_data.current / achivement_data.clear);
            }

            CheckEnableReward();
            SaveAchievementData();
            m_event_change_achievement.Invoke();
        }


        public void ClearTheme(MODE_TYPE mode, int theme_index)
        {
            AchievementData achivement_data = getAchievementByTheme(mode, theme_index);
            // A theme achievement moves forward only while it is NORMAL and not yet complete, so
            // clearing the same theme again adds nothing.
            if (achivement_data.state != ACHIEVEMENT_STATE.NORMAL || achivement_data.complete == true)
            {
                return;
            }

            achivement_data.current++;
            achivement_data.ChangeState();

            AnalyticsManager.Instance.SendQuestTheme(mode, theme_index);


            CheckEnableReward();
            SaveAchievementData();
            m_event_change_achievement.Invoke();
        }

        /// <summary>
        /// Pays out only for an entry in CLEAR state. Theme achievements become complete and end
        /// there. Repeating ones move their target up by one step: with clear 5 and max 5, claiming
        /// makes max 10. The entry's state is then checked again before the hints are awarded.
        /// </summary>
        public void GetReward(int achievement_index)
        {
            AchievementData achivement_data = getAchievementByIndex(achievement_index);

            if (achivement_data.state != ACHIEVEMENT_STATE.CLEAR)
            {
                return;
            }

            if (achivement_data.type == ACHIEVEMENT_TYPE.CLEAR_THEME)
            {
                achivement_data.complete = true;
            }

            achivement_data.clear_count++;
            if (achivement_data.repeat)
            {
                achivement_data.max += achivement_data.clear;
            }

            achivement_data.ChangeState();

            // The analytics place is the achievement type shifted onto the MISSION_ places, so the two
            // enums must stay aligned if either gains or loses a member.
            AnalyticsManager.GET_HINT_PLACE place = (AnalyticsManager.GET_HINT_PLACE)((int)achivement_data.type + (int)AnalyticsManager.GET_HINT_PLACE.MISSION_LOGIN);
            AnalyticsManager.Instance.SendGetHint(place, achivement_data.reward);
            // This goes through the outer singleton, so the hint balance, its event and
            // PlayerPrefs all update along with the achievement.
            DataManager.Instance.AddHintCount(achivement_data.reward);

            CheckEnableReward();
            SaveAchievementData();
            m_event_change_achievement.Invoke();
        }

        /// <summary>
        /// Raises the flag event whether or not it changed, so listeners receive a value after
        /// every progress call.
        /// </summary>
        public bool CheckEnableReward()
        {
            bool isReward = false;
            int l = m_achievement_datas.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_achievement_datas[i].state == ACHIEVEMENT_STATE.CLEAR)
                {
                    isReward = true;
                    break;
                }
            }

            m_event_enable_reward.Invoke(isReward);

            return isReward;
        }

        public void SaveAchievementData()
        {
            // Writes the whole list each time, replacing the file at
            // persistentDataPath/Data/mission.gg.
            string path = string.Format("{0}/{1}/mission.gg", Application.persistentDataPath, "Data");

            AchievementSaveData[] savedata = getAchievementSaveData();
            string json = JsonConvert.SerializeObject(savedata);
            FileInOut.WriteFile(path, json, true);
        }

        /// <summary>
        /// Returns 0 both when the first entry is claimable and when no entry is, so a caller needs
        /// CheckEnableReward to tell the two apart.
        /// </summary>
        public int getEnableRewardIndex()
        {
            int index = 0;
            int l = m_achievement_datas.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_achievement_datas[i].state == ACHIEVEMENT_STATE.CLEAR)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Matches the entry's index field rather than its array position, and returns null when
        /// nothing matches.
        /// </summary>
        AchievementData getAchievementByIndex(int index)
        {
            int l = m_achievement_datas.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_achievement_datas[i].index == index)
                {
                    return m_achievement_datas[i];
                }
            }
            return null;
        }
        public AchievementData getAchievementByType(ACHIEVEMENT_TYPE type)
        {
            int l = m_achievement_datas.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_achievement_datas[i].type == type)
                {
                    return m_achievement_datas[i];
                }
            }
            return null;
        }
        AchievementData getAchievementByTheme(MODE_TYPE mode, int theme_index)
        {
            int l = m_achievement_datas.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_achievement_datas[i].type == ACHIEVEMENT_TYPE.CLEAR_THEME && m_achievement_datas[i].mode == mode && m_achievement_datas[i].theme == theme_index)
                {
                    return m_achievement_datas[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps only the changing fields (index, current, max, clear_count, complete); the rest of
        /// each entry is not stored.
        /// </summary>
        AchievementSaveData[] getAchievementSaveData()
        {
            AchievementSaveData[] list = new AchievementSaveData[m_achievement_datas.Length];
            int l = m_achievement_datas.Length;
            for (int i = 0; i < l; i++)
            {
                list[i] = new AchievementSaveData(m_achievement_datas[i]);
            }
            return list;
        }
    }

    /// <summary>
    /// Daily login bonus and rotating daily missions. Both timers are stored as midnight of the day
    /// they were last reset, and each is compared against a full 24 hours.
    /// </summary>
    public class DailyData
    {
        public System.DateTime m_daily_bonus_time;

        public System.DateTime m_daily_time;
        public DailyMissionData[] m_daily_data;
        public DailyMissionData m_selected_daily;

        public EventVoid m_event_change_daily_mission = new EventVoid();

        public bool CheckNewDailyBonus()
        {
            // Because the stamp is midnight, a bonus claimed Monday at 15:00 records Monday 00:00
            // and becomes available again from Tuesday 00:00.
            System.TimeSpan span = System.DateTime.Now - m_daily_bonus_time;

            if (span.TotalHours >= 24)
            {
                return true;
            }

            return false;
        }

        public void GetDailyBonus(int bonus_count)
        {
            DataManager.Instance.achievement.AddDailyLogin();
            // The stamp drops the time of day and keeps only the date; see the 24-hour check
            // above.
            m_daily_bonus_time = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);

            AnalyticsManager.Instance.SendGetHint(AnalyticsManager.GET_HINT_PLACE.DAILY_LOGIN, bonus_count);

            DataManager.Instance.AddHintCount(bonus_count);
            SaveDailyData();
        }

        public bool CheckNewDayMission()
        {
            System.TimeSpan span = System.DateTime.Now - m_daily_time;

            if (span.TotalHours >= 24)
            {
                // Resets the stamp to today's midnight before rolling new missions, so a second
                // call on the same day returns false.
                m_daily_time = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
                ChangeDailyMissions();
                return true;
            }

            return false;
        }


        private void ChangeDailyMissions()
        {
            ChangeDailyMissionData();

            SaveDailyData();

            m_event_change_daily_mission.Invoke();
        }

        /// <summary>
        /// Each mission draws a random theme from its own theme array and a random stage within
        /// that theme. The hint reward is drawn again and the clear and reward flags are cleared.
        /// isOpen is left alone, so a mission unlocked earlier stays unlocked.
        /// </summary>
        public void ChangeDailyMissionData()
        {
            int l = m_daily_data.Length;
            for (int i = 0; i < l; i++)
            {
                GameThemeData[] array_theme = m_daily_data[i].array_themes;
                // The integer form of Random.Range excludes its upper bound, so these draws stay
                // inside the arrays as long as the arrays are not empty.
                GameThemeData theme_data = array_theme[Random.Range(0, array_theme.Length)];
                StageSaveData stage_data = theme_data.save_data.stages[Random.Range(0, theme_data.save_data.stages.Length)];

                m_daily_data[i].hint_count = getHintCount();
                m_daily_data[i].isClear = false;
                m_daily_data[i].isGetReward = false;
                m_daily_data[i].mode = theme_data.mode;
                m_daily_data[i].theme_index = theme_data.index;
                m_daily_data[i].stage_index = stage_data.index;
            }
        }

        /// <summary>
        /// Does nothing if the mission is already open or the player has fewer stars than its open
        /// cost; otherwise it spends that many stars and saves.
        /// </summary>
        public void OpenDaily(DAILY_MISSION_TYPE type)
        {
            DailyMissionData daily_data = GetDailyDataByType(type);
            if (daily_data.isOpen == true)
            {
                return;
            }
            if (DataManager.Instance.m_star_count < daily_data.open)
            {
                return;
            }

            DataManager.Instance.AddStarCount(-daily_data.open);
            daily_data.isOpen = true;

            SaveDailyData();

            m_event_change_daily_mission.Invoke();
        }

        /// <summary>
        /// Opens the mission without checking or spending stars.
        /// </summary>
        public void OpenDailyByCash(DAILY_MISSION_TYPE type)
        {
            DailyMissionData daily_data = GetDailyDataByType(type);
            daily_data.isOpen = true;

            SaveDailyData();

            m_event_change_daily_mission.Invoke();
        }

        /// <summary>
        /// Compares the stage currently selected in StageData with each open, uncleared mission.
        /// Every match is cleared and pays its hints at once, and the data is saved after each
        /// match, so one stage can finish several missions.
        /// </summary>
        public bool CheckClearDaily()
        {
            bool isClear = false;

            MODE_TYPE mode_type = DataManager.Instance.stage.m_selected_mode;
            int theme_index = DataManager.Instance.stage.m_selected_theme_index;
            int stage_index = DataManager.Instance.stage.m_selected_stage_index;

            int l = m_daily_data.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_daily_data[i].isClear == true || m_daily_data[i].isOpen == false)
                {
                    continue;
                }

                if (m_daily_data[i].mode == mode_type && m_daily_data[i].theme_index == theme_index && m_daily_data[i].stage_index == stage_index)
                {
                    m_daily_data[i].isClear = true;
                    m_daily_data[i].isGetReward = true;
                    isClear = true;

                    AnalyticsManager.Instance.SendGetHint(AnalyticsManager.GET_HINT_PLACE.DAILY_MISSION, m_daily_data[i].hint_count);

                    DataManager.Instance.AddHintCount(m_daily_data[i].hint_count);

                    SaveDailyData();
                    m_event_change_daily_mission.Invoke();
                }
            }

            return isClear;
        }

        public bool IsAnyEnableDailyQuest()
        {
            int l = m_daily_data.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_daily_data[i].isOpen && !m_daily_data[i].isClear)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetSelectedDaily(DAILY_MISSION_TYPE type)
        {
            m_selected_daily = GetDailyDataByType(type);
        }

        public DailyMissionData GetDailyDataByType(DAILY_MISSION_TYPE type)
        {
            DailyMissionData daily_data = null;

            int l = m_daily_data.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_daily_data[i].type == type)
                {
                    daily_data = m_daily_data[i];
                    break;
                }
            }

            return daily_data;
        }


        /// <summary>
        /// The draw is 0–9: values 0–5 give 1 hint (60%), 6–8 give 2 (30%), and 9 gives 3 (10%).
        /// </summary>
        int getHintCount()
        {
            int rand = Random.Range(0, 10);
            if (rand < 6)
            {
                return 1;
            }
            else if (rand < 9)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// Keeps only themes that are open and whose mode is open as well, keeping their order.
        /// </summary>
        GameThemeData[] getEnableThemes(GameThemeData[] themes)
        {
            List<GameThemeData> list_datas = new List<GameThemeData>();

            int l = themes.Length;
            for (int i = 0; i < l; i++)
            {
                if (DataManager.Instance.stage.GetModeByType(themes[i].mode).isOpen == false)
                {
                    continue;
                }
                if (themes[i].save_data.isOpen == false)
                {
                    continue;
                }

                list_datas.Add(themes[i]);
            }

            return list_datas.ToArray();
        }

        void SaveDailyData()
        {
            // Saves a snapshot of the singleton's daily node, not this object, to Data/daily.json.
            DailySaveData savedata = new DailySaveData(DataManager.Instance.daily);

            string json = JsonConvert.SerializeObject(savedata);

            string path = string.Format("{0}/{1}/daily.json", Application.persistentDataPath, "Data");
            FileInOut.WriteFile(path, json, true);
        }
    }

    /// <summary>
    /// Stage selection, play timing and unlocking. Selection must go mode, then theme, then stage,
    /// because each step looks up its data inside the one chosen before it.
    /// </summary>
    public class StageData
    {
        public EventVoid m_event_change_mode = new EventVoid();
        public EventVoid m_event_change_theme = new EventVoid();
        public EventVoid m_event_change_stage = new EventVoid();

        public List<StageScrollItemData> m_list_stage_item_datas = new List<StageScrollItemData>();
        public GameModeData m_selected_mode_data { get; private set; }
        public GameThemeData m_selected_theme_data { get; private set; }
        public StageSaveData m_selected_stage_data { get; private set; }


        public GameModeData[] m_mode_data;

        public MODE_TYPE m_selected_mode { get; private set; }
        public int m_selected_theme_index { get; private set; }
        public int m_selected_stage_index { get; private set; }

        public bool m_is_show_bonus_stage_popup { get; set; }
        public bool m_is_show_bonus_theme_popup { get; set; }

        public bool m_is_show_rating_popup { get; set; }

        /// <summary>
        /// Kept in memory only, so the count starts again from zero each session.
        /// </summary>
        int m_check_rating_popup_count;


        public int m_stage_use_hint { get; set; }
        public int m_play_time { get; private set; }
        /// <summary>
        /// Both are real-time seconds since startup; PauseGame moves the start time forward so that
        /// paused time is left out of m_play_time.
        /// </summary>
        float m_stage_start_time;
        float m_stage_pause_time;


        /// <summary>
        /// The time starts at zero, so the first list build more than 120 seconds after startup
        /// moves the in-house ad type on by one.
        /// </summary>
        float m_in_house_ad_time;
        IN_HOUSE_ADS_TYPE m_in_house_ad_type;

        public void SetSelectedMode(MODE_TYPE mode)
        {
            m_selected_mode = mode;
            m_selected_mode_data = GetModeByType(m_selected_mode);
        }

        /// <summary>
        /// Rebuilds the stage scroll list for the new theme; the theme must exist in the selected
        /// mode.
        /// </summary>
        public void SetSelectedTheme(int theme)
        {
            m_selected_theme_index = theme;
            m_selected_theme_data = m_selected_mode_data.GetThemeByIndex(m_selected_theme_index);

            SetStageItemData();
        }

        public void SetSelectedStage(int stage)
        {
            m_selected_stage_index = stage;
            m_selected_stage_data = m_selected_theme_data.save_data.GetStageByIndex(m_selected_stage_index);

            m_event_change_stage.Invoke();
        }

        /// <summary>
        /// Checks slot (int)mode - 1 first, which assumes the modes are stored in enum order
        /// starting from value 1, then falls back to a scan; returns null if no mode matches.
        /// </summary>
        public GameModeData GetModeByType(MODE_TYPE mode)
        {
            if (m_mode_data[(int)mode - 1].mode == mode)
            {
                return m_mode_data[(int)mode - 1];
            }

            int l = m_mode_data.Length;
            for (int i = 0; i < l; i++)
            {
                if (m_mode_data[i].mode == mode)
                {
                    return m_mode_data[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Hint use and timing are reset only for NORMAL games, so for other game types m_play_time
        /// measures from an older start.
        /// </summary>
        public void StartStage()
        {
            if (DataManager.Instance.m_game_type == GAME_TYPE.NORMAL)
            {
                m_stage_use_hint = 0;
                m_stage_start_time = Time.realtimeSinceStartup;

                AnalyticsManager.Instance.SendStartStage();
            }
        }

        /// <summary>
        /// Calls must come in pause/resume pairs. For example, a stage starts at 100, is paused at
        /// 130 and resumed at 150, so the start moves to 120, and a clear at 160 records 40
        /// seconds.
        /// </summary>
        public void PauseGame(bool isPause)
        {
            if (isPause == true)
            {
                m_stage_pause_time = Time.realtimeSinceStartup;
            }
            else
            {
                m_stage_start_time += (Time.realtimeSinceStartup - m_stage_pause_time);
            }
        }

        /// <summary>
        /// Order matters. The first-clear check has to read isClear before the stage is marked
        /// cleared, and the next stage has to be unlocked before the scroll list is rebuilt so the
        /// ad row lands on the new live row.
        /// </summary>
        public void ClearStage(List<ClearBlockData> list_clear_blocks)
        {
            CheckRatingPopupCount();

            m_play_time = Mathf.RoundToInt(Time.realtimeSinceStartup - m_stage_start_time);

            // Stars and star achievement progress are paid only on the first clear of a stage.
            if (m_selected_stage_data.isClear == false)
            {
                DataManager.Instance.achievement.AddGetStar();

                DataManager.Instance.AddStarCount(1);

                // Clear times of 1200 seconds (20 minutes) or more are not sent.
                if (m_play_time < 1200)
                {
                    AnalyticsManager.Instance.SendClearTime(m_play_time);
                }

            }

            // Bonus-hint stages pay once; clearing the flag stops replays from paying again, and
            // the popup flag is left for the UI to read.
            if (m_selected_stage_data.isHintItem == true)
            {
                AnalyticsManager.Instance.SendGetHint(AnalyticsManager.GET_HINT_PLACE.CLEAR_STAGE_20TH, StaticData.hint_reward_clear_stage_20th);
                DataManager.Instance.AddHintCount(StaticData.hint_reward_clear_stage_20th);

                m_selected_stage_data.isHintItem = false;
                m_is_show_bonus_stage_popup = true;
            }

            m_selected_stage_data.isClear = true;
            m_selected_stage_data.list_clear_blocks = list_clear_blocks;

            m_selected_theme_data.CalculateClearCount();

            // Stage indices are 1-based and consecutive, so the next stage is index + 1. If there
            // is none, this was the theme's last stage, and the theme reward is guarded by
            // isGetReward so it is paid only once.
            StageSaveData next_stage_save_data = m_selected_theme_data.save_data.GetStageByIndex(m_selected_stage_data.index + 1);
            if (next_stage_save_data != null)
            {
                next_stage_save_data.isOpen = true;
            }
            else
            {
                m_selected_theme_data.save_data.isClear = true;
                if (m_selected_theme_data.save_data.isGetReward == false)
                {
                    DataManager.Instance.achievement.ClearTheme(m_selected_mode, m_selected_theme_index);
                    AnalyticsManager.Instance.SendGetHint(AnalyticsManager.GET_HINT_PLACE.CLEAR_THEME, StaticData.hint_reward_clear_theme);
                    DataManager.Instance.AddHintCount(StaticData.hint_reward_clear_theme);
                    m_selected_theme_data.show_clear_effect = true;
                    m_selected_theme_data.save_data.isGetReward = true;


                    m_is_show_bonus_theme_popup = true;
                }
            }

           

            DataManager.Instance.m_interstitial_stage_clear_count++;

            SetStageItemData();
            SendAchievement();
            AnalyticsManager.Instance.SendClearStage();
        }

        /// <summary>
        /// Counts clears until the rating popup has been shown; on the 7th clear it raises the flag
        /// and starts counting again.
        /// </summary>
        void CheckRatingPopupCount()
        {
            if (DataManager.Instance.m_is_shown_rating_popup == true)
            {
                return;
            }

            m_check_rating_popup_count++;

            if (m_check_rating_popup_count > 6)
            {
                m_check_rating_popup_count = 0;
                m_is_show_rating_popup = true;
            }
        }

        public void SaveAllThemeData()
        {
            int l = m_mode_data.Length;
            for (int i = 0; i < l; i++)
            {
                GameModeData mode_data = m_mode_data[i];
                if (mode_data == null)
                {
                    Debug.LogError("Mode Data NULL!(SaveAll)");
                    continue;
                }
                int ll = mode_data.themes.Length;
                for (int j = 0; j < ll; j++)
                {
                    GameThemeData theme_data = mode_data.themes[j];
                    if (theme_data == null)
                    {
                        Debug.LogError("Theme Data NULL!(SaveAll)");
                        continue;
                    }
                    SaveThemeData(mode_data.mode, theme_data.index);
                }
            }
        }

        public void SaveThemeData(MODE_TYPE mode, int theme_index)
        {
            GameModeData mode_data = GetModeByType(mode);
            if (mode_data == null)
            {
                Debug.LogError("Mode Data NULL!(Save)");
                return;
            }

            GameThemeData theme_data = mode_data.GetThemeByIndex(theme_index);

            if (theme_data == null)
            {
                Debug.LogError("Theme Data NULL!(Save)");
                return;
            }

            string dir = string.Format("{0}/{1}/", Application.persistentDataPath, "Data");

            string json = JsonConvert.SerializeObject(theme_data.save_data);
            // The file name is the mode's number followed by the theme index padded to two digits;
            // for example, mode 2 theme 5 gives theme205.json.
            FileInOut.WriteFile(string.Format("{0}theme{1}{2:D2}.json", dir, (int)mode_data.mode, theme_data.index), json, true);
        }

        /// <summary>
        /// Stores just the open flag and mode type of every mode in Data/mode.json.
        /// </summary>
        void SaveMode()
        {
            ModeSaveData[] datas = new ModeSaveData[m_mode_data.Length];
            int l = datas.Length;
            for (int i = 0; i < l; i++)
            {
                datas[i].isOpen = m_mode_data[i].isOpen;
                datas[i].mode = m_mode_data[i].mode;
            }

            string json = JsonConvert.SerializeObject(datas);

            string path = string.Format("{0}/{1}/mode.json", Application.persistentDataPath, "Data");

            FileInOut.WriteFile(path, json, true);
        }

        public bool IsEnableNextStage()
        {
            // Uses the theme's own stage lookup, which returns null past the last stage, so at the
            // last stage this returns false.
            StageSaveData next_stage = m_selected_theme_data.GetStageByIndex(m_selected_stage_index + 1);
            return next_stage != null;
        }

        public bool SetNextStage()
        {
            StageSaveData next_stage = m_selected_theme_data.GetStageByIndex(m_selected_stage_index + 1);
            if (next_stage == null)
            {
                return false;
            }
            SetSelectedStage(m_selected_stage_index + 1);
            return true;
        }

        /// <summary>
        /// The cost is the open value of the mode's theme with index 1. Opening a mode also opens
        /// its first theme in array order, then both the mode list and all theme files are saved.
        /// </summary>
        public void OpenMode(MODE_TYPE mode)
        {
            GameModeData mode_data = GetModeByType(mode);
            if (mode_data.isOpen == true)
            {
                return;
            }
            if (mode_data.GetOpenStarCount() > DataManager.Instance.m_star_count)
            {
                return;
            }

            mode_data.isOpen = true;
            mode_data.themes[0].save_data.isOpen = true;
            DataManager.Instance.AddStarCount(-mode_data.GetOpenStarCount());
            
            SaveMode();
            SaveAllThemeData();

            m_event_change_mode.Invoke();
        }

        public void OpenModeByCash(MODE_TYPE mode)
        {
            GameModeData mode_data = GetModeByType(mode);

            mode_data.isOpen = true;
            mode_data.themes[0].save_data.isOpen = true;

            SaveMode();
            SaveAllThemeData();

            m_event_change_mode.Invoke();
        }

        /// <summary>
        /// Returns false without changes when the theme is already open or not affordable; on
        /// success it spends the theme's open cost.
        /// </summary>
        public bool OpenTheme(MODE_TYPE mode, int theme_index)
        {
            GameModeData mode_data = GetModeByType(mode);
            GameThemeData theme_data = mode_data.GetThemeByIndex(theme_index);
            if (theme_data.save_data.isOpen == true)
            {
                return false;
            }
            if (theme_data.open > DataManager.Instance.m_star_count)
            {
                return false;
            }

            theme_data.save_data.isOpen = true;

            DataManager.Instance.AddStarCount(-theme_data.open);

            SaveMode();
            SaveAllThemeData();
            m_event_change_theme.Invoke();

            return true;
        }

        public void OpenThemeByCash(MODE_TYPE mode, int theme_index)
        {
            GameModeData mode_data = GetModeByType(mode);
            GameThemeData theme_data = mode_data.GetThemeByIndex(theme_index);
            theme_data.save_data.isOpen = true;

            SaveMode();
            SaveAllThemeData();

            m_event_change_theme.Invoke();
        }

        /// <summary>
        /// Splits the theme's stages into rows of four and adds one ad row. For example, 10 stages
        /// give ceil(2.5) = 3 rows, and the last row holds two stages and two nulls.
        /// </summary>
        void SetStageItemData()
        {
            m_list_stage_item_datas.Clear();

            int item_length = Mathf.CeilToInt(m_selected_theme_data.save_data.stages.Length / 4f);

            int first_live_item_index = -2;


            for (int i = 0; i < item_length; i++)
            {
                StageScrollItemData sd = new StageScrollItemData();

                for (int j = 0; j < 4; j++)
                {
                    int sd_index = i * 4 + j;
                    if (sd_index >= m_selected_theme_data.save_data.stages.Length)
                    {
                        break;
                    }

                    sd.stage_data[j] = m_selected_theme_data.save_data.stages[sd_index];

                    // Because later matches overwrite earlier ones, this ends up as the last row
                    // holding a stage that is open but not cleared, or -2 if there is none.
                    if (sd.stage_data[j].isOpen == true && sd.stage_data[j].isClear == false)
                    {
                        first_live_item_index = i;
                    }
                }

                m_list_stage_item_datas.Add(sd);
            }

            // The ad type moves on at most once per rebuild and only after 120 seconds; reaching
            // MAX wraps back to EIGHT_EIGHT.
            if (Time.realtimeSinceStartup - m_in_house_ad_time > 120.0f)
            {
                m_in_house_ad_time = Time.realtimeSinceStartup;
                m_in_house_ad_type = (IN_HOUSE_ADS_TYPE)((int)m_in_house_ad_type + 1);
                if (m_in_house_ad_type == IN_HOUSE_ADS_TYPE.MAX)
                {
                    m_in_house_ad_type = IN_HOUSE_ADS_TYPE.EIGHT_EIGHT;
                }
            }


            // With no live stage, the ad goes just before the final row; otherwise it goes at the
            // live row's position, which pushes that row down one place.
            if (first_live_item_index == -2)
            {
                m_list_stage_item_datas.Insert(m_list_stage_item_datas.Count - 1, new StageScrollItemData() { isShowAds = true, inhouse_type = m_in_house_ad_type });
            }
            else
            {
                m_list_stage_item_datas.Insert(first_live_item_index, new StageScrollItemData() { isShowAds = true, inhouse_type = m_in_house_ad_type });
            }
        }


        void SendAchievement()
        {
            // Progress is the selected stage index as a percentage of the stage count. For
            // example, stage 5 of 20 gives 25; the last stage is set to exactly 100.
            double progress = ((double)m_selected_stage_index / (double)m_selected_theme_data.save_data.stages.Length) * 100.0d;
            if (m_selected_stage_index == m_selected_theme_data.save_data.stages.Length)
            {
                progress = 100.0d;
            }

            GPGSManager.Instance.UnLockAchievement(GPGSManager.Instance.getAchievementID(m_selected_mode, m_selected_theme_index), progress);
        }
    }
}

/// <summary>
/// Theme data from the tables plus its saved progress. Stage indices are 1-based, so stage n
/// normally sits at array slot n - 1.
/// </summary>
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

    /// <summary>
    /// Tries slot stage_index - 1 first and then scans for a match. Returns null once that slot is
    /// past the end of the array.
    /// </summary>
    public StageSaveData GetStageByIndex(int stage_index)
    {
        if (stage_index - 1 >= save_data.stages.Length)
            return null;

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
    /// Returns the array slot just before the first locked stage: -1 if the first stage is locked,
    /// or the last slot if every stage is open.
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
    /// Works like the open lookup but for clears; it gives -1 when the first stage is not yet
    /// cleared.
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
        // A stage carries a bonus hint when its index is a multiple of the table's gap; for
        // example, a gap of 20 marks stages 20, 40 and so on.
        isHintItem = index % Singleton<TableManager>.Instance.m_hint_stage_gap == 0;
        list_clear_blocks.Clear();
    }

    /// <summary>
    /// Copies the saved flags but keeps this stage's index. The clear-block list is shared by
    /// reference with the source, not copied.
    /// </summary>
    public void SetSaveData(StageSaveData save_data)
    {
        isOpen = save_data.isOpen;
        isClear = save_data.isClear;
        isHintItem = save_data.isHintItem;
        list_clear_blocks = save_data.list_clear_blocks;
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
    /// Merges saved stages into the stages already built by matching their index fields. Saved
    /// entries with no match are skipped, so stages must be set up before this runs.
    /// </summary>
    public void SetSaveData(ThemeSaveData save_data)
    {
        isOpen = save_data.isOpen;
        isClear = save_data.isClear;
        isGetReward = save_data.isGetReward;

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


    /// <summary>
    /// Returns null when stages is null or when slot index - 1 is past the end; otherwise it tries
    /// that slot before scanning.
    /// </summary>
    public StageSaveData GetStageByIndex(int index)
    {
        if (stages == null)
            return null;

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

/// <summary>
/// Hint amounts paid for a rewarded ad, a bonus-hint stage and a first theme clear.
/// </summary>
public class StaticData
{
    public static int hint_reward_AD = 5;
    public static int hint_reward_clear_stage_20th = 1;
    public static int hint_reward_clear_theme = 1;
}

/// <summary>
/// The subset of an achievement that gets saved; entries are matched back to achievements by index.
/// </summary>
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
