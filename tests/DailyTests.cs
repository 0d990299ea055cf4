// Job 16: daily missions (list, open with stars or the lacking-stars notice, play and clear, new day, saved state),
// and the rules of DataManager.DailyData.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

public class DailyTests
{
    static DataManager.DailyData Daily => Singleton<DataManager>.Instance.daily;
    static DailyMissionData Mission(DAILY_MISSION_TYPE type) => Daily.GetDailyDataByType(type);

    // Boot, close the dice bonus, open the daily list from the title.
    static readonly string[] ToList = Play.Title.Concat(new[] { "tap btn_daily", "wait 2" }).ToArray();
    static string[] Then(params string[] more) => ToList.Concat(more).ToArray();

    static DailySaveData Saved(string dir) =>
        JsonConvert.DeserializeObject<DailySaveData>(TextCrypt.AESDecrypt256(File.ReadAllText(Path.Combine(dir, "Data", "daily.json"))));

    /// <summary>Play.Run, but when the example reads a "# ..." line (which it skips), HOOK runs first: what a
    /// person cannot type, such as the clock passing midnight while the game is open.</summary>
    static string RunWithHook(string dir, Action hook, params string[] commands) =>
        Play.Run(dir, null, new HookReader(commands, hook));

    class HookReader : TextReader
    {
        readonly Queue<string> m_lines; readonly Action m_hook;
        public HookReader(IEnumerable<string> lines, Action hook) { m_lines = new Queue<string>(lines); m_hook = hook; }
        public override string ReadLine()
        {
            if (m_lines.Count == 0) return null;
            string line = m_lines.Dequeue();
            if (line.StartsWith("#")) m_hook();
            return line;
        }
    }

    /// <summary>The lines of the list's cell K in a `show` screen.</summary>
    static string Cell(string screen, int k) => screen.Split($"ScrollDailyItem(Clone)#{k} ")[1].Split("ScrollDailyItem(Clone)#")[0];

    [Fact]
    public void A_daily_mission_is_opened_played_and_cleared_through_the_list()
    {
        string dir = Play.NewDir();
        string first = Play.Run(dir, null, Then("show", "tap ScrollDailyItem(Clone)#1/m_btn_daily", "wait 2", "show", "tap m_btn_ok", "wait 2", "show"));
        // One cell per mission of Tables/daily, each 0/1; EASY costs no star and opens.
        Assert.Equal(5, Daily.m_daily_data.Length);
        Assert.Contains("ScrollDailyItem(Clone)#5", first);
        Assert.DoesNotContain("ScrollDailyItem(Clone)#6", first);
        Assert.Contains("<color=#45F3FAFF>EASY</color> is now unlocked!", first);
        Assert.DoesNotContain("m_obj_clear", Cell(Play.Shows(first)[2], 1));    // open, 0/1: no checkmark yet
        DailyMissionData easy = Mission(DAILY_MISSION_TYPE.EASY);
        Assert.True(easy.isOpen);
        (MODE_TYPE mode, int theme, int stage, int hints) = (easy.mode, easy.theme_index, easy.stage_index, easy.hint_count);
        TableStage table = Singleton<TableManager>.Instance.stage.GetStageData(mode, theme, stage);
        int hintsBefore = Singleton<DataManager>.Instance.m_hint_count;

        // A restart reads the opened mission and its stage back from daily.json, then it is played.
        var play = new List<string> { "wait 4", "tap btn_daily", "wait 2", "tap ScrollDailyItem(Clone)#1/m_btn_daily", "wait 4" };
        play.AddRange(Play.Solve(table));
        play.AddRange(new[] { "wait 5", "show", "tap m_btm_ok", "wait 3", "show", "tap ScrollDailyItem(Clone)#1/m_btn_daily", "wait 2", "show" });
        string output = Play.Run(dir, null, play.ToArray());
        string[] shows = output.Split("> show");

        easy = Mission(DAILY_MISSION_TYPE.EASY);
        Assert.Equal((mode, theme, stage, hints), (easy.mode, easy.theme_index, easy.stage_index, easy.hint_count));
        Assert.Equal(GAME_TYPE.DAILY, Singleton<DataManager>.Instance.m_game_type);
        Assert.Equal((mode, theme, stage), (Singleton<DataManager>.Instance.stage.m_selected_mode,
            Singleton<DataManager>.Instance.stage.m_selected_theme_index, Singleton<DataManager>.Instance.stage.m_selected_stage_index));
        Assert.Contains("End Game", shows[0]);
        Assert.Contains($"sprite=m_array_num[{hints}]", shows[1]);              // PopupClearDaily shows the hints
        Assert.Contains("PopupClearDaily(Clone)", shows[1]);
        Assert.Equal(1, Play.Count(output, "Get_Hint action=DAILY_MISSION label= value=" + hints));
        Assert.Equal(hintsBefore + hints, Singleton<DataManager>.Instance.m_hint_count);
        Assert.True(easy.isClear && easy.isGetReward && Saved(dir).array_dailys[0].isClear);
        // OK returns to the list, where the mission shows 1/1; another tap gives the already-cleared notice.
        Assert.Contains("SceneDailyList(Clone)", shows[2]);
        Assert.DoesNotContain("PopupClearDaily(Clone)", shows[2]);
        Assert.Contains("m_num_current_count (0,0)\n            show (0,0)\n              Number (0,0) sprite=m_sprite_numbers[1]", shows[2].Replace("\r", ""));
        Assert.Contains("m_obj_clear", Cell(shows[2], 1));
        Assert.Contains("You have already completed this daily mission.", shows[3]);

        // Another restart the same day keeps the day and the cleared mission (no new roll).
        Play.Run(dir, null, "wait 4");
        Assert.Equal(DateTime.Today, Daily.m_daily_time);
        Assert.True(Mission(DAILY_MISSION_TYPE.EASY).isClear);
    }

