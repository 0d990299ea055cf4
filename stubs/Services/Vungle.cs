// Stand-in for the Vungle SDK (global class Vungle, AdFinishedEventArgs): init starts loading an ad, which is
// available a short while later; playing it is printed and covers the game (OnApplicationPause) until
// onAdFinishedEvent reports a completed view on a later frame, then the next ad loads.
using System;
using System.Collections.Generic;

public class AdFinishedEventArgs : EventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    const float LoadSeconds = 1f, WatchSeconds = 0.5f;

    sealed class State { public bool init, available; public Action<AdFinishedEventArgs> finished; }
    static State S => StandIn.Later.State<State>();

    public static event Action<AdFinishedEventArgs> onAdFinishedEvent { add { S.finished += value; } remove { S.finished -= value; } }

    public static void init(string androidAppId, string iosAppId, string winAppId)
    {
        if (S.init) return;
        S.init = true;
        Load(S);
    }

    static void Load(State s) { StandIn.Later.Run(LoadSeconds, () => s.available = true); }

    public static bool isAdvertAvailable() { return S.available; }

    public static void playAdWithOptions(Dictionary<string, object> options)
    {
        State s = S;
        if (!s.available) return;
        s.available = false;
        bool rewarded = options != null && options.TryGetValue("incentivized", out object v) && v is bool b && b;
        StandIn.Later.FullScreen(rewarded ? "ad vungle rewarded shown" : "ad vungle shown", WatchSeconds, () =>
        {
            Load(s);
            s.finished?.Invoke(new AdFinishedEventArgs { IsCompletedView = true });
        });
    }

    public static void onPause() { }
    public static void onResume() { }
}
