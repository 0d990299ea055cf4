// Jobs 4-12 and the in-game part of 13: theme list, stage list, playing a stage to its clear popup, hints, the
// hint stage and theme clear, the rating prompt, pause / leave, the tutorial, cleared stages shown solved, the
// in-game rewarded ad; then rule tests for MapManager, BlockManager and DataManager.StageData.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// End-to-end tests of the classic mode's stage flow, followed by rule tests of the board, block
/// and stage-data classes. The flow tests drive the game with Play.Run scripts of tap, drag, key
/// and wait commands. They check the text output: Play.Shows cuts it into one scene dump per "show"
/// command, and Play.Count counts log lines. They also check the DataManager singleton and the save
/// files. Each Run continues from the save folder it is given, so a second Run in the same test
/// resumes the progress and counts left by the first. The rule tests build MapManager, BlockManager
/// and StageData state by hand, with no scene script.
/// </summary>
public class StageTests
{
    /// <summary>
    /// Read again on every access, so after a Run returns it shows what that script left.
    /// </summary>
    static DataManager Data => Singleton<DataManager>.Instance;
    static DataManager.StageData Stage => Data.stage;
    // Theme list cells follow sort_classic: #1 is theme 7 (tutorial), #2 theme 1 (20 stages), #3 theme 2 (locked).
    static string[] Open(int cell, string stage = "m_array_stage_item[0]/m_btn_stage") => new[] {
        "tap btn_classic", "wait 2", $"tap ScrollThemeItem(Clone)#{cell}/m_btn_theme", "wait 2", $"tap {stage}", "wait 3" };

    /// <summary>A save folder past the first day's dice bonus, with the given hints and stars.</summary>
    static string Ready(int hints = 1, int stars = 0)
    {
        string dir = Play.NewDir();
        // The title script runs once so the DataManager is loaded; the setters below then act on
        // that loaded data.
        Play.Run(dir, null, Play.Title);
        // Known starting counts let tests assert exact results, e.g. 1 hint becomes 0 after one
        // hint tap.
        Data.SetHintCount(hints);
        Data.SetStarCount(stars);
        return dir;
    }

    /// <summary>
    /// A leading "wait 4" lets the first scene come up before the first command. The parts are
    /// flattened in the given order, and the returned text is what Shows and Count parse.
    /// </summary>
    static string Run(string dir, params IEnumerable<string>[] parts) =>
        Play.Run(dir, null, new[] { "wait 4" }.Concat(parts.SelectMany(p => p)).ToArray());

    /// <summary>Drags every block of the stage to its hint cell and lets the clear run.</summary>
    static IEnumerable<string> Solve(int theme, int stage, int mode = 1)
    {
        // Reads the stage table from the test build folder, e.g. Solve(1, 1) reads
        // mode_1/theme_1.json.
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Tables", $"mode_{mode}", $"theme_{theme}.json");
        // Stages are matched by their index field, starting at 1; First throws if the theme has no
        // such stage.
        TableStage table = JsonConvert.DeserializeObject<TableTheme>(File.ReadAllText(path)).stages.First(s => s.index == stage);
        // The extra wait gives the clear popup time to appear before the next command.
        return Play.Solve(table).Append("wait 3");
    }

    /// <summary>
    /// Reads the in-memory classic save of one stage; the checks on disk files are separate.
    /// </summary>
    static StageSaveData Saved(int theme, int stage) => Stage.GetModeByType(MODE_TYPE.CLASSIC).GetThemeByIndex(theme).save_data.GetStageByIndex(stage);

