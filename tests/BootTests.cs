// Jobs 1, 2 and 23: boot to the title, the daily dice bonus, saves and settings read back on the next start.
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Drives the game with scripted commands through Play.Run, using a fresh data folder for most
/// runs. Each test checks the printed tree and the DataManager state the run leaves behind. The
/// restart test starts twice in one folder, so the second start reads what the first wrote. The
/// permission test calls the popup's handler itself and moves StandIn.Engine on by hand.
/// </summary>
public class BootTests
{
    /// <summary>
    /// The VISIT achievement entry; the bonus tests expect its current value to be 1 after the
    /// first start and still 1 after a restart.
    /// </summary>
    static AchievementData Visit() =>
        Singleton<DataManager>.Instance.achievement.m_achievement_datas.First(a => a.type == ACHIEVEMENT_TYPE.VISIT);

    [Fact]
    public void Boot_reaches_the_title_with_tables_loaded()
    {
        string output = Play.Run(Play.NewDir(), null, "wait 4", "show");
        Assert.Contains("ad banner", output);
        Assert.Contains("SceneTitle(Clone)", output);
        Assert.Contains("btn_classic (", output);
        var modes = Singleton<DataManager>.Instance.stage.m_mode_data;
        // Theme counts per mode in m_mode_data order, as read from the loaded tables.
        Assert.Equal(new[] { 16, 5, 5 }, modes.Select(m => m.themes.Length));
        // The title counts the themes of each mode with digit sprites: 16 classic themes.
        Assert.Contains("sprite=m_sprite_numbers[1]", output);
        Assert.Contains("sprite=m_sprite_numbers[6]", output);
    }

    [Fact]
    public void Daily_bonus_rolls_pays_hints_and_closes_then_the_title_works()
    {
        // The first m_btn_ok starts the bonus and the second closes its popup; the last show comes
        // after tapping btn_classic.
        string output = Play.Run(Play.NewDir(), null, "wait 4", "tap m_btn_ok", "wait 3", "show", "tap m_btn_ok", "wait 2", "tap btn_classic", "wait 2", "show");
        int hints = Singleton<DataManager>.Instance.m_hint_count;
        // The bonus pays between 1 and 6 hints, and that same number must appear in the popup text
        // and in the DAILY_LOGIN log line.
        Assert.InRange(hints, 1, 6);
        Assert.Contains($"You got {hints} hint(s)!", output);
        Assert.Contains("Get_Hint DAILY_LOGIN=" + hints, output);
        Assert.Equal(1, Visit().current);
        // Only the last show is checked, because the earlier one was taken while the popup was
        // still open.
        string after = output.Substring(output.LastIndexOf("> show"));
        Assert.DoesNotContain("PopupDailyBonus(Clone)", after);
        Assert.Contains("SceneThemeList(Clone)", after);

        // Unseeded, each start draws anew (the next number after two like runs differs).
        Play.Seed = null;
        // Play.Seed is static, so the finally puts back the seed "0" that the other tests rely on.
        try
        {
            // Random.value is read after each unseeded run, which gives two draws that are
            // expected to differ.
            float[] next = Enumerable.Range(0, 2).Select(_ => { Play.Run(Play.NewDir(), null, "wait 1"); return UnityEngine.Random.value; }).ToArray();
            Assert.NotEqual(next[0], next[1]);
        }
        finally { Play.Seed = "0"; }
    }

    [Fact]
    public void A_restart_reads_progress_and_settings_back_without_a_second_bonus()
    {
        string dir = Play.NewDir();
        // The first start in dir takes the bonus; the BGM setting is changed between the two runs,
        // and the last assertion expects it to be read back.
        Play.Run(dir, null, "wait 4", "tap m_btn_ok", "wait 3", "tap m_btn_ok", "wait 2");
        int hints = Singleton<DataManager>.Instance.m_hint_count;
        Singleton<DataManager>.Instance.SetBGMActive(false);
        string daily = File.ReadAllText(Path.Combine(dir, "Data", "daily.json"));
        Assert.DoesNotContain("{", daily);                      // written through TextCrypt
        Assert.Contains("{", TextCrypt.AESDecrypt256(daily));   // and read back by it

        // Same folder, so the second start finds daily.json and the saves: it shows no popup and
        // keeps the hint count.
        string output = Play.Run(dir, null, "wait 2", "show");
        Assert.DoesNotContain("PopupDailyBonus(Clone)", output);
        Assert.Equal(hints, Singleton<DataManager>.Instance.m_hint_count);
        Assert.Equal(1, Visit().current);
        Assert.False(Singleton<DataManager>.Instance.isBGM_ON);
    }

    [Fact]
    public void FileInOut_binary_write_reads_back()
    {
        // The sub folder does not exist yet, so WriteBinary has to create it for the read to
        // succeed.
        string path = Path.Combine(Play.NewDir(), "sub", "theme.bin").Replace('\\', '/');
        var theme = new TableTheme { stages = new[] { new TableStage { index = 3 } } };
        FileInOut.WriteBinary(path, theme);
        Assert.Equal(3, FileInOut.ReadBInary<TableTheme>(path).stages[0].index);

        // A bare file name is read and written in the working directory.
        string cwd = Directory.GetCurrentDirectory();
        // The working directory is shared by the whole process, so the finally restores it for the
        // other tests.
        Directory.SetCurrentDirectory(Play.NewDir());
        try
        {
            FileInOut.WriteFile("bare.json", "{}", true);
            Assert.Equal("{}", FileInOut.ReadFile("bare.json", true));
            Assert.True(File.Exists("bare.json"));
        }
        finally { Directory.SetCurrentDirectory(cwd); }
    }

    [Fact]
    public void Permission_denials_quit_only_for_a_needed_permission()
    {
        // Starts the TestPopupPermission scene; after that the popup is driven by hand, not
        // through commands.
        Play.Run(Play.NewDir(), "TestPopupPermission", "wait 0.1");
        var popup = UnityEngine.Object.FindObjectOfType<TestPopupPermission>();
        popup.Init();
        // Only WRITE_EXTERNAL_STORAGE is needed, so the two denial lists below differ only in
        // whether they contain it.
        popup.needPermissions = new[] { "android.permission.WRITE_EXTERNAL_STORAGE" };
        int completed = 0;
        popup.m_complete = () => completed++;
        popup.m_obj_popup.SetActive(true);

        popup.OnRequestResult(new ResultEventArgs(new[] { "android.permission.CAMERA" }));   // not needed: the intro goes on
        Assert.Equal(1, completed);
        Assert.False(popup.m_obj_popup.activeSelf);
        // RunFor lets any queued work run before IsQuit is read.
        StandIn.Engine.RunFor(0.1f);
        Assert.False(StandIn.Engine.IsQuit);

        // Denying the needed permission quits the game, and m_complete is not called a second
        // time.
        popup.OnRequestResult(new ResultEventArgs(new[] { "android.permission.CAMERA", "android.permission.WRITE_EXTERNAL_STORAGE" }));
        StandIn.Engine.RunFor(0.1f);
        Assert.True(StandIn.Engine.IsQuit);
        Assert.Equal(1, completed);
    }
}
