// Stand-in for the AdColony SDK (namespace AdColony): Configure completes on a later frame, a requested
// interstitial loads a short while later; showing it is printed, opens and covers the game (OnApplicationPause),
// then grants the zone's reward and closes.
using System;
using System.Collections.Generic;

namespace AdColony
{
    public enum AdOrientationType { AdColonyOrientationAll }

    public class AppOptions
    {
        public AdOrientationType AdOrientation;
    }

    public class AdOptions
    {
        public bool ShowPrePopup;
        public bool ShowPostPopup;
    }

    public class Zone
    {
        public string Identifier;
    }

    public class InterstitialAd
    {
        public string ZoneId;
        internal bool m_shown;
    }

    public static class Ads
    {
        const float LoadSeconds = 1f, WatchSeconds = 0.5f;

        sealed class State
        {
            public bool configured;
            public readonly HashSet<string> requesting = new HashSet<string>();
            public Action<List<Zone>> configurationCompleted;
            public Action<InterstitialAd> requestInterstitial, opened, closed, expiring;
            public Action requestInterstitialFailed;
            public Action<string> requestInterstitialFailedWithZone;
            public Action<string, bool, string, int> rewardGranted;
        }
        static State S => StandIn.Later.State<State>();

        public static event Action<List<Zone>> OnConfigurationCompleted { add { S.configurationCompleted += value; } remove { S.configurationCompleted -= value; } }
        public static event Action<InterstitialAd> OnRequestInterstitial { add { S.requestInterstitial += value; } remove { S.requestInterstitial -= value; } }
        public static event Action OnRequestInterstitialFailed { add { S.requestInterstitialFailed += value; } remove { S.requestInterstitialFailed -= value; } }
        public static event Action<string> OnRequestInterstitialFailedWithZone { add { S.requestInterstitialFailedWithZone += value; } remove { S.requestInterstitialFailedWithZone -= value; } }
        public static event Action<InterstitialAd> OnOpened { add { S.opened += value; } remove { S.opened -= value; } }
        public static event Action<InterstitialAd> OnClosed { add { S.closed += value; } remove { S.closed -= value; } }
        /// <summary>An ad loaded here does not expire during a run, so this is never raised.</summary>
        public static event Action<InterstitialAd> OnExpiring { add { S.expiring += value; } remove { S.expiring -= value; } }
        public static event Action<string, bool, string, int> OnRewardGranted { add { S.rewardGranted += value; } remove { S.rewardGranted -= value; } }

        /// <summary>
        /// appId and appOptions are ignored here and every configure succeeds, whereas the real SDK
        /// sets the app up by its id and can fail to.
        /// </summary>
        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
            State s = S;
            StandIn.Later.Run(0f, () =>
            {
                s.configured = true;
                var zones = new List<Zone>();
                foreach (string id in zoneIds ?? new string[0]) zones.Add(new Zone { Identifier = id });
                s.configurationCompleted?.Invoke(zones);
            });
        }

        /// <summary>
        /// adOptions is ignored here, so ShowPrePopup and ShowPostPopup never cause a popup to be
        /// shown.
        /// </summary>
        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            State s = S;
            if (!s.configured)
            {
                StandIn.Later.Run(0f, () => { s.requestInterstitialFailed?.Invoke(); s.requestInterstitialFailedWithZone?.Invoke(zoneId); });
                return;
            }
            if (!s.requesting.Add(zoneId)) return;   // one request per zone at a time
            StandIn.Later.Run(LoadSeconds, () =>
            {
                s.requesting.Remove(zoneId);
                s.requestInterstitial?.Invoke(new InterstitialAd { ZoneId = zoneId });
            });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            if (ad == null || ad.m_shown) return;
            ad.m_shown = true;   // an ad plays once
            State s = S;
            s.opened?.Invoke(ad);
            StandIn.Later.FullScreen("ad adcolony rewarded shown", WatchSeconds, () =>
            {
                // Here the reward is always reported as a success, with the fixed name "reward"
                // and amount 1, whatever the zone; the real SDK reports the zone's own reward and
                // its outcome.
                s.rewardGranted?.Invoke(ad.ZoneId, true, "reward", 1);
                s.closed?.Invoke(ad);
            });
        }
    }
}