    [Fact]
    public void Theme_list_opens_stage_list_locked_theme_notices_or_opens_with_stars_and_back()
    {
        string dir = Ready();
        // Cell #3 is locked theme 2, and with 0 stars it shows a shortage notice. Cell #2 then
        // opens theme 1's stage list, and the two back buttons go down to the title.
        string output = Run(dir, new[] { "tap btn_classic", "wait 2", "tap ScrollThemeItem(Clone)#3/m_btn_theme", "wait 2", "show",
            "tap PopupNoticeTheme(Clone)/m_btn_ok", "wait 2", "tap ScrollThemeItem(Clone)#2/m_btn_theme", "wait 2", "show",
            "tap SceneStageList(Clone)/m_btn_back", "wait 2", "tap SceneThemeList(Clone)/btn_back", "wait 2", "show" });
        string[] shows = Play.Shows(output);
        Assert.Contains("Not enough stars!", shows[0]);
        Assert.Contains("SceneStageList(Clone)", shows[1]);
        Assert.Contains("SceneTitle(Clone)", shows[2]);
        // The failed attempt leaves theme 2 closed.
        Assert.False(Stage.GetModeByType(MODE_TYPE.CLASSIC).GetThemeByIndex(2).save_data.isOpen);

        // One star is exactly enough: after opening, the count is 0 and the theme's save file
        // exists on disk.
        Data.SetStarCount(1);
        output = Run(dir, new[] { "tap btn_classic", "wait 2", "tap ScrollThemeItem(Clone)#3/m_btn_theme", "wait 2", "show" });
        Assert.DoesNotContain("Not enough stars!", output);
        Assert.Contains("PopupNoticeTheme(Clone)", output);
        Assert.Equal(0, Data.m_star_count);
        Assert.True(Stage.GetModeByType(MODE_TYPE.CLASSIC).GetThemeByIndex(2).save_data.isOpen);
        Assert.True(File.Exists(Path.Combine(dir, "Data", "theme102.json")));
    }

    [Fact]
    public void Stage_list_locked_stage_does_nothing_ad_row_opens_url_then_shop_and_open_stage_starts()
    {
        // Row 2's second stage is still locked, so the first tap finds nothing. The ad row's first
        // tap opens a store URL. After two leave, wait 121 and reopen rounds, the same ad row
        // opens the shop instead.
        string output = Run(Ready(), Open(2, "m_scroll_item(Clone)#2/m_array_stage_item[1]/m_btn_stage"), new[] {
            "tap m_scroll_item(Clone)#1/m_btn_ad", "wait 1", "tap SceneStageList(Clone)/m_btn_back", "wait 121",
            "tap ScrollThemeItem(Clone)#2/m_btn_theme", "wait 2", "tap SceneStageList(Clone)/m_btn_back", "wait 121",
            "tap ScrollThemeItem(Clone)#2/m_btn_theme", "wait 2", "tap m_scroll_item(Clone)#1/m_btn_ad", "wait 2", "show",
            "tap PopupShop(Clone)/m_btn_back", "wait 2", "tap SceneStageList(Clone)/m_btn_shop", "wait 2", "show",
            "tap PopupShop(Clone)/m_btn_back", "wait 2", "tap m_scroll_item(Clone)#2/m_array_stage_item[0]/m_btn_stage", "wait 3" });
        Assert.Contains("(nothing to tap: m_scroll_item(Clone)#2/m_array_stage_item[1]/m_btn_stage)", output);
        Assert.Contains("OpenURL market://details?id=com.fenrodex.WoodBlockPuzzle88", output);
        Assert.Contains("PopupShop(Clone)", Play.Shows(output)[0]);                  // the ad row's HINT ad, then the shop button
        // One SHOP view comes from the ad row and one from the list's shop button.
        Assert.Equal(2, Play.Count(output, "View action=SHOP"));
        // Only the last tap starts a stage; the locked one started nothing.
        Assert.Equal(1, Play.Count(output, "unity Start_Stage A01001"));
        Assert.Equal(SCENE_TYPE.INGAME, Data.m_scene_type);
        Assert.Equal(GAME_STATE.PLAY, Data.m_game_state);
    }