    [Fact]
    public void A_locked_mission_shows_the_lacking_stars_notice_unpaid_then_opens_with_stars()
    {
        string dir = Play.NewDir();
        string output = Play.Run(dir, null, Then("tap ScrollDailyItem(Clone)#2/m_btn_daily", "wait 2", "show", "tap m_btn_unlock", "wait 3",
            "add TestCode", "set TestCode count 3", "set TestCode add_star true", "wait 1",
            "tap ScrollDailyItem(Clone)#2/m_btn_daily", "wait 2", "show", "tap m_btn_ok", "wait 2", "tap btn_back", "wait 2", "show"));
        string[] shows = output.Split("> show");

        Assert.Contains("You need <color=#78FD56FF>1</color> more stars.", shows[1]);
        Assert.Contains("m_btn_unlock (0,0) [button]", shows[1]);
        Assert.Contains("purchase open_daily_normal: cancelled (unpaid)", shows[1]);
        // Still locked after the unpaid purchase, so the tap with 3 stars opens it for one star.
        Assert.Contains("<color=#45F3FAFF>NORMAL</color> is now unlocked!", shows[2]);
        Assert.Equal(2, Singleton<DataManager>.Instance.m_star_count);
        Assert.True(Mission(DAILY_MISSION_TYPE.NORMAL).isOpen);
        Assert.True(Saved(dir).array_dailys.Single(d => d.type == DAILY_MISSION_TYPE.NORMAL).isOpen);
        Assert.False(Saved(dir).array_dailys.Single(d => d.type == DAILY_MISSION_TYPE.HARD).isOpen);
        // Back returns to the title.
        Assert.Contains("SceneTitle(Clone)", shows[3]);
        Assert.DoesNotContain("SceneDailyList(Clone)", shows[3]);
    }

    [Fact]
    public void On_a_new_day_the_first_tap_only_rolls_new_missions_and_saves_them()
    {
        string dir = Play.NewDir();
        // Yesterday's EASY mission was opened and cleared; then midnight passes with the list open.
        string output = RunWithHook(dir, () =>
        {
            Daily.m_daily_time = DateTime.Now.AddHours(-25);
            DailyMissionData easy = Mission(DAILY_MISSION_TYPE.EASY);
            easy.isOpen = easy.isClear = easy.isGetReward = true;
        }, Then("# a day passes", "tap ScrollDailyItem(Clone)#1/m_btn_daily", "wait 2", "show"));
        string after = output.Substring(output.LastIndexOf("> show"));

        DailyMissionData rolled = Mission(DAILY_MISSION_TYPE.EASY);
        Assert.Equal(DateTime.Today, Daily.m_daily_time);
        Assert.True(rolled.isOpen);
        Assert.False(rolled.isClear || rolled.isGetReward);
        // The tap did nothing else: no already-cleared notice, no game.
        Assert.DoesNotContain("PopupNoticeDaily(Clone)", after);
        Assert.Contains("SceneDailyList(Clone)", after);
        Assert.NotEqual(GAME_TYPE.DAILY, Singleton<DataManager>.Instance.m_game_type);
        DailySaveData saved = Saved(dir);
        Assert.Equal(DateTime.Today, saved.time);
        Assert.False(saved.array_dailys[0].isClear);
        Assert.Equal((rolled.mode, rolled.theme_index, rolled.stage_index), (saved.array_dailys[0].mode, saved.array_dailys[0].theme_index, saved.array_dailys[0].stage_index));
    }

