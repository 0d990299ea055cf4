// Jobs 3, 13 (shop part), 14, 15 and 21: modes opened with stars, the shop's rewarded ad, hint packs and
// remove ads, unlocks by purchase from the notices, banners and interstitials; then the rules of AdManager,
// InAppManager and DataManager's OpenMode / OpenTheme behind them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static readonly string[] Title = Play.Title;
    /// <summary>
    /// Read after a run, so asserts see the singleton that the last Play.Run in the same test left
    /// behind.
    /// </summary>
    static DataManager D => Singleton<DataManager>.Instance;
    static GameModeData Mode(MODE_TYPE m) => D.stage.GetModeByType(m);

    /// <summary>Boots to the title of a fresh save (daily bonus taken), then the commands.</summary>
    static string Fresh(string dir, params string[] commands) => Play.Run(dir, null, Title.Concat(commands).ToArray());

    /// <summary>A run with the store approving purchases; approval is always turned off again.</summary>
    static string Paid(string dir, params string[] commands)
    {
        // Approval is shared store state; the finally turns it off even when the run throws, so
        // later runs stay unpaid by default.
        StandIn.Store.ApprovePurchases(true);
        try { return Play.Run(dir, null, commands); }
        finally { StandIn.Store.ApprovePurchases(false); }
    }

    /// <summary>Output from the last occurrence of TEXT on.</summary>
    static string After(string output, string text) => output.Substring(output.LastIndexOf(text, StringComparison.Ordinal));

    /// <summary>The number that the hint notice's current-hint digits show.</summary>
    static string CurrentHint(string notice) => string.Concat(Regex.Matches(notice.Split("m_num_current_hint ")[1].Split("m_obj_hint")[0],
        @"m_sprite_numbers\[(\d)\]").Select(m => m.Groups[1].Value));

    /// <summary>
    /// Hints granted by the first daily login bonus in the output; used as the hint count right
    /// after boot.
    /// </summary>
    static int Daily(string output) => int.Parse(Regex.Match(output, @"Get_Hint DAILY_LOGIN=(\d+)").Groups[1].Value);

    [Fact]
    public void Title_locked_double_shows_lacking_stars_then_opens_with_stars()
    {
        string dir = Play.NewDir();
        // A fresh save has no stars, so the notice asks for the full cost of 2.
        string output = Fresh(dir, "tap btn_double", "wait 2", "show");
        Assert.Contains("PopupNotice(Clone)", output);
        Assert.Contains("You need <color=#78FD56FF>2</color> more stars.", output);
        Assert.False(Mode(MODE_TYPE.DOUBLE).isOpen);

        D.SetStarCount(5);   // saved in PlayerPrefs, read back on the next start
        // Restarts on the same save with 5 stars; "wait 4" boots straight to the title without the
        // first-run script.
        output = Play.Run(dir, null, "wait 4", "show", "tap btn_double", "wait 2", "show");
        string before = output.Substring(0, output.IndexOf("> tap btn_double"));
        // With enough stars the title shows the can-open mark and the locked sprite.
        Assert.Contains("m_obj_double_enable_open", before);          // the can-open mark
        Assert.Contains("sprite=m_sprite_double[0]", before);
        string after = After(output, "> show");
        Assert.Contains("<color=#f4fc1f>DOUBLE</color> is now unlocked!", after);
        Assert.Contains("2 stars used.", after);
        Assert.Contains("sprite=m_sprite_double[1]", after);
        Assert.DoesNotContain("m_obj_double_enable_open", after);
        Assert.Contains("Use_Star action=DOUBLE", output);

        // A third start proves the unlock was saved: 5 - 2 = 3 stars left.
        Play.Run(dir, null, "wait 4");   // saved open
        Assert.Equal(3, D.m_star_count);
        Assert.True(Mode(MODE_TYPE.DOUBLE).isOpen);
        Assert.True(Mode(MODE_TYPE.DOUBLE).themes[0].save_data.isOpen);
        Assert.False(Mode(MODE_TYPE.TRICK).isOpen);
    }

    [Fact]
    public void Shop_rewarded_ad_gives_five_hints_VIEW_AD_and_the_hint_notice()
    {
        // The shop's hint_3 button plays a rewarded ad that grants 5 hints.
        string output = Fresh(Play.NewDir(), "tap btn_shop", "wait 2", "tap m_btn_hint_3", "wait 2", "show");
        Assert.Contains("ad vungle rewarded shown", output);
        Assert.Contains("Get_Hint SHOW_AD_SHOP=5", output);
        Assert.Equal(Daily(output) + 5, D.m_hint_count);
        Assert.Equal(1, D.achievement.m_achievement_datas.First(a => a.type == ACHIEVEMENT_TYPE.VIEW_AD).current);
        string notice = After(output, "PopupNoticeHintShop(Clone)");
        // 5 is a single digit, so only the first digit image is drawn.
        Assert.Contains("m_array_img_hint_count[0] (0,0) sprite=m_array_sprite_num[5]", notice);
        Assert.DoesNotContain("m_array_img_hint_count[1]", notice);
    }

    [Fact]
    public void Shop_packs_are_unpaid_by_default_and_paid_add_hints_and_remove_ads()
    {
        string dir = Play.NewDir();
        string output = Fresh(dir, "tap btn_shop", "wait 2", "show", "tap m_btn_hint_55", "wait 1", "show");
        int hints = Daily(output);
        Assert.Contains("m_text_hint_10 (0,0) text=\"10 Hints\"", output);   // hint + benefit_hint of Tables/inapp
        Assert.Contains("m_text_hint_33 (0,0) text=\"35 Hints\"", output);
        Assert.Contains("m_text_hint_55_price (0,0) text=\"$0.99\"", output);  // the store's localized price
        Assert.Contains("purchase 55_hint: cancelled (unpaid)", output);
        Assert.DoesNotContain("PopupNoticeHintShop(Clone)", output);
        Assert.Equal(hints, D.m_hint_count);

        // A paid run on the same save: the 110 pack, then remove ads, then a pause and resume to
        // check that no interstitial appears.
        output = Paid(dir, "wait 4", "tap btn_shop", "wait 2", "tap m_btn_hint_110", "wait 2", "show",
            "tap m_btn_ok", "wait 1", "tap m_btn_remove_ad", "wait 1", "pause", "resume", "wait 1");
        Assert.Contains("purchase 110_hint: paid", output);
        // The 110 pack grants 130 hints, hint plus benefit_hint, which the notice draws as the
        // digits 1, 3 and 0.
        Assert.Equal(hints + 130, D.m_hint_count);
        Assert.Contains("analytics google transaction id=", output);
        Assert.Contains("affiliation=Hint Store revenue=0.99 USD", output);
        Assert.Contains("Get_Hint INAPP=130", output);
        string notice = After(output, "PopupNoticeHintShop(Clone)");
        Assert.Contains("m_array_img_hint_count[0] (0,0) sprite=m_array_sprite_num[1]", notice);
        Assert.Contains("m_array_img_hint_count[1] (0,0) sprite=m_array_sprite_num[3]", notice);
        Assert.Contains("m_array_img_hint_count[2] (0,0) sprite=m_array_sprite_num[0]", notice);
        Assert.Equal((hints + 130).ToString(), CurrentHint(notice));   // the count after the purchase
        string removed = After(output, "> tap m_btn_remove_ad");
        Assert.Contains("purchase remove_ads1: paid", removed);
        Assert.Contains("ad banner 320x50 hidden", removed);
        Assert.DoesNotContain("ad interstitial shown", removed);   // the resume after pause shows none
        Assert.True(D.isRemoveAD);

        // A fresh start on the same save still shows neither a banner nor an interstitial, so
        // remove ads was saved.
        output = Play.Run(dir, null, "wait 4", "pause", "resume", "wait 1");
        Assert.DoesNotContain("ad banner 320x50 shown", output);
        Assert.DoesNotContain("ad interstitial shown", output);
    }

    /// <summary>
    /// Three purchase unlocks in a row: the DOUBLE mode notice, the notice for the seventh CLASSIC
    /// theme item (bought as theme index 6), and the notice for the second daily item (NORMAL),
    /// with a show after each.
    /// </summary>
    static readonly string[] Unlocks =
    {
        "tap btn_double", "wait 2", "tap m_btn_unlock", "wait 2", "show", "tap m_btn_ok", "wait 1",
        "tap btn_classic", "wait 2", "tap ScrollThemeItem(Clone)#7/m_btn_theme", "wait 2", "tap m_btn_unlock", "wait 2", "show",
        "tap m_btn_ok", "wait 1", "tap btn_back", "wait 2",
        "tap btn_daily", "wait 2", "tap ScrollDailyItem(Clone)#2/m_btn_daily", "wait 2", "tap m_btn_unlock", "wait 2", "show",
    };

    [Fact]
    public void Unlock_by_purchase_from_the_mode_theme_and_daily_notices()
    {
        string dir = Play.NewDir();
        // Unpaid: all three purchases cancel, no notice stays open and nothing unlocks.
        string output = Fresh(dir, Unlocks);
        foreach (string id in new[] { "open_mode_double", "open_classic_theme_6", "open_daily_normal" })
            Assert.Contains("purchase " + id + ": cancelled (unpaid)", output);
        Assert.DoesNotContain("PopupNotice", After(output, "> show"));
        Assert.False(Mode(MODE_TYPE.DOUBLE).isOpen);
        Assert.False(Mode(MODE_TYPE.CLASSIC).GetThemeByIndex(6).save_data.isOpen);
        Assert.False(D.daily.GetDailyDataByType(DAILY_MISSION_TYPE.NORMAL).isOpen);

        output = Paid(dir, new[] { "wait 4" }.Concat(Unlocks).ToArray());
        // Each segment after the first starts with one show's snapshot and then holds the logs of
        // the next unlock, so a notice and the following purchase share a segment.
        string[] shows = output.Split("> show");
        Assert.Contains("purchase open_mode_double: paid", shows[0]);
        Assert.Contains("<color=#f4fc1f>DOUBLE</color> is now unlocked!", After(shows[1], "PopupNotice(Clone)"));
        Assert.Contains("purchase open_classic_theme_6: paid", shows[1]);
        Assert.Contains("<color=#45F3FAFF>Rookie1</color> is now unlocked!", After(shows[2], "PopupNoticeTheme(Clone)"));
        Assert.Contains("purchase open_daily_normal: paid", shows[2]);
        Assert.Contains("PopupNoticeDaily(Clone)", shows[3]);
        Assert.Equal(NOTICE_TYPE.DAILY_MISSION_OPEN, D.m_notice_type);

        Play.Run(dir, null, "wait 4");   // saved
        Assert.True(Mode(MODE_TYPE.DOUBLE).isOpen);
        Assert.True(Mode(MODE_TYPE.CLASSIC).GetThemeByIndex(6).save_data.isOpen);
        Assert.True(D.daily.GetDailyDataByType(DAILY_MISSION_TYPE.NORMAL).isOpen);
        // Unlocking by purchase neither spent nor added stars.
        Assert.Equal(0, D.m_star_count);
    }

    [Fact]
    public void Ads_banner_interstitials_after_scene_changes_and_resume_and_quit_big_banner()
    {
        var commands = new List<string>();
        // Five trips to the theme list and back, each trip being two scene changes.
        for (int i = 0; i < 5; i++) commands.AddRange(new[] { "tap btn_classic", "wait 2", "tap btn_back", "wait 2" });
        // Then a pause and resume, a rewarded ad from the shop, and the quit popup opened and
        // cancelled.
        commands.AddRange(new[] { "pause", "resume", "wait 2", "tap btn_shop", "wait 1", "tap m_btn_hint_3", "wait 2",
            "tap m_btn_ok", "wait 1", "tap PopupShop(Clone)/m_btn_back", "wait 1", "key Escape", "wait 2", "tap m_btn_cancel", "wait 2" });
        string output = Fresh(Play.NewDir(), commands.ToArray());

        Assert.Contains("ad banner 320x50 shown", output.Substring(0, output.IndexOf("> tap m_btn_ok")));
        // Title at boot, then theme list / title four times: the fifth theme list is the tenth scene.
        string[] taps = output.Split("> tap btn_classic");
        Assert.DoesNotContain("ad interstitial shown", string.Concat(taps.Take(5)));
        Assert.Contains("ad interstitial shown", taps[5].Substring(0, taps[5].IndexOf("> tap btn_back")));
        // After the pause only the resume shows an interstitial; returning from the rewarded ad
        // shows none.
        Assert.Equal(1, Play.Count(After(output, "> pause"), "ad interstitial shown"));   // resume shows one, not after the rewarded ad
        Assert.Contains("ad vungle rewarded shown", output);
        string quit = After(output, "> key Escape");
        Assert.Contains("ad banner 320x215 shown", quit.Substring(0, quit.IndexOf("> tap m_btn_cancel")));
        Assert.Contains("ad banner 320x50 hidden", quit.Substring(0, quit.IndexOf("> tap m_btn_cancel")));
        Assert.Contains("ad banner 320x215 hidden", After(quit, "> tap m_btn_cancel"));
        Assert.Contains("ad banner 320x50 shown", After(quit, "> tap m_btn_cancel"));
    }

    // ---- Rules ----

    [Fact]
    public void AdManager_interstitial_conditions_and_rewarded_network_order()
    {
        Play.Run(Play.NewDir(), null, "wait 4");
        AdManager ads = AdManager.Instance;
        // Sets both counters and moves the last interstitial time back by ago seconds.
        void Set(int scenes, int clears, float ago)
        {
            D.m_interstitial_change_scene_count = scenes; D.m_interstitial_stage_clear_count = clears;
            D.m_interstitial_time = Time.realtimeSinceStartup - ago;
        }
        // One ad at most: the ad covers the game, and its own resume shows no second one.
        int Shows() => Play.Count(Play.Capture(() => { ads.CheckShowInterstitial(); StandIn.Engine.RunFor(2f); }), "ad interstitial shown");

        // 9 scene changes, 4 clears and 899 seconds are each one short of 10, 5 and 900, so no ad
        // shows.
        Set(9, 4, 899f); Assert.Equal(0, Shows());
        Set(10, 0, 0f); Assert.Equal(1, Shows());
        Assert.Equal(0, D.m_interstitial_change_scene_count);   // counters start again after a shown ad
        Set(0, 5, 0f); Assert.Equal(1, Shows());
        Assert.Equal(0, D.m_interstitial_stage_clear_count);
        Set(0, 0, 900f); Assert.Equal(1, Shows());

        var results = new List<bool>();
        ads.SetShowResultAction(results.Add);
        // Four requests per round, then 3 seconds for them to finish.
        string Round() => Play.Capture(() => { for (int i = 0; i < 4; i++) ads.ShowRewarded(); StandIn.Engine.RunFor(3f); });
        Round();   // Unity Ads loads its placement once first asked
        results.Clear();
        string shown = Round();
        // Each network shows once, in the order Vungle, Unity, AdColony.
        Assert.Equal(new[] { "vungle", "unity", "adcolony" },
            Regex.Matches(shown, @"ad (\w+) rewarded shown").Select(m => m.Groups[1].Value));
        // The fourth request fails at once, so its false is recorded before the three shown ads
        // report true.
        Assert.Equal(new[] { false, true, true, true }, results);   // none left for the fourth: failure at once

        D.SetRemoveAD(true);
        // With ads removed nothing shows, even with every threshold reached.
        Set(10, 5, 900f); Assert.Equal(0, Shows());
    }

    [Fact]
    public void InAppManager_index_table_and_DuplicateTransaction()
    {
        Play.Run(Play.NewDir(), null, "wait 4");
        var inapp = Singleton<TableManager>.Instance.inapp;
        int completed = 0;
        // Sets store approval, registers a completion counter, buys the row with that index and
        // runs 0.2 seconds for the store to answer.
        void Buy(int index, bool paid)
        {
            StandIn.Store.ApprovePurchases(paid);
            try { InAppManager.Instance.SetActionComplete(() => completed++); Play.Capture(() => { InAppManager.Instance.Purchase(inapp.getInappDataByIndex(index).id); StandIn.Engine.RunFor(0.2f); }); }
            finally { StandIn.Store.ApprovePurchases(false); }
        }

        Buy(4, false);   // cancelled, not owned: ads stay
        Assert.False(D.isRemoveAD);
        int hints = D.m_hint_count;
        // Rows 0 to 3 are consumable hint packs: each adds hint plus benefit_hint to the total,
        // and m_reward_hint_count holds only the latest grant.
        for (int i = 0; i < 4; i++)
        {
            Buy(i, true);
            TableInApp row = inapp.getInappDataByIndex(i);
            hints += row.hint + row.benefit_hint;
            Assert.Equal(hints, D.m_hint_count);
            Assert.Equal(row.hint + row.benefit_hint, D.m_reward_hint_count);
        }
        Buy(4, true);
        Assert.True(D.isRemoveAD);
        var daily = new Dictionary<int, DAILY_MISSION_TYPE> { [5] = DAILY_MISSION_TYPE.NORMAL, [6] = DAILY_MISSION_TYPE.HARD, [7] = DAILY_MISSION_TYPE.MASTER, [13] = DAILY_MISSION_TYPE.JUNIOR };
        foreach (var d in daily) { Buy(d.Key, true); Assert.True(D.daily.GetDailyDataByType(d.Value).isOpen); Assert.Equal(NOTICE_TYPE.DAILY_MISSION_OPEN, D.m_notice_type); }
        foreach (var (index, mode) in new[] { (8, MODE_TYPE.DOUBLE), (9, MODE_TYPE.TRICK) })
        { Buy(index, true); Assert.True(Mode(mode).isOpen); Assert.Equal(NOTICE_TYPE.OPEN_MODE_CASH, D.m_notice_type); }
        var themes = new[] { (10, MODE_TYPE.CLASSIC, 6), (11, MODE_TYPE.DOUBLE, 4), (12, MODE_TYPE.TRICK, 4), (14, MODE_TYPE.CLASSIC, 12),
            (15, MODE_TYPE.CLASSIC, 13), (16, MODE_TYPE.CLASSIC, 14), (17, MODE_TYPE.CLASSIC, 15) };
        foreach (var (index, mode, theme) in themes)
        { Buy(index, true); Assert.True(Mode(mode).GetThemeByIndex(theme).save_data.isOpen); Assert.Equal(NOTICE_TYPE.OPEN_THEME, D.m_notice_type); }
        // 4 hint packs, remove ads, 4 dailies, 2 modes and 7 themes: 4 + 1 + 4 + 2 + 7 = 18
        // completions.
        Assert.Equal(18, completed);
        // Theme 16 is not in the bought rows and stays closed.
        Assert.False(Mode(MODE_TYPE.CLASSIC).GetThemeByIndex(16).save_data.isOpen);

        // Owned non-consumables lost from the saves come back through DuplicateTransaction, even unpaid;
        // the completion action stays waiting, as no purchase was processed.
        D.SetRemoveAD(false);
        Mode(MODE_TYPE.TRICK).isOpen = false;
        Mode(MODE_TYPE.CLASSIC).GetThemeByIndex(6).save_data.isOpen = false;
        D.daily.GetDailyDataByType(DAILY_MISSION_TYPE.HARD).isOpen = false;
        foreach (int i in new[] { 4, 9, 10, 6 }) Buy(i, false);
        Assert.True(D.isRemoveAD);
        Assert.True(Mode(MODE_TYPE.TRICK).isOpen);
        Assert.True(Mode(MODE_TYPE.CLASSIC).GetThemeByIndex(6).save_data.isOpen);
        Assert.True(D.daily.GetDailyDataByType(DAILY_MISSION_TYPE.HARD).isOpen);
        Assert.Equal(18, completed);
        // The hint total stays at what rows 0 to 3 granted.
        Buy(0, false);   // a consumable cancelled: nothing
        Assert.Equal(hints, D.m_hint_count);
    }

    [Fact]
    public void DataManager_OpenMode_and_OpenTheme_refuse_when_open_or_short_of_stars()
    {
        Play.Run(Play.NewDir(), null, "wait 4");
        var stage = D.stage;
        // One star, below the cost of 2 for both DOUBLE and theme 6.
        D.SetStarCount(1);
        stage.OpenMode(MODE_TYPE.DOUBLE);                                   // costs 2
        Assert.False(Mode(MODE_TYPE.DOUBLE).isOpen);
        Assert.False(stage.OpenTheme(MODE_TYPE.CLASSIC, 6));                 // costs 2
        // Theme 1 is already open, so OpenTheme refuses even before looking at stars.
        Assert.False(stage.OpenTheme(MODE_TYPE.CLASSIC, 1));                 // already open
        Assert.Equal(1, D.m_star_count);

        D.SetStarCount(2);
        stage.OpenMode(MODE_TYPE.DOUBLE);
        Assert.True(Mode(MODE_TYPE.DOUBLE).isOpen);
        Assert.Equal(0, D.m_star_count);
        D.SetStarCount(5);
        stage.OpenMode(MODE_TYPE.DOUBLE);                                   // already open: no stars spent
        Assert.Equal(5, D.m_star_count);
        Assert.True(stage.OpenTheme(MODE_TYPE.CLASSIC, 6));
        Assert.False(stage.OpenTheme(MODE_TYPE.CLASSIC, 6));
        // 5 - 2 for theme 6 leaves 3; the refused second call spends nothing.
        Assert.Equal(3, D.m_star_count);
    }
}