    [Fact]
    public void Play_a_stage_wrong_drop_reset_clear_saves_then_next_and_home()
    {
        string dir = Ready();
        // (300,300) is not a valid drop, so the block goes back with the failed sound. Reset then
        // clears the board before the scripted solve.
        string output = Run(dir, Open(2), new[] { "drag m_trans_root_wait/GameBlock(Clone)#2 300 300", "wait 1", "show",
            "tap m_btn_reset", "wait 1" }, Solve(1, 1), new[] { "show" });
        Assert.Contains("sound m_source_block_put_failed", output);
        // The wait root follows the put root at the same indent, so nothing was placed on the
        // board.
        Assert.Contains("m_trans_root_put (-277.5,0)\n    m_trans_root_wait", Play.Shows(output)[0]);   // nothing on the board
        Assert.Contains("End Game", output);
        Assert.Contains("PopupResultClearStage(Clone)", Play.Shows(output)[1]);
        // The shadow was shown on the drop cell while dragging and hidden on the drop.
        var bm = MonoSingleTon<GameManager>.Instance.blockmanager;
        // Each placed block is paired with the shadow carrying the same block index.
        for (int i = 0; i < bm.m_trans_root_put.childCount; i++)
        {
            Transform block = bm.m_trans_root_put.GetChild(i), shadow = Enumerable.Range(0, bm.m_trans_root_shadow.childCount)
                .Select(bm.m_trans_root_shadow.GetChild).First(s => s.GetComponent<GameBlock>().GetBlockData.index == block.GetComponent<GameBlock>().GetBlockData.index);
            Assert.False(shadow.gameObject.activeSelf);
            Assert.Equal(block.localPosition, shadow.localPosition);
        }
        // Saved: a star, the next stage open, the layout of the clear.
        Assert.Equal(1, Data.m_star_count);
        Assert.True(Saved(1, 1).isClear);
        Assert.True(Saved(1, 2).isOpen);
        // Entries are index:x,y; block 0's cell (3,3) is also its hint cell in the hint test.
        Assert.Equal(new[] { "0:3,3", "1:2,2" }, Saved(1, 1).list_clear_blocks.Select(c => $"{c.index}:{c.x},{c.y}"));
        // The save file is AES-encrypted, so it is decrypted before looking for the field.
        Assert.Contains("list_clear_blocks", TextCrypt.AESDecrypt256(File.ReadAllText(Path.Combine(dir, "Data", "theme101.json"))));

        // Same folder: stage 2 is now open in row 2, Next goes on to stage 3, and Home returns to
        // the title.
        output = Run(dir, new[] { "tap btn_classic", "wait 2", "tap ScrollThemeItem(Clone)#2/m_btn_theme", "wait 2",
            "tap m_scroll_item(Clone)#2/m_array_stage_item[1]/m_btn_stage", "wait 3" }, Solve(1, 2), new[] { "tap m_btn_next", "wait 3" },
            Solve(1, 3), new[] { "tap m_btn_home", "wait 2", "show" });
        Assert.Contains("unity Start_Stage A01003", output);
        Assert.Contains("SceneTitle(Clone)", Play.Shows(output)[0]);
        // One star per first clear: stage 1 gave 1, and stages 2 and 3 bring the total to 3.
        Assert.Equal(3, Data.m_star_count);
        Assert.True(Saved(1, 4).isOpen);
    }

    [Fact]
    public void Hint_spends_one_and_shows_the_outline_idle_twinkles_till_a_touch_and_none_opens_the_shop()
    {
        // With 1 hint, the first tap spends it and shows the outline. After 11 idle seconds the
        // twinkle shows. The second tap, with 0 hints, opens the shop.
        string output = Run(Ready(hints: 1), Open(2), new[] { "tap m_btn_hint", "wait 3", "show", "wait 11", "show", "tap m_btn_hint", "wait 2", "show" });
        string[] shows = Play.Shows(output);
        // Logged once, so the second tap, made with no hints left, spent nothing.
        Assert.Equal(1, Play.Count(output, "unity Use_Hint A01001=1"));
        // Block 0's hint cell (3,3): -277.5 + 3*69, 3*81 + 40.5.
        Assert.Contains("m_trans_root_hint (-277.5,0)\n      GameBlock(Clone) (-70.5,283.5)", shows[0]);
        Assert.DoesNotContain("m_obj_twinkle", shows[0]);
        Assert.Contains("m_obj_twinkle", shows[1]);
        Assert.Contains("PopupShop(Clone)", shows[2]);
        Assert.DoesNotContain("m_obj_twinkle", shows[2]);       // a tap is a touch: the idle twinkle stops
        Assert.Equal(0, Data.m_hint_count);
    }

