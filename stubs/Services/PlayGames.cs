// Stand-in for sign-in and achievements: UnityEngine.Social / UnityEngine.SocialPlatforms.ILocalUser and Google Play
// Games (GooglePlayGames, GooglePlayGames.BasicApi). A local user signs in (always succeeds) and out; achievement and
// leaderboard reports are recorded and printed.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; internal set; }
            public void Authenticate(Action<bool> callback)
            {
                if (!authenticated) StandIn.Engine.Print("social signed in");
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        /// <summary>This run's local user and recorded reports: achievement id to progress (percent or steps),
        /// leaderboard id to best score.</summary>
        internal sealed class State
        {
            public readonly LocalUser user = new LocalUser();
            public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
            public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        }
        internal static State S => StandIn.Later.State<State>();

        public static ILocalUser localUser => S.user;

        internal static void SignOut()
        {
            if (S.user.authenticated) StandIn.Engine.Print("social signed out");
            S.user.authenticated = false;
        }

        internal static bool Check(string what, Action<bool> callback)
        {
            if (!S.user.authenticated) { StandIn.Engine.Print("social " + what + ": not signed in"); callback?.Invoke(false); }
            return S.user.authenticated;
        }

        /// <summary>Records the best progress; a report that changes nothing (e.g. 0% of an untouched one) prints nothing.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!Check("achievement " + achievementID, callback)) return;
            S.achievements.TryGetValue(achievementID, out double had);
            S.achievements[achievementID] = Math.Max(had, progress);
            if (progress > had) StandIn.Engine.Print(string.Format("social achievement {0} {1:0.##}%", achievementID, progress));
            callback?.Invoke(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Check("leaderboard " + board, callback)) return;
            S.scores.TryGetValue(board, out long had);
            S.scores[board] = Math.Max(had, score);
            StandIn.Engine.Print(string.Format("social leaderboard {0} {1}", board, score));
            callback?.Invoke(true);
        }

        /// <summary>
        /// This only prints the recorded progress and opens no screen; the real call shows the
        /// platform's achievements view.
        /// </summary>
        public static void ShowAchievementsUI()
        {
            var parts = new List<string>();
            foreach (var kv in S.achievements) if (kv.Value > 0) parts.Add(string.Format("{0}={1:0.##}", kv.Key, kv.Value));
            StandIn.Engine.Print(string.Format("social achievements UI: {0} reported, in progress: {1}", S.achievements.Count, parts.Count == 0 ? "none" : string.Join(" ", parts)));
        }

        public static void ShowLeaderboardUI()
        {
            var parts = new List<string>();
            foreach (var kv in S.scores) parts.Add(kv.Key + "=" + kv.Value);
            StandIn.Engine.Print("social leaderboards UI: " + (parts.Count == 0 ? "(none)" : string.Join(" ", parts)));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        PlayGamesClientConfiguration() { }

        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using UnityEngine;

    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform s_instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Instance => s_instance;

        /// <summary>
        /// The body is empty here, so the configuration is dropped, whereas Play Games keeps it for
        /// the platform's later sign-in and calls.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

        /// <summary>Makes Social answer through Play Games; here Social is already the one local platform.</summary>
        public static PlayGamesPlatform Activate() { StandIn.Engine.Print("social play games activated"); return Instance; }

        public void SignOut() { Social.SignOut(); }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (!Social.Check("achievement " + achievementID, callback)) return;
            Social.S.achievements.TryGetValue(achievementID, out double had);
            // Steps are added here with no upper bound, and the achievement never unlocks; in Play
            // Games an incremental achievement stops at its total steps and unlocks when it
            // reaches them.
            Social.S.achievements[achievementID] = had + steps;
            StandIn.Engine.Print(string.Format("social achievement {0} +{1} = {2} steps", achievementID, steps, had + steps));
            callback?.Invoke(true);
        }
    }
}
