// Jobs 17-20 and 22: quest list, options, Play Games, share / more games / quit, analytics; then the rules of
// DataManager.AchievementNode, the language cycle and AnalyticsManager.SendQuitScene.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MetaTests
{
    static DataManager DM => Singleton<DataManager>.Instance;
    static AchievementData Ach(ACHIEVEMENT_TYPE t) => DM.achievement.getAchievementByType(t);

    static readonly string[] Title = Play.Title;
    // From the title: CLASSIC theme 1, stage 1 (A01001).
    static readonly string[] ToStage = { "tap btn_classic", "wait 2", "tap ScrollThemeItem(Clone)#2/m_btn_theme", "wait 2",
        "tap m_array_stage_item[0]/m_btn_stage", "wait 3" };
    // From the title: CLASSIC theme 7 stage 1 (the tutorial, A07001) opened and played to its clear popup.
    static readonly string[] Tutorial = { "tap btn_classic", "wait 2", "tap ScrollThemeItem(Clone)#1/m_btn_theme", "wait 2",
        "tap m_array_stage_item[0]/m_btn_stage", "wait 3", "drag m_trans_root_wait/GameBlock(Clone)#1 -174 133.5", "wait 1",
        "drag m_trans_root_wait/GameBlock(Clone) 136.5 52.5", "wait 5" };

    /// <summary>
    /// Flattens a mix of single commands and whole command arrays into one script, keeping their
    /// order; any part that is neither a string nor a string[] makes the cast throw.
    /// </summary>
    static string[] Cmds(params object[] parts) =>
        parts.SelectMany(p => p is string s ? new[] { s } : (string[])p).ToArray();

    [Fact]
    public void Quest_list_claims_a_cleared_achievement_and_returns_to_the_scene_before()
    {
        // Five snapshots are taken: the title, the game screen, the quest list, the reward popup,
        // and the screen after leaving the list. The list is opened from inside a stage, so
        // leaving it must land back in the game rather than on the title.
        string output = Play.Run(Play.NewDir(), null, Cmds(Title, "show", "tap btn_quest", "wait 2",
            "tap SceneAchievementList(Clone)/m_btn_back", "wait 2", ToStage, "show", "tap inGameUI/m_btn_quest", "wait 2", "show",
            "tap m_scroll_item(Clone)#1/m_btn_itme", "wait 1", "show", "tap PopupAchievementReward(Clone)/m_btn_ok", "wait 1",
            "tap SceneAchievementList(Clone)/m_btn_back", "wait 2", "show"));
        // Each entry is the snapshot printed by one "show" command, in script order, so the
        // indexes below follow the five shows above.
        string[] shows = Play.Shows(output);
        string title = shows[0], game = shows[1], list = shows[2], reward = shows[3], back = shows[4];
        Assert.Contains("m_obj_achievement_reward_enable", title);       // VISIT cleared by the daily bonus
        Assert.Contains("m_obj_new_quest", game);
        // The list holds one item per achievement row; items are counted by the "m_btn_itme ("
        // prefix of their names.
        Assert.Equal(DM.achievement.m_achievement_datas.Length, Play.Count(list, "m_btn_itme ("));
        Assert.Contains("m_obj_enable_reward", list);
        Assert.Contains("View action=QUEST", output);
        Assert.Contains("PopupAchievementReward(Clone)", reward);
        // The claimed reward reaches Firebase as a Get_Hint event carrying the mission name and
        // the hint count.
        Assert.Contains("analytics firebase Get_Hint MISSION_LOGIN=1", output);
        Assert.DoesNotContain("m_obj_enable_reward", reward);
        // VISIT repeats: claimed once, its goal rose by its step (1 -> 2).
        AchievementData visit = Ach(ACHIEVEMENT_TYPE.VISIT);
        // The tuple compares current, max, clear_count and state in one assertion: one visit
        // counted, goal raised to 2, one claim, and back to ENABLE because 1 is below the new
        // goal.
        Assert.Equal((1, 2, 1, ACHIEVEMENT_STATE.ENABLE), (visit.current, visit.max, visit.clear_count, visit.state));
        // Leaving the list must drop its own screen and the new-quest mark, since nothing is left
        // to claim.
        Assert.Contains("inGameUI", back);
        Assert.DoesNotContain("SceneAchievementList(Clone)", back);
        Assert.DoesNotContain("m_obj_new_quest", back);
        Assert.Equal(SCENE_TYPE.INGAME, DM.m_scene_type);
    }

    [Fact]
    public void Options_change_sound_language_cleared_view_and_sign_in_and_survive_a_restart()
    {
        string dir = Play.NewDir();
        // The first run flips BGM, SFX, language, the cleared-view option and sign-in in one open
        // popup, with snapshots before and after.
        string first = Play.Run(dir, null, Cmds(Title, "tap btn_option", "wait 1", "show", "tap m_btn_bgm", "tap m_btn_sfx",
            "tap m_btn_language", "tap m_btn_result", "tap m_btn_login", "wait 1", "show"));
        string[] shows = Play.Shows(first);
        string before = shows[0], after = shows[1];
        // A fresh save starts in English with the cleared-view check shown.
        Assert.Contains("text=\"English\"", before);
        Assert.Contains("m_obj_check_save", before);
        Assert.Contains("sound source_bgm muted", first);
        // SFX off: the taps after it play no button sound.
        string afterSfx = first.Substring(first.IndexOf("> tap m_btn_language", StringComparison.Ordinal));
        Assert.DoesNotContain("sound m_source_button", afterSfx);
        Assert.Contains("social signed in", afterSfx);
        // One language tap moves English to Korean, and the popup's labels are drawn again in
        // Korean.
        Assert.Contains("text=\"한국어\"", after);
        Assert.Contains("text=\"배경음악\"", after);
        Assert.Contains("m_obj_check_login", after);
        Assert.DoesNotContain("m_obj_check_save", after);
        // With BGM muted, the BGM button shows its first sprite.
        Assert.Contains("sprite=m_array_sprite_bgm[0]", after);

        // Restart: every setting is read back (and Play Games signs in at boot); sign out from the game's options.
        string second = Play.Run(dir, null, Cmds("wait 2", ToStage, "tap inGameUI/m_btn_option", "wait 1", "show",
            "tap m_btn_login", "wait 1", "show"));
        // Taking the text before the first tap proves the sign-in came from boot, not from a
        // button.
        Assert.Contains("social signed in", second.Substring(0, second.IndexOf("> tap", StringComparison.Ordinal)));
        // BGM, SFX and cleared-view all stay off and the language stays Korean after the restart.
        Assert.Equal((false, false, false, SystemLanguage.Korean), (DM.isBGM_ON, DM.isSFX_ON, DM.isLoadClearData, DM.m_language));
        string[] again = Play.Shows(second);
        string inGame = again[0], signedOut = again[1];
        Assert.Contains("PopupOption(Clone)", inGame);
        Assert.Contains("m_obj_check_login", inGame);
        // The login button reads as a logout button while signed in, in the saved language.
        Assert.Contains("text=\"로그아웃\"", inGame);
        Assert.Contains("social signed out", second);
        Assert.DoesNotContain("m_obj_check_login", signedOut);
        Assert.Contains("text=\"로그인\"", signedOut);
    }

    [Fact]
    public void Play_Games_achievements_sign_in_first_and_theme_progress_is_reported()
    {
        string dir = Play.NewDir();
        // A clear while signed out reports nothing; the title's button signs in, reports the theme, opens the UI.
        string output = Play.Run(dir, null, Cmds(Title, Tutorial, "tap m_btn_home", "wait 2", "tap btn_achievement", "wait 1"));
        // Splitting at the button tap separates what happened while signed out from what the
        // button caused.
        int tap = output.IndexOf("> tap btn_achievement", StringComparison.Ordinal);
        Assert.Contains("End Game", output.Substring(0, tap));
        Assert.DoesNotContain("social achievement", output.Substring(0, tap));
        string after = output.Substring(tap);
        Assert.Contains("social signed in", after);
        // Theme 7 has two stages and one is cleared, which gives 50%.
        Assert.Contains("social achievement YOUR_ACHIEVEMENT_ID_A7 50%", after);
        Assert.Contains("social achievements UI: 26 reported, in progress: YOUR_ACHIEVEMENT_ID_A7=50", after);
        // Sign-in must come before the achievements UI opens.
        Assert.True(after.IndexOf("signed in") < after.IndexOf("achievements UI"));

        // The next start signs in by itself (the saved flag) and reports again; the button then opens the UI at once;
        // a clear while signed in reports at once (stage 2 of 2: 100%).
        string next = Play.Run(dir, null, "wait 2", "tap btn_achievement", "wait 1", "tap btn_classic", "wait 2",
            "tap ScrollThemeItem(Clone)#1/m_btn_theme", "wait 2", "tap m_array_stage_item[1]/m_btn_stage", "wait 3",
            "drag m_trans_root_wait/GameBlock(Clone)#1 -139.5 -69", "wait 1", "drag m_trans_root_wait/GameBlock(Clone) -36 -28.5", "wait 5");
        // Before the first tap the boot sign-in has already reported the theme's 50%.
        Assert.Contains("social achievement YOUR_ACHIEVEMENT_ID_A7 50%", next.Substring(0, next.IndexOf("> tap", StringComparison.Ordinal)));
        // A single sign-in in the whole run shows that the button did not sign in again.
        Assert.Equal(1, Play.Count(next, "social signed in"));
        Assert.Contains("social achievements UI: 26 reported, in progress: YOUR_ACHIEVEMENT_ID_A7=50", next);
        // The second stage of theme 7 cleared while signed in: 2 of 2 stages gives 100%, reported
        // after End Game.
        Assert.Contains("social achievement YOUR_ACHIEVEMENT_ID_A7 100%", next.Substring(next.IndexOf("End Game", StringComparison.Ordinal)));
    }

    [Fact]
    public void Share_more_games_and_the_quit_popup_end_the_app_with_quit_analytics()
    {
        // RunProcess runs the game as its own process and returns its exit code, because quitting
        // kills the process and would take the test runner down with it.
        var (output, code) = Play.RunProcess(Play.NewDir(), null, Cmds(Title, "tap btn_share", "tap btn_more", "key Escape",
            "wait 1", "show", "tap m_btn_cancel", "wait 1", "key Escape", "wait 1", "tap m_btn_more_game", "tap m_btn_quit",
            "wait 1", "show"));
        Assert.Contains("share https://play.google.com/store/apps/details?id=com.samplestudio.BlockPuzzleHexa", output);
        // The title's more button and the quit popup's more-game button open developer pages with
        // different ids.
        Assert.Contains("OpenURL http://play.google.com/store/apps/dev?id=DEVELOPER_ID_PLACEHOLDER", output);
        Assert.Contains("OpenURL http://play.google.com/store/apps/dev?id=0000000000000000000", output);
        Assert.Contains("PopupQuit(Clone)", Play.Shows(output)[0]);
        Assert.Contains("text=\"Do you want to quit the game?\"", Play.Shows(output)[0]);
        // The big banner replaces the banner while the popup is open, and back again on cancel.
        string popup = output.Substring(output.IndexOf("> key Escape", StringComparison.Ordinal));
        Assert.Contains("ad banner 320x215 shown", popup);
        Assert.Contains("ad banner 320x50 hidden", popup);
        Assert.Contains("ad banner 320x50 shown", popup.Substring(popup.IndexOf("> tap m_btn_cancel", StringComparison.Ordinal)));
        // Quit: OnApplicationQuit sends the quit analytics, stops the session and kills the process (SIGKILL).
        string quit = output.Substring(output.IndexOf("> tap m_btn_quit", StringComparison.Ordinal));
        Assert.Contains("analytics google Normal_Termination action=NONE", quit);
        Assert.Contains("analytics google session stopped", quit);
        // No wait is echoed after the quit tap: the process was gone before the next command ran.
        Assert.DoesNotContain("> wait", quit);
        Assert.Equal(137, code);
    }

    [Fact]
    public void Analytics_events_reach_Firebase_Unity_and_Google_Analytics()
    {
        // Take(6) runs up to and including the wait after opening the stage, so the hint is used
        // before the two drags in Skip(6) clear it.
        string output = Play.Run(Play.NewDir(), null, Cmds(Title, Tutorial.Take(6).ToArray(), "tap m_btn_hint", "wait 2",
            Tutorial.Skip(6).ToArray(), "tap m_btn_home", "wait 2", "tap btn_quest", "wait 2"));
        // Each stage event goes to both Firebase and Unity analytics with the same name and value.
        foreach (string e in new[] { "Start_Stage A07001=start", "Use_Hint A07001=1", "Clear_Stage A07001=clear" })
        {
            Assert.Contains("analytics firebase " + e, output);
            Assert.Contains("analytics unity " + e, output);
        }
        // The clear time is any whole number followed directly by the end of the line.
        Assert.Matches(@"analytics firebase Clear_Time A07001=\d+\n", output);
        Assert.Matches(@"analytics unity Clear_Time A07001=\d+\n", output);
        // Google Analytics splits the stage id: A07001 becomes action CLASSIC07 and label 001.
        Assert.Contains("analytics google Start_Stage action=CLASSIC07 label=001 value=0", output);
        Assert.Contains("analytics google Use_Hint action=CLASSIC07 label=001 value=1", output);
        Assert.Matches(@"analytics google Clear_Time action=CLASSIC07 label=001 value=\d+\n", output);
        Assert.Contains("analytics google Clear_Stage action=CLASSIC07 label=001 value=0", output);
        Assert.Matches(@"analytics firebase Get_Hint DAILY_LOGIN=\d\n", output);
        // The quest view carries an empty label and a value of 0.
        Assert.Contains("analytics google View action=QUEST label= value=0", output);
    }

    // ---------------------------------------------------------------- rules

    [Fact]
    public void AchievementNode_star_analytics_reward_from_clear_only_repeat_and_theme_once()
    {
        // Boots only to create the singletons; everything after is direct calls on them.
        Play.Run(Play.NewDir(), null, "wait 4");
        var node = DM.achievement;
        AchievementData star = Ach(ACHIEVEMENT_TYPE.GET_STAR);           // clear 3, reward 2, repeating
        // First throws if the table has no CLEAR_THEME row.
        AchievementData theme = node.m_achievement_datas.First(a => a.type == ACHIEVEMENT_TYPE.CLEAR_THEME);
        // Baseline hint count; every reward below is measured against it.
        int hints = DM.m_hint_count;

        // Quest_Star goes out at each whole multiple of the step: 3 and 6 stars -> 1 and 2 (x50).
        string stars = Play.Capture(() => { for (int i = 0; i < 7; i++) node.AddGetStar(); });
        Assert.Equal(2, Play.Count(stars, "Quest_Star"));
        Assert.Contains("Quest_Star action=0050", stars);
        Assert.Contains("Quest_Star action=0100", stars);

        // No reward from a state other than CLEAR.
        Assert.Equal("", Play.Capture(() => node.GetReward(theme.index)));
        Assert.Equal((0, hints), (theme.clear_count, DM.m_hint_count));

        // A repeating one raises its goal by its step on each claim: 3 -> 6 (still CLEAR at 7) -> 9.
        string claims = Play.Capture(() => { node.GetReward(star.index); node.GetReward(star.index); node.GetReward(star.index); });
        Assert.Equal((9, 2, ACHIEVEMENT_STATE.ENABLE, hints + 4), (star.max, star.clear_count, star.state, DM.m_hint_count));
        Assert.Equal(2, Play.Count(claims, "analytics firebase Get_Hint MISSION_GET_STAR=2"));

        // A theme one counts once, pays once, then is complete for good.
        string first = Play.Capture(() => { node.ClearTheme(theme.mode, theme.theme); node.ClearTheme(theme.mode, theme.theme); });
        Assert.Equal(1, Play.Count(first, "Quest_Theme action=CLASSIC07"));
        Assert.Equal((1, ACHIEVEMENT_STATE.CLEAR), (theme.current, theme.state));
        // Only the first claim pays; the repeated claim and the later clear change nothing.
        node.GetReward(theme.index);
        node.GetReward(theme.index);
        node.ClearTheme(theme.mode, theme.theme);
        Assert.Equal((1, 1, true, ACHIEVEMENT_STATE.COMPLETE), (theme.current, theme.clear_count, theme.complete, theme.state));
        // The 4 hints from the star claims plus 3 from the one theme claim.
        Assert.Equal(hints + 4 + 3, DM.m_hint_count);
    }

    [Fact]
    public void Language_cycle_wraps_and_an_unsupported_language_falls_back_to_English()
    {
        Play.Run(Play.NewDir(), null, "wait 4");
        // From Portuguese the cycle wraps to English, then moves on to Korean.
        DM.SetLanguage(SystemLanguage.Portuguese);
        DM.ChangeLanguage();
        Assert.Equal(SystemLanguage.English, DM.m_language);
        DM.ChangeLanguage();
        Assert.Equal(SystemLanguage.Korean, DM.m_language);
        // This key reads the current language's own name.
        Assert.Equal("한국어", Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_3"));
        // Italian is outside the supported set, so it falls back to English at once.
        DM.SetLanguage(SystemLanguage.Italian);
        Assert.Equal(SystemLanguage.English, DM.m_language);
        Assert.Equal("English", Singleton<TranslateManager>.Instance.GetLanguageText("Sub_Option_Sample_3"));
        // The fallback is saved as the enum's int; the default of -1 makes a missing key fail the
        // comparison.
        Assert.Equal((int)SystemLanguage.English, PlayerPrefs.GetInt(DataManager.KEY_GET_LANGUAGE, -1));
    }

    [Fact]
    public void SendQuitScene_reports_normal_shop_fading_and_current_scene()
    {
        // Leaves the game on the CLASSIC theme list.
        Play.Run(Play.NewDir(), null, Cmds(Title, "tap btn_classic", "wait 2"));
        var analytics = Singleton<AnalyticsManager>.Instance;
        // A normal quit reports no scene, whatever is on screen.
        Assert.Contains("Normal_Termination action=NONE", Play.Capture(() => analytics.SendQuitScene(true)));
        Assert.Contains("Forced_Termination action=THEME_LIST label=CLASSIC", Play.Capture(() => analytics.SendQuitScene(false)));
        // While fading, the scene before the fade is reported.
        DM.SetSceneType(SCENE_TYPE.FADING);
        Assert.Contains("Forced_Termination action=THEME_LIST label=CLASSIC", Play.Capture(() => analytics.SendQuitScene(false)));
        // An open shop wins over the scene.
        MonoSingleTon<UIManager>.Instance.OpenPopup(UIManager.POPUP_TYPE.POPUP_SHOP);
        Assert.Contains("Forced_Termination action=SHOP label=", Play.Capture(() => analytics.SendQuitScene(false)));
        // Even with the shop open, a normal quit still reports NONE.
        Assert.Contains("Normal_Termination action=NONE", Play.Capture(() => analytics.SendQuitScene(true)));
    }
}