    [Fact]
    public void Hint_stage_20_pays_a_hint_then_theme_clear_pays_its_reward()
    {
        // Starting at 0 hints means the final count is only the rewards. Stage 20 is opened in
        // memory and then written with SaveThemeData so the list shows it.
        string dir = Ready(hints: 0);
        Stage.SetSelectedMode(MODE_TYPE.CLASSIC);
        Stage.SetSelectedTheme(1);
        Saved(1, 20).isOpen = true;
        Stage.SaveThemeData(MODE_TYPE.CLASSIC, 1);

        // Stage 20 sits in row #6, item [3], because the ad row comes before the row of the last
        // open, uncleared stage.
        string output = Run(dir, Open(2, "m_scroll_item(Clone)#6/m_array_stage_item[3]/m_btn_stage"), Solve(1, 20),
            new[] { "show", "tap m_btm_ok", "wait 3", "show", "tap PopupResultClearTheme(Clone)/m_btm_ok", "wait 2", "show" });
        Assert.Contains("Get_Hint CLEAR_STAGE_20TH=1", output);
        string[] shows = Play.Shows(output);
        Assert.Contains("PopupResultClearHintStage(Clone)", shows[0]);
        Assert.Contains("PopupResultClearTheme(Clone)", shows[1]);
        Assert.Contains("SceneThemeList(Clone)", shows[2]);
        // The single hint logged for the 20th stage plus the theme reward; isGetReward is saved
        // with the theme.
        Assert.Equal(1 + StaticData.hint_reward_clear_theme, Data.m_hint_count);
        Assert.True(Stage.GetModeByType(MODE_TYPE.CLASSIC).GetThemeByIndex(1).save_data.isGetReward);
        Assert.Equal(1, Data.achievement.m_achievement_datas.First(a => a.type == ACHIEVEMENT_TYPE.CLEAR_THEME && a.mode == MODE_TYPE.CLASSIC && a.theme == 1).current);

        // After a restart the reward read back from the save is not paid again.
        Data.SetLoadClearDataActive(false);
        output = Run(dir, Open(2, "m_scroll_item(Clone)#6/m_array_stage_item[3]/m_btn_stage"), Solve(1, 20));
        Assert.Contains("Clear_Stage A01020", output);
        // The reward flag read back from the save stops a second payment, and the hint count is
        // unchanged.
        Assert.DoesNotContain("Get_Hint CLEAR_THEME", output);
        Assert.Equal(1 + StaticData.hint_reward_clear_theme, Data.m_hint_count);
    }

    [Fact]
    public void Rating_prompt_after_the_seventh_clear_later_then_ok_opens_the_store()
    {
        // Stages 1 to 7 of theme 1; the list's ad row stands before the row of the last open stage.
        IEnumerable<string>[] seven(int row) => new[] { Open(2, $"m_scroll_item(Clone)#{row}/m_array_stage_item[0]/m_btn_stage") }.Concat(
            Enumerable.Range(1, 7).SelectMany(s => new[] { Solve(1, s), s < 7 ? new[] { "tap m_btn_next", "wait 3" } : new string[0] })).ToArray();
        string dir = Ready();
        // On a fresh save the ad row is row #1, so stage 1 is in row #2. Seven clears and a Next
        // show the prompt; Later closes it, and Next starts stage 8.
        string output = Run(dir, seven(2).Append(new[] { "tap m_btn_next", "wait 2", "show", "tap m_btn_later", "wait 2", "tap m_btn_next", "wait 3" }).ToArray());
        Assert.Equal(1, Play.Count(output, "PopupSuggestRating(Clone)"));
        Assert.Contains("unity Start_Stage A01008", output);
        Assert.DoesNotContain("OpenURL", output);
        // Later does not mark the prompt as shown, so it may come back.
        Assert.False(Data.m_is_shown_rating_popup);

        Data.SetLoadClearDataActive(false);     // the option: cleared stages replay instead of showing solved
        // After the first seven clears the ad row sits before stage 8's row, so stage 1 is now in
        // row #1. This time Home after the seventh clear brings the prompt, and OK opens the store
        // and marks it shown.
        output = Run(dir, seven(1).Append(new[] { "tap m_btn_home", "wait 2", "tap PopupSuggestRating(Clone)/m_btn_ok", "wait 2" }).ToArray());
        Assert.Contains("OpenURL market://details?id=com.example.blockpuzzle", output);
        Assert.True(Data.m_is_shown_rating_popup);
    }

