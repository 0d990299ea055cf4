// Stand-in helper for the outside services (no Unity counterpart type): the SDKs answer on later frames (an ad
// loads, is watched, a store replies). One hidden object, kept across scene loads, runs those answers in game time
// and holds each service's state for the current run of the engine (a new Engine.Boot starts them fresh).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal sealed class Later : MonoBehaviour
    {
        static Later s_runner;

        readonly List<(int frame, float time, Action action)> m_queue = new List<(int, float, Action)>();
        readonly Dictionary<Type, object> m_states = new Dictionary<Type, object>();

        static Later Runner()
        {
            if (s_runner == null)
            {
                var go = new GameObject("StandIn.Services");
                Object.DontDestroyOnLoad(go);
                s_runner = go.AddComponent<Later>();
            }
            return s_runner;
        }

        /// <summary>Runs the action after that much game time, and never before the next frame.</summary>
        public static void Run(float delay, Action action)
        {
            Runner().m_queue.Add((Time.frameCount + 1, Time.unscaledTime + delay, action));
        }

        /// <summary>A full-screen ad: printed; it covers the game (OnApplicationPause(true)) for that much game time,
        /// then the game returns (OnApplicationPause(false)) and closed runs - as on a device, where the ad is an
        /// activity of its own.</summary>
        public static void FullScreen(string line, float seconds, Action closed)
        {
            Engine.Print(line);
            Engine.Pause(true);
            Run(seconds, () => { Engine.Pause(false); closed(); });
        }

        /// <summary>A service's state for this run of the engine.</summary>
        public static T State<T>() where T : class, new()
        {
            Dictionary<Type, object> states = Runner().m_states;
            if (!states.TryGetValue(typeof(T), out object s)) states[typeof(T)] = s = new T();
            return (T)s;
        }

        void Update()
        {
            foreach (var item in m_queue.ToArray())
            {
                if (Time.frameCount < item.frame || Time.unscaledTime + 1e-4f < item.time) continue;
                m_queue.Remove(item);
                try { item.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
