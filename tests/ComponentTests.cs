// Jobs 24-27: components that scenes and prefabs hold, started on their own (the example with that scene name)
// or added to the running game (`add TYPE`), their inspector values set with `set`.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts single components, either as the scene named after them or by `add` into a game that is
/// at the title or in stage 1 of theme 7. It sets their inspector fields with `set`. It then checks
/// the printed tree, the captured standard error, and the DataManager and TableManager state left
/// behind. Run wraps Play.Run in WithError, so anything logged with Debug.LogError appears after a
/// [stderr] marker at the end of the output.
/// </summary>
public class ComponentTests
{
    static readonly string[] TITLE = Play.Title;
    /// <summary>
    /// Boots to the title, opens classic mode, then a theme item and its first stage, and adds
    /// TestCode there. The A07001 and A07002 ids and Cleared below show that this is theme 7.
    /// </summary>
    static readonly string[] STAGE_7_1 = TITLE.Concat(new[] { "tap btn_classic", "wait 2", "tap ScrollThemeItem(Clone)#1/m_btn_theme", "wait 2",
        "tap m_array_stage_item[0]/m_btn_stage", "wait 3", "add TestCode" }).ToArray();
    static DataManager Data => Singleton<DataManager>.Instance;

    /// <summary>Play.Run with Debug.LogError's standard error caught too (these components log with it).</summary>
    static string Run(string scene, params string[] commands) => WithError(() => Play.Run(Play.NewDir(), scene, commands));

    /// <summary>
    /// Console.Error is shared by the whole process, so the finally restores the old writer even
    /// when the run throws. The captured text is placed after the run's output, behind a [stderr]
    /// line.
    /// </summary>
    static string WithError(Func<string> run)
    {
        TextWriter err0 = Console.Error;
        var err = new StringWriter();
        Console.SetError(err);
        try { string output = run(); return output + "\n[stderr]\n" + err; }
        finally { Console.SetError(err0); }
    }

