// Stand-in for Unity's static services: Time, Random, Debug, Application, Screen, Input, PlayerPrefs,
// Resources, SceneManager and their enums (KeyCode, SystemLanguage, RuntimePlatform, SleepTimeout).
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;

namespace UnityEngine
{
    /// <summary>Game time advances by a fixed step per frame (no wall clock), so runs repeat exactly; the real time
    /// clock is game time plus the real time spent so far inside the frame that runs (a measurement within one call).</summary>
    public static class Time
    {
        internal static float s_delta, s_unscaled_delta, s_time, s_unscaled_time;
        internal static int s_frame;
        internal static readonly System.Diagnostics.Stopwatch s_in_frame = new System.Diagnostics.Stopwatch();
        internal static void Reset() { s_delta = s_unscaled_delta = s_time = s_unscaled_time = 0f; s_frame = 0; timeScale = 1f; s_in_frame.Reset(); }
        internal static void Advance(float step)
        {
            s_in_frame.Restart();
            s_unscaled_delta = step;
            s_delta = step * timeScale;
            s_time += s_delta;
            s_unscaled_time += step;
            s_frame++;
        }
        public static float timeScale = 1f;
        public static float deltaTime => s_delta;
        public static float time => s_time;
        public static float unscaledTime => s_unscaled_time;
        public static float realtimeSinceStartup => s_unscaled_time + (float)s_in_frame.Elapsed.TotalSeconds;
        public static int frameCount => s_frame;
    }

    public static class Random
    {
        static System.Random s_rng = new System.Random(0);
        public static void InitState(int seed) => s_rng = new System.Random(seed);
        /// <summary>min inclusive, max exclusive (min when max &lt;= min).</summary>
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        /// <summary>min and max both inclusive.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static float value => s_rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Str(message));
        public static void LogError(object message) => Console.Error.WriteLine(Str(message));
        public static void LogException(Exception e) => Console.Error.WriteLine(e.ToString());
        static string Str(object m) => m == null ? "Null" : m.ToString();
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>HEXA_DATA_DIR, read each time (default ./savedata); the folder is created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("HEXA_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "savedata");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static bool runInBackground;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static void OpenURL(string url) => Engine.Print("OpenURL " + url);
        /// <summary>At the end of the frame every behaviour gets OnApplicationQuit, then the run stops.</summary>
        public static void Quit() => Engine.Quit();
        /// <summary>Does not stop the quit: on the device the app ends anyway (the game kills its process right after).</summary>
        public static void CancelQuit() { }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        internal static void Reset() { width = 720; height = 1280; sleepTimeout = SleepTimeout.SystemSetting; }
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static float dpi => 320f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32
    }

    /// <summary>The host (StandIn.Engine) presses keys for one frame and holds a touch while it drags or a tap's frame runs.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static int s_touches;
        internal static void Reset() { s_down.Clear(); s_touches = 0; multiTouchEnabled = true; }
        public static bool multiTouchEnabled = true;
        public static int touchCount => s_touches;
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool anyKey => s_down.Count > 0 || s_touches > 0;
    }

    /// <summary>Saved in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string s_file;
        const string FILE = "playerprefs.json";

        static Dictionary<string, string> Values()
        {
            string file = Path.Combine(Application.persistentDataPath, FILE);
            if (s_values == null || file != s_file)
            {
                s_file = file;
                s_values = File.Exists(file)
                    ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }
            return s_values;
        }
        internal static void Reset() { s_values = null; s_file = null; }
        static void Put(string key, string v) { Values()[key] = v; Save(); }
        static string Get(string key, char kind) => Values().TryGetValue(key, out string v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;

        public static void SetInt(string key, int value) => Put(key, "i:" + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static void Save()
        {
            Values();
            File.WriteAllText(s_file, Newtonsoft.Json.JsonConvert.SerializeObject(s_values, Newtonsoft.Json.Formatting.Indented));
        }
    }

    /// <summary>Assets from the Resources folder beside the program (see StandIn.Assets).</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Assets.Load(path, typeof(T)) as T;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Applied at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);
    }
}