    [Fact]
    public void Back_key_pauses_no_leaves_to_the_list_back_and_quest_buttons_leave()
    {
        // Escape opens the pause popup; Yes keeps playing, and No returns to the stage list.
        // Open(2).Skip(4) drops the classic and theme taps because the list is already up. The
        // in-game back button then leaves to the list, and the quest button leaves to the quest
        // list.
        string output = Run(Ready(), Open(2), new[] { "key Escape", "wait 2", "show", "tap m_btn_yes", "wait 2", "key Escape", "wait 2",
            "tap m_btn_no", "wait 2", "show" }, Open(2).Skip(4), new[] { "tap inGameUI/m_btn_back", "wait 2", "show" },
            Open(2).Skip(4), new[] { "tap m_btn_quest", "wait 2" });
        Assert.Contains("text=\"Game paused\"", output);
        Assert.Contains("SceneStageList(Clone)", Play.Shows(output)[1]);
        Assert.Contains("SceneStageList(Clone)", Play.Shows(output)[2]);
        // Three starts: the first Open and the two Skip(4) reopenings.
        Assert.Equal(3, Play.Count(output, "unity Start_Stage A01001"));
        Assert.Equal(SCENE_TYPE.QUEST_LIST, Data.m_scene_type);

        // The clear closes the hidden pause popup; the next stage's pause still opens and stays.
        output = Run(Ready(), Open(2), new[] { "key Escape", "wait 2", "tap m_btn_yes", "wait 2" }, Solve(1, 1),
            new[] { "tap m_btn_next", "wait 3", "key Escape", "wait 2", "show" });
        // On the next stage, the pause popup opened by Escape is present in the dump.
        Assert.Contains("text=\"Game paused\"", Play.Shows(output)[0]);
    }

    [Fact]
    public void Tutorial_guides_theme_7_stages_1_and_2_then_ok_on_the_last_stage()
    {
        // Cell #1 is tutorial theme 7, where Escape opens no pause. Dropping block 1 first is
        // ignored. Dropping block 0 on block 1's cell sends it back, and the next two drags finish
        // stage 1; stage 2 is then solved from its table.
        string output = Run(Ready(), Open(1), new[] { "show", "key Escape", "wait 1",
            "drag m_trans_root_wait/GameBlock(Clone)#2 136.5 52.5", "wait 1", "drag m_trans_root_wait/GameBlock(Clone)#1 136.5 52.5", "wait 1",
            // block 0 went back behind block 1 in the wait area
            "drag m_trans_root_wait/GameBlock(Clone)#2 -174 133.5", "drag m_trans_root_wait/GameBlock(Clone) 136.5 52.5", "wait 3",
            "tap m_btn_next", "wait 3" }, Solve(7, 2), new[] { "show", "tap m_btn_ok", "wait 2", "show" });
        string[] shows = Play.Shows(output);
        Assert.DoesNotContain("PopupPause", output);        // no pause during the tutorial
        // The hand and the outline point at block 0's cell (1,3).
        Assert.Contains("Canvas (0,0)\n  Tutorial (0,0)\n    TutorialClassic(Clone) (0,0)\n      m_img_howtoplay (0,0)\n      m_trans_root_block (-277.5,0)\n      obj_hands[0]", shows[0]);
        // Cell (1,3) traced: x = -277.5 + 1*69 = -208.5, y = 3*81 + 40.5 = 283.5.
        Assert.Contains("m_trans_root_hint (-277.5,0)\n      GameBlock(Clone) (-208.5,283.5)", shows[0]);
        // Block 1 before block 0 is ignored; block 0 on block 1's cell goes back.
        Assert.Equal(1, Play.Count(output, "sound m_source_block_put_failed"));
        Assert.Equal(2, Play.Count(output, "unity Clear_Stage A07"));
        // Both tutorial steps are stored in PlayerPrefs, and the tutorial flag is off afterwards.
        Assert.Equal(1, PlayerPrefs.GetInt(TutorialClassic.TUTORIAL_CLASSIC_FIRST));
        Assert.Equal(1, PlayerPrefs.GetInt(TutorialClassic.TUTORIAL_CLASSIC_SECOND));
        Assert.False(Data.m_is_tutorial);
        // The last tutorial stage's popup has OK instead of Next.
        Assert.Contains("m_btn_ok (", shows[1]);
        Assert.DoesNotContain("m_btn_next (", shows[1]);
        Assert.DoesNotContain("TutorialClassic(Clone)", shows[2]);
        Assert.Contains("SceneThemeList(Clone)", shows[2]);
    }

