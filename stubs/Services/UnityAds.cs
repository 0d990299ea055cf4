// Stand-in for Unity Ads (UnityEngine.Advertisements): a placement loads after a short while once first asked
// for; showing it is printed and covers the game (OnApplicationPause) until it reports Finished on a later frame,
// then the next ad loads.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        const float LoadSeconds = 1f, WatchSeconds = 0.5f;

        sealed class State { public readonly Dictionary<string, bool> ready = new Dictionary<string, bool>(); }
        static Dictionary<string, bool> Ready => StandIn.Later.State<State>().ready;

        static void Load(string placementId)
        {
            Dictionary<string, bool> ready = Ready;
            ready[placementId] = false;
            StandIn.Later.Run(LoadSeconds, () => ready[placementId] = true);
        }

        public static bool IsReady(string placementId)
        {
            placementId = placementId ?? "";
            if (!Ready.TryGetValue(placementId, out bool ready)) Load(placementId);
            return ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            placementId = placementId ?? "";
            Action<ShowResult> callback = showOptions?.resultCallback;
            if (!IsReady(placementId))
            {
                StandIn.Later.Run(0f, () => callback?.Invoke(ShowResult.Failed));
                return;
            }
            Ready[placementId] = false;
            StandIn.Later.FullScreen("ad unity rewarded shown", WatchSeconds, () => { Load(placementId); callback?.Invoke(ShowResult.Finished); });
        }
    }
}