    [Fact]
    public void New_day_checks_turn_at_24_hours()
    {
        string dir = Play.NewDir();
        Play.Run(dir, null, "wait 4");
        DateTime now = DateTime.Now;

        Daily.m_daily_bonus_time = now.AddHours(-24).AddMinutes(1);
        Assert.False(Daily.CheckNewDailyBonus());
        Daily.m_daily_bonus_time = now.AddHours(-24).AddSeconds(-1);
        Assert.True(Daily.CheckNewDailyBonus());

        Mission(DAILY_MISSION_TYPE.EASY).isClear = true;
        DateTime almost = now.AddHours(-24).AddMinutes(1);
        Daily.m_daily_time = almost;
        Assert.False(Daily.CheckNewDayMission());
        Assert.Equal(almost, Daily.m_daily_time);
        Assert.True(Mission(DAILY_MISSION_TYPE.EASY).isClear);

        Daily.m_daily_time = now.AddHours(-24).AddSeconds(-1);
        Assert.True(Daily.CheckNewDayMission());
        Assert.Equal(DateTime.Today, Daily.m_daily_time);           // cut to midnight
        Assert.False(Mission(DAILY_MISSION_TYPE.EASY).isClear);
        Assert.Equal(DateTime.Today, Saved(dir).time);
    }

    [Fact]
    public void CheckClearDaily_pays_each_matching_open_mission_once_and_OpenDaily_refuses_short_stars()
    {
        string dir = Play.NewDir();
        Play.Run(dir, null, "wait 4");
        DataManager data = Singleton<DataManager>.Instance;

        // OpenDaily: refused when stars are short (nothing spent), opens for its cost, does nothing when open.
        DailyMissionData hard = Mission(DAILY_MISSION_TYPE.HARD);
        data.AddStarCount(hard.open - 1 - data.m_star_count);
        Daily.OpenDaily(DAILY_MISSION_TYPE.HARD);
        Assert.False(hard.isOpen);
        Assert.Equal(hard.open - 1, data.m_star_count);
        data.AddStarCount(1);
        Daily.OpenDaily(DAILY_MISSION_TYPE.HARD);
        Assert.True(hard.isOpen);
        Assert.Equal(0, data.m_star_count);
        data.AddStarCount(5);
        Daily.OpenDaily(DAILY_MISSION_TYPE.HARD);
        Assert.Equal(5, data.m_star_count);

        // Three missions on CLASSIC theme 1 stage 1: two open (both pay), one locked (skipped).
        DailyMissionData[] same = { Mission(DAILY_MISSION_TYPE.EASY), Mission(DAILY_MISSION_TYPE.NORMAL), Mission(DAILY_MISSION_TYPE.JUNIOR) };
        foreach (DailyMissionData d in same) { d.mode = MODE_TYPE.CLASSIC; d.theme_index = 1; d.stage_index = 1; }
        same[0].isOpen = same[1].isOpen = true;
        same[0].hint_count = 1; same[1].hint_count = 3;
        hard.mode = MODE_TYPE.CLASSIC; hard.theme_index = 1; hard.stage_index = 2;
        data.stage.SetSelectedMode(MODE_TYPE.CLASSIC);
        data.stage.SetSelectedTheme(1);
        data.stage.SetSelectedStage(1);
        int hints = data.m_hint_count;

        Assert.True(Daily.CheckClearDaily());
        Assert.Equal(hints + 4, data.m_hint_count);
        Assert.True(same[0].isClear && same[0].isGetReward && same[1].isClear && same[1].isGetReward);
        Assert.False(same[2].isClear || hard.isClear);
        Assert.False(Daily.CheckClearDaily());                      // paid once
        Assert.Equal(hints + 4, data.m_hint_count);
        Assert.Equal(2, Saved(dir).array_dailys.Count(d => d.isClear));
    }
}
