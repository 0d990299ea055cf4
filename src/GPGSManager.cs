/*
 * Wraps Google Play Games sign-in, leaderboards and achievements behind a shared instance that is
 * created on first use. Init configures and activates the platform. Login stores a sign-in flag in
 * PlayerPrefs and pushes theme progress as achievements on success, then hands the result to a
 * one-shot callback. The leaderboard and achievement screens sign in first when needed and open
 * themselves again after success. Score and progress reports are skipped without notice when the
 * user is signed out.
 */
using UnityEngine;
using UnityEngine.Events;


using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GPGSManager
{
    static GPGSManager instance;
    /// <summary>
    /// The instance is created on first access and reused afterwards.
    /// </summary>
    public static GPGSManager Instance
    {
        get
        {
            if (instance == null)
                instance = new GPGSManager();

            return instance;
        }
    }

    /// <summary>
    /// Holds one pending sign-in callback. Setting a new one before the last sign-in answers
    /// replaces the old one.
    /// </summary>
    UnityAction<bool> m_action_login;

    public void Init()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();
    }

    public void SetLoginAction(UnityAction<bool> action_login)
    {
        this.m_action_login = action_login;
    }

    public bool IsLogin()
    {
        return Social.localUser.authenticated;
    }

    public void Login()
    {
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                // The flag is 1 after a successful sign-in and 0 after Logout. A failed attempt
                // leaves it unchanged.
                PlayerPrefs.SetInt("KEY_GOOGLE_LOGIN_ENABLE", 1);

                SendAchievement();
            }

            if (m_action_login != null)
                m_action_login(success);

            // Clearing the callback makes it one-shot, so a later Login without SetLoginAction
            // reports to no one.
            m_action_login = null;
        });
    }

    public void Logout()
    {
        PlayGamesPlatform.Instance.SignOut();
        PlayerPrefs.SetInt("KEY_GOOGLE_LOGIN_ENABLE", 0);
    }

    public void ShowLeaderBoard()
    {
        if (Social.localUser.authenticated == false)
        {
            // After a successful sign-in, the recursive call finds the user authenticated and
            // opens the UI. On failure nothing is shown and no retry follows.
            SetLoginAction(success =>
            {
                if (success)
                {
                    ShowLeaderBoard();
                }
            });

            Login();
        }
        else
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void ShowAchievement()
    {
        if (Social.localUser.authenticated == false)
        {
            SetLoginAction(success =>
            {
                if (success)
                {
                    ShowAchievement();
                }
            });

            Login();
        }
        else
        {
            Social.ShowAchievementsUI();
        }
    }

    public void AddLeaderboardPoint(string leader_board_ID, long value)
    {
        // Reports made while signed out are dropped, not queued, and the completion result is
        // ignored.
        if (Social.localUser.authenticated == false)
            return;

        Social.ReportScore(value, leader_board_ID, success => { });
    }

    public void AddAchievement(string achievement_ID, int step)
    {
        if (Social.localUser.authenticated == false)
            return;

        // Adds step to the achievement's current progress. UnLockAchievement, by contrast, sets
        // progress as a percentage.
        PlayGamesPlatform.Instance.IncrementAchievement(achievement_ID, step, success => { });
    }

    public void UnLockAchievement(string achievement_ID, double percent)
    {
        if (Social.localUser.authenticated == false)
            return;

        Social.ReportProgress(achievement_ID, percent, success => { });
    }

    void SendAchievement()
    {
        // Walks every theme of every mode and reports its clear progress. Themes with no matching
        // achievement get an empty id.
        for (int i = 0, len_i = Singleton<DataManager>.Instance.stage.m_mode_data.Length; i < len_i; ++i)
        {
            GameModeData mode_data = Singleton<DataManager>.Instance.stage.m_mode_data[i];

            for (int j = 0, len = mode_data.themes.Length; j < len; ++j)
            {
                GameThemeData data = mode_data.themes[j];
                // Progress is cleared stages over total stages, as a percent. A last cleared index
                // of 4 in a 10-stage theme gives 5 / 10 * 100 = 50.
                double percent = (double)(data.GetLastClearStageArrayIndex() + 1) / (double)data.save_data.stages.Length * 100d;

                // When the final stage is cleared, the value is set to exactly 100.
                if ((data.GetLastClearStageArrayIndex() + 1) == data.save_data.stages.Length)
                    percent = 100f;

                UnLockAchievement(getAchievementID(mode_data.mode, data.index), percent);
            }
        }
    }

    public string getAchievementID(MODE_TYPE mode, int theme_index)
    {
        // Classic themes 1 to 16 and Double and Trick themes 1 to 5 have ids. Any other mode and
        // theme pair returns an empty string.
        string achievementID = string.Empty;

        switch (mode)
        {
            case MODE_TYPE.CLASSIC:
                switch (theme_index)
                {
                    case 1: achievementID = "YOUR_ACHIEVEMENT_ID_A1"; break;
                    case 2: achievementID = "YOUR_ACHIEVEMENT_ID_A2"; break;
                    case 3: achievementID = "YOUR_ACHIEVEMENT_ID_A3"; break;
                    case 4: achievementID = "YOUR_ACHIEVEMENT_ID_A4"; break;
                    case 5: achievementID = "YOUR_ACHIEVEMENT_ID_A5"; break;
                    case 6: achievementID = "YOUR_ACHIEVEMENT_ID_A6"; break;
                    case 7: achievementID = "YOUR_ACHIEVEMENT_ID_A7"; break;
                    case 8: achievementID = "YOUR_ACHIEVEMENT_ID_A8"; break;
                    case 9: achievementID = "YOUR_ACHIEVEMENT_ID_A9"; break;
                    case 10: achievementID = "YOUR_ACHIEVEMENT_ID_A10"; break;
                    case 11: achievementID = "YOUR_ACHIEVEMENT_ID_A11"; break;
                    case 12: achievementID = "YOUR_ACHIEVEMENT_ID_A12"; break;
                    case 13: achievementID = "YOUR_ACHIEVEMENT_ID_A13"; break;
                    case 14: achievementID = "YOUR_ACHIEVEMENT_ID_A14"; break;
                    case 15: achievementID = "YOUR_ACHIEVEMENT_ID_A15"; break;
                    case 16: achievementID = "YOUR_ACHIEVEMENT_ID_A16"; break;
                }
                break;

            case MODE_TYPE.DOUBLE:
                switch (theme_index)
                {
                    case 1: achievementID = "YOUR_ACHIEVEMENT_ID_B1"; break;
                    case 2: achievementID = "YOUR_ACHIEVEMENT_ID_B2"; break;
                    case 3: achievementID = "YOUR_ACHIEVEMENT_ID_B3"; break;
                    case 4: achievementID = "YOUR_ACHIEVEMENT_ID_B4"; break;
                    case 5: achievementID = "YOUR_ACHIEVEMENT_ID_B5"; break;
                }
                break;

            case MODE_TYPE.TRICK:
                switch (theme_index)
                {
                    case 1: achievementID = "YOUR_ACHIEVEMENT_ID_C1"; break;
                    case 2: achievementID = "YOUR_ACHIEVEMENT_ID_C2"; break;
                    case 3: achievementID = "YOUR_ACHIEVEMENT_ID_C3"; break;
                    case 4: achievementID = "YOUR_ACHIEVEMENT_ID_C4"; break;
                    case 5: achievementID = "YOUR_ACHIEVEMENT_ID_C5"; break;
                }
                break;
        }

        return achievementID;
    }
}