    /// <summary>
    /// Returns the text from the last echo of a command onward: ordinal matching keeps culture
    /// rules out, and LastIndexOf picks the final use of a repeated command. Throws if the command
    /// was never echoed, because Substring gets -1.
    /// </summary>
    static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command, StringComparison.Ordinal));

    /// <summary>
    /// Reads the saved clear flag of one stage in classic-mode theme 7; First throws if the theme
    /// or the stage index is not there.
    /// </summary>
    static bool Cleared(int stage) =>
        Data.stage.m_mode_data[0].themes.First(t => t.index == 7).save_data.stages.First(s => s.index == stage).isClear;

    [Fact]
    public void TestCode_on_the_title_adds_stars_prints_the_scene_opens_the_mode_notice_and_sends_analytics()
    {
        string output = Run(null, TITLE.Concat(new[] { "tap btn_double", "wait 1", "tap m_btn_ok", "wait 1", "add TestCode",
            "set TestCode count 7", "set TestCode add_star true", "set TestCode check_current_scene true",
            "set TestCode open_mode_popup true", "wait 1", "show", "set TestCode send_analytics true", "wait 2" }).ToArray());
        Assert.Equal(7, Data.m_star_count);
        // The scene name is logged with Debug.LogError, so it is searched for only in the stderr
        // part.
        Assert.Contains("TITLE", output.Substring(output.IndexOf("[stderr]")));
        string popup = After(output, "show");
        Assert.Contains("PopupNotice(Clone)", popup);
        Assert.Contains("text=\"Congratulations!\"", popup);
        Assert.Contains("First", output);
        // send_analytics is set after the show, so its event is expected only in the later output.
        Assert.Contains("analytics unity TestClear_CLASSIC_1 stage_1-10=3", output);
    }

    [Fact]
    public void TestCode_in_a_stage_fills_the_board_and_ends_it_by_toggles_and_by_space()
    {
        // The two A07001 clears come from put_all followed by the second check_end, and from
        // clear_stage after the restart; key Space in stage 2 gives A07002.
        string output = Run(null, STAGE_7_1.Concat(new[] { "set TestCode check_current_scene true", "set TestCode check_end true", "wait 1",
            "set TestCode put_all true", "set TestCode check_end true", "wait 4", "tap m_btn_restart", "wait 3",
            "set TestCode clear_stage true", "wait 4", "tap m_btn_next", "wait 3", "key Space", "wait 4", "show" }).ToArray());
        Assert.Contains("INGAME", output.Substring(output.IndexOf("[stderr]")));
        Assert.Equal(2, Play.Count(output, "analytics unity Clear_Stage A07001=clear"));      // check_end on a part-filled board ends nothing
        Assert.Contains("Clear_Stage A07002=clear", output);
        Assert.True(Cleared(1) && Cleared(2));
        Assert.Contains("PopupResultClearStage(Clone)", After(output, "show"));
    }

    [Fact]
    public void TestCode_auto_clear_plays_through_the_theme()
    {
        string output = Run(null, STAGE_7_1.Concat(new[] { "set TestCode auto_clear true", "wait 30" }).ToArray());
        Assert.Contains("1 / 2", output);
        Assert.Contains("Clear_Stage A07001=clear", output);
        Assert.Contains("Clear_Stage A07002=clear", output);
        Assert.True(Cleared(1) && Cleared(2));
        // Time.timeScale must be back at 1 once auto_clear has finished.
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>
    /// Dumps every loaded stage table as JSON in ordinal key order, so two loads compare as equal
    /// strings whatever order the dictionary holds.
    /// </summary>
    static string Stages() => Newtonsoft.Json.JsonConvert.SerializeObject(
        Singleton<TableManager>.Instance.stage.dic_stage.OrderBy(kv => kv.Key, StringComparer.Ordinal));

    [Fact]
    public void TestLoadFile_loads_every_stage_table_from_json_and_from_binary()
    {
        string json = Run("TestLoadFile");
        Assert.True(float.Parse(Regex.Match(json, @"Time = (\S+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 0f);  // real time
        string stages = Stages();
        Assert.Equal(70, Singleton<TableManager>.Instance.stage.dic_stage.Count);

        // load_binary is an inspector value read in Start: a `set` at the top of the input is there before the first frame.
        TextWriter err0 = Console.Error;
        // Sends stderr into the same stream as stdout, so the pattern below sees the load_binary
        // log line before the Time line in the order they were written. WithError would put all
        // error text at the end and lose that order.
        Console.SetError(new ToOutput());
        string binary;
        try { binary = Play.Run(Play.NewDir(), "TestLoadFile", "set TestLoadFile load_binary true", "wait 1"); }
        finally { Console.SetError(err0); }
        Assert.Matches(@"load_binary = True\n[\s\S]*Time = ", binary);
        Assert.DoesNotContain("Exception", binary);
        Assert.Equal(stages, Stages());     // the shipped binary tables match the JSON ones
        Assert.Equal(20, Data.stage.m_mode_data[0].themes[0].save_data.stages.Length);
    }

    /// <summary>Standard error written in line with standard output, whichever writer that is at the time.</summary>
    sealed class ToOutput : TextWriter
    {
        public override System.Text.Encoding Encoding => Console.Out.Encoding;
        /// <summary>
        /// Only Write(char) is overridden; TextWriter's other writes end up here, and each char
        /// goes to whatever Console.Out is at that moment.
        /// </summary>
        public override void Write(char value) => Console.Out.Write(value);
    }

    [Fact]
    public void TestSerializable_prints_its_two_json_lines()
    {
        string output = Run("TestSerializable");
        // \r is removed so the check holds with either line ending.
        Assert.Contains("{\"a\":true}\n{\"a\":false}", output.Replace("\r", ""));
    }

    [Fact]
    public void TestText_shows_the_hint_count_and_its_toggle_adds_a_hint()
    {
        string output = Run("TestText", "show", "set TestText test true", "show");
        // Splitting on the echo gives the text before the first show at [0], then the two trees at
        // [1] and [2].
        string[] shows = output.Split("> show");
        Assert.Contains("m_text (0,0) text=\"\"", shows[1]);
        Assert.Contains("m_text (0,0) text=\"1\"", shows[2]);
        Assert.Equal(1, Data.m_hint_count);
    }

    [Fact]
    public void TestTweenRotate_turns_its_target_and_starts_over()
    {
        string output = Play.Run(Play.NewDir(), "TestTweenRotate", "wait 0.5", "show");
        float z = float.Parse(Regex.Match(output, @"m_tran_target \(0,0\) rotation=\(0,0,([\d.]+)\)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        Assert.InRange(z, 20f, 25f);     // 2.5 s: one 2 s turn to 90 degrees done, a quarter of the next
    }

    [Fact]
    public void TestNaScroll_lists_100_rows_and_jumps_to_one()
    {
        string output = Run("TestNaScroll", "show", "set TestNaScroll index 50", "set TestNaScroll move true", "show");
        string[] shows = output.Split("> show");
        string first = shows[1], jumped = shows[2];
        // Each row clone is numbered with #, so counting that prefix counts the rows.
        Assert.Equal(100, Play.Count(first, "m_scrollItem(Clone)#"));
        // -10395 is 99 × 105, which fits rows placed 105 apart starting from y 0.
        Assert.Contains("m_text (0,-10395) text=\"99\"", first);
        Assert.Contains("m_text (0,2.5) text=\"50\"", jumped);
    }

    [Fact]
    public void TestCenterOnChild_moves_its_scrolls_and_MoveScroll()
    {
        string output = Play.Run(Play.NewDir(), "TestCenterOnChild", "set TestCenterOnChild m_test_target 0.25", "set TestCenterOnChild m_test_loop true",
            "wait 1.5", "show");
        // m_test_loop moves loop_scroll to the 0.25 target and leaves the plain scroll at 0.
        Assert.Contains("loop_scroll (0,0) scroll=0.25\n  scroll (0,0) scroll=0\n", output);

        output = Play.Run(Play.NewDir(), "TestCenterOnChild", "set TestCenterOnChild m_test_target 0.5", "set TestCenterOnChild m_test_SetContentAnchoredPosition true",
            "wait 1.5", "set TestCenterOnChild m_move_item_index 3", "set TestCenterOnChild m_test_move_scoll true", "wait 1",
            "set TestCenterOnChild m_testvelocity_down true", "show");
        Assert.Contains("loop_scroll (0,0) scroll=0.7\n  scroll (0,0) scroll=0.5\n", output);  // item 3 of 11 (the scene's list length)
        // m_testvelocity_down leaves the loop scroll with a vertical velocity of -1.
        Assert.Equal(-1f, UnityEngine.Object.FindObjectOfType<TestCenterOnChild>().loop_scroll.velocity.y);
    }

    [Fact]
    public void TestOnGUI_buttons_sign_in_and_out_show_achievements_init_send_analytics_and_share()
    {
        string output = Run(null, TITLE.Concat(new[] { "add TestOnGUI", "show", "tap ASDASDSAD#5", "tap ASDASDSAD", "tap ASDASDSAD#4",
            "tap ASDASDSAD#2", "tap ASDASDSAD#3", "tap Share", "tap Analytics", "wait 1" }).ToArray());
        // Buttons are listed in name order, and repeated labels are numbered #2 to #5; a tap on
        // the bare name hits the first one.
        Assert.Contains("OnGUI buttons: ASDASDSAD, ASDASDSAD#2, ASDASDSAD#3, ASDASDSAD#4, ASDASDSAD#5, Analytics, Share", output);
        Assert.Contains("> tap ASDASDSAD#5\nsocial play games activated\n> tap ASDASDSAD\nsocial signed in", output);
        Assert.Contains("social achievements UI: 26 reported", output);
        Assert.Contains("social signed out", After(output, "tap ASDASDSAD#2"));
        // Share is checked through the logged Android intent call.
        Assert.Contains("android com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent)", output);
        Assert.Contains("analytics unity TestClear_CLASSIC_1 stage_1-10=2", output);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void BackgroundEffect_drifts_its_layer_and_moves_it_after_each_pass()
    {
        string output = Run("BackgroundEffect", "wait 7", "show", "wait 3", "show", "wait 9", "show");
        // Takes the layer's x from its own line and the drift's y from m_tween_posi at each of the
        // three shows, at 7, 10 and 19 seconds.
        var layer = Regex.Matches(output, @"\nBackgroundEffect \(([-\d.]+),0\)").Select(m => m.Groups[1].Value).ToArray();
        var drift = Regex.Matches(output, @"m_tween_posi \([-\d.]+,([-\d.]+)\)").Select(m => float.Parse(m.Groups[1].Value)).ToArray();
        Assert.Equal(3, drift.Length);
        Assert.True(drift[0] < drift[1], "rises during a pass");
        Assert.True(drift[2] < drift[1], "starts over from the bottom");
        // The shows at 7 and 10 seconds fall in the same pass, so the layer stays put; by 19
        // seconds a pass has completed and it has moved.
        Assert.Equal(layer[0], layer[1]);
        Assert.NotEqual(layer[1], layer[2]);              // a new place after the pass completes
    }

    [Fact]
    public void ExplosionParticles_turns_its_particles_on_one_after_another()
    {
        // Turning the component off hides every particle. Turning it on again restarts the
        // sequence at [0], and [1] follows one second later.
        string output = Run("ExplosionParticles", "wait 31", "set ExplosionParticles enabled false", "show",
            "set ExplosionParticles enabled true", "show", "wait 1", "show");
        string[] shows = output.Split("> show").Skip(1).ToArray();
        Assert.DoesNotContain("m_array_particles[", shows[0]);
        Assert.Contains("m_array_particles[0]", shows[1]);
        Assert.DoesNotContain("m_array_particles[1]", shows[1]);
        Assert.Contains("m_array_particles[1]", shows[2]);
        Assert.DoesNotContain("m_array_particles[2]", shows[2]);
    }

    [Fact]
    public void PlaySoundAnimation_plays_the_theme_clear_sound_from_its_animation()
    {
        string output = Run(null, TITLE.Concat(new[] { "add PlaySoundAnimation" }).ToArray());
        // The sound line is searched for only after the add command's echo.
        Assert.Contains("sound m_source_theme_clear", After(output, "add PlaySoundAnimation"));
    }

    [Fact]
    public void FPSDisplay_EffectManager_and_CustomScrollRect_start_and_do_nothing()
    {
        foreach (string scene in new[] { "FPSDisplay", "EffectManager", "CustomScrollRect" })
        {
            string output = Run(scene, "wait 1", "show");
            // Each scene prints only its own root at (0,0), and the [stderr] part after it is
            // empty, so nothing was logged.
            Assert.Contains($"scene {scene}]\n{scene} (0,0)\n\n[stderr]\n", output.Replace("\r", ""));
        }
    }
}