    [Fact]
    public void A_cleared_stage_restarted_shows_its_board_solved_and_locked()
    {
        // Restart replays the cleared stage with its saved layout; the drag afterwards tests that
        // the placed blocks cannot be picked up.
        string output = Run(Ready(), Open(2), Solve(1, 1), new[] { "tap m_btn_restart", "wait 3",
            "drag m_trans_root_put/GameBlock(Clone)#1 300 -300", "wait 1", "show" });
        Assert.Equal(2, Play.Count(output, "unity Start_Stage A01001"));
        // Only output after the restart tap is searched, because the scripted solve before it
        // played select sounds.
        Assert.DoesNotContain("sound m_source_block_select", output.Substring(output.IndexOf("> tap m_btn_restart")));
        // Positions come from the saved layout: block 0 at (3,3) gives (-70.5,283.5), and block 1
        // at (2,2) gives -277.5 + 2*69 = -139.5 and 2*81 = 162, with no 40.5 offset in that
        // column.
        Assert.Contains("m_trans_root_put (-277.5,0)\n      GameBlock(Clone)#1 (-70.5,283.5)", Play.Shows(output)[0]);
        Assert.Contains("GameBlock(Clone)#2 (-139.5,162)", Play.Shows(output)[0]);
        // Replaying a cleared stage pays no second star.
        Assert.Equal(1, Data.m_star_count);
    }

    [Fact]
    public void Rewarded_ad_in_game_adds_five_hints_and_shows_the_reward_popup()
    {
        string output = Run(Ready(hints: 2), Open(2), new[] { "tap m_btn_ad", "wait 3", "show" });
        Assert.Contains("Get_Hint SHOW_AD_INGAME=5", output);
        Assert.Contains("PopupReward(Clone)", Play.Shows(output)[0]);
        // 2 starting hints plus the 5 from the ad.
        Assert.Equal(7, Data.m_hint_count);
        Assert.Equal(1, Data.achievement.m_achievement_datas.First(a => a.type == ACHIEVEMENT_TYPE.VIEW_AD).current);
    }

    // ---- Rules ----

    static TableBlockTile[] Tiles(params int[] xy) => Enumerable.Range(0, xy.Length / 2).Select(i => new TableBlockTile { x = xy[2 * i], y = xy[2 * i + 1] }).ToArray();

    [Fact]
    public void MapManager_odd_anchor_columns_shift_odd_tile_columns_down_and_the_end_needs_every_enable_cell()
    {
        Play.ResetGame();
        var enable = new[] { (3, 1), (4, 2), (2, 3), (3, 3) };
        // A 9 by 6 grid indexed tiles[x][y], with four ENABLE cells that exactly two placements of
        // the pair can cover.
        var stage = new TableStage { map = new TableMap { tiles = Enumerable.Range(0, 9).Select(x => Enumerable.Range(0, 6).Select(y =>
            new TableMapTile { x = x, y = y, type = enable.Contains((x, y)) ? MAP_TILE_TYPE.ENABLE : MAP_TILE_TYPE.EMPTY }).ToArray()).ToArray() } };
        var map = new MapManager();
        map.Init();
        map.SetTableData(stage, new StageSaveData());
        TableBlockTile[] pair = Tiles(0, 0, 1, 0);
        // At odd anchor x = 3, the tile at offset (1,0) lands one row lower, on (4,2).
        Assert.True(map.IsEnablePutBlock(pair, 3, 1));     // odd anchor: (3,1) and (4,2)
        Assert.True(map.IsEnablePutBlock(pair, 2, 3));     // even anchor: (2,3) and (3,3)
        Assert.False(map.IsEnablePutBlock(pair, 3, 0));    // (4,1) is EMPTY
        // Anchor x = 8 would put the second tile at x = 9, past the last column, 8.
        Assert.False(map.IsEnablePutBlock(pair, 8, 1));    // off the board
        map.PutBlockToMap(pair, 3, 1);
        Assert.False(map.IsEnablePutBlock(pair, 3, 1));
        Assert.False(map.IsEndGame());
        map.PutBlockToMap(pair, 2, 3);
        // The game ends only when all four ENABLE cells are filled.
        Assert.True(map.IsEndGame());
        // Lifting the block frees (3,1) and (4,2), so the board is no longer complete and the same
        // placement fits again.
        map.SelectBlockOnTheMap(pair, 3, 1);               // picked up again: its cells are free
        Assert.False(map.IsEndGame());
        Assert.True(map.IsEnablePutBlock(pair, 3, 1));
        // Clears every placed block, including the pair at (2,3) that was never lifted.
        map.ReSetAllBlocks();
        Assert.True(map.IsEnablePutBlock(pair, 2, 3));
    }

    [Fact]
    public void BlockManager_hints_waiting_blocks_in_order_each_once_skipping_those_without_a_hint_cell()
    {
        Play.ResetGame();
        var blocks = new BlockManager();
        // Three single-tile blocks whose hint_posi_x is -1, 2 and 0; -1 means no hint cell.
        var stage = new TableStage { blocks = new[] { -1, 2, 0 }.Select((hx, i) => new TableBlock { index = i, hint_posi_x = hx, tiles = Tiles(0, 0) }).ToArray() };
        blocks.SetTableData(stage, new StageSaveData());
        blocks.ChangeBlockState(1, BLOCK_STATE.PUT_MAP);
        // Each call returns the next waiting, unhinted block that has a hint cell and marks it as
        // hinted; once none is left it returns -1.
        Assert.Equal(2, blocks.ShowHintBlockIndex());      // 0 has no hint cell, 1 is on the map
        Assert.Equal(-1, blocks.ShowHintBlockIndex());
        blocks.ReSetAllBlocks();
        // Reset frees block 1 into the wait area, while block 2 stays marked and is not returned
        // again.
        Assert.Equal(1, blocks.ShowHintBlockIndex());      // back in the wait area, not hinted yet
        Assert.Equal(-1, blocks.ShowHintBlockIndex());
        // Loading the table again clears the hinted marks.
        blocks.SetTableData(stage, new StageSaveData());   // a new game hints afresh
        Assert.Equal(1, blocks.ShowHintBlockIndex());
    }

    [Fact]
    public void StageData_clear_opens_the_next_stage_pays_hint_stage_and_theme_once_moves_the_ad_row_and_opens_themes_for_stars()
    {
        // A fresh folder with a bare wait loads the data, so there are no stars yet.
        Play.Run(Play.NewDir(), null, "wait 4");
        Data.SetHintCount(0);
        Stage.SetSelectedMode(MODE_TYPE.CLASSIC);
        Assert.False(Stage.OpenTheme(MODE_TYPE.CLASSIC, 2));   // costs a star, none yet
        Stage.SetSelectedTheme(1);
        // 20 stages: five rows of four, the ad row before the row holding the last open, uncleared stage.
        Assert.Equal(6, Stage.m_list_stage_item_datas.Count);
        Assert.True(Stage.m_list_stage_item_datas[0].isShowAds);
        for (int s = 1; s <= 4; s++)
        {
            Stage.SetSelectedStage(s);
            // Clears the selected stage with a one-block layout, x = s, so each stage's saved
            // layout can be told apart.
            Stage.ClearStage(new List<ClearBlockData> { new ClearBlockData { index = 0, x = s, y = 1 } });
        }
        Assert.True(Saved(1, 5).isOpen && !Saved(1, 6).isOpen);
        Assert.Equal(4, Saved(1, 4).list_clear_blocks[0].x);
        // With stages 1 to 4 cleared, stage 5 in the second stage row is the last open, uncleared
        // one, so the ad row moves to index 1.
        Assert.True(Stage.m_list_stage_item_datas[1].isShowAds);
        // Stage 4 is still selected; a second clear pays neither a star nor a hint.
        Stage.ClearStage(new List<ClearBlockData>());          // stage 4 again: no second star
        Assert.Equal(4, Data.m_star_count);
        Assert.Equal(0, Data.m_hint_count);

        AchievementData theme = Data.achievement.m_achievement_datas.First(a => a.type == ACHIEVEMENT_TYPE.CLEAR_THEME && a.mode == MODE_TYPE.CLASSIC && a.theme == 1);
        Stage.SetSelectedStage(20);
        Stage.ClearStage(new List<ClearBlockData>());
        // Clearing stage 20 twice pays the hint-stage and theme rewards only once, and only one
        // star: 4 becomes 5.
        Stage.ClearStage(new List<ClearBlockData>());
        Assert.Equal(StaticData.hint_reward_clear_stage_20th + StaticData.hint_reward_clear_theme, Data.m_hint_count);
        Assert.True(Stage.m_is_show_bonus_stage_popup && Stage.m_is_show_bonus_theme_popup);
        Assert.True(Stage.m_selected_theme_data.save_data.isClear);
        Assert.Equal(1, theme.current);
        Assert.Equal(5, Data.m_star_count);

        // Opening theme 2 spends one star, 5 to 4; the second call finds it open and spends
        // nothing.
        Assert.True(Stage.OpenTheme(MODE_TYPE.CLASSIC, 2));
        Assert.False(Stage.OpenTheme(MODE_TYPE.CLASSIC, 2));   // already open: nothing spent
        Assert.Equal(4, Data.m_star_count);
    }
}
