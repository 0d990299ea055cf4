// The host: `dotnet run --project example [SCENE]` boots SCENE (default InitScene) on the engine stand-in, applies
// the `set` lines at the top of standard input, runs two seconds of frames, then follows one command a line from
// standard input (see README / DESIGN "The example").
using System;
using System.Globalization;
using StandIn;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        Engine.Boot(args.Length > 0 ? args[0] : "InitScene");
        string seed = Environment.GetEnvironmentVariable("HEXA_SEED");     // unset: a new seed each start, as in Unity
        UnityEngine.Random.InitState(string.IsNullOrEmpty(seed) ? System.Random.Shared.Next() : int.Parse(seed, CultureInfo.InvariantCulture));
        bool started = false;
        string line;
        while (!Engine.IsQuit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            // The inspector's values are there before the first frame: `set` lines at the top of the input apply first.
            if (!started && !w[0].Equals("set", StringComparison.OrdinalIgnoreCase)) { started = true; Engine.RunFor(2f); }
            Engine.Print("> " + line.Trim());
            float wait = 0.5f;
            switch (w[0].ToLowerInvariant())
            {
                case "tap" when w.Length > 1: if (!Engine.Tap(w[1])) Engine.Print("(nothing to tap: " + w[1] + ")"); break;
                case "drag" when w.Length > 3: if (!Engine.Drag(w[1], F(w[2]), F(w[3]))) Engine.Print("(nothing to drag: " + w[1] + ")"); break;
                case "key" when w.Length > 1:
                    if (Enum.TryParse(w[1], true, out KeyCode key)) Engine.Key(key); else Engine.Print("(no such key: " + w[1] + ")");
                    break;
                case "pause": Engine.Pause(); break;
                case "resume": Engine.Resume(); break;
                case "wait" when w.Length > 1: wait = F(w[1]); break;
                case "show": Console.Out.Write(Engine.Show()); wait = 0f; break;
                case "add" when w.Length > 1: if (Engine.Add(w[1]) == null) Engine.Print("(no MonoBehaviour named " + w[1] + ")"); break;
                case "set" when w.Length > 3:
                    object v = Engine.Set(w[1], w[2], string.Join(" ", w, 3, w.Length - 3));
                    Engine.Print(v == null ? "(no field " + w[2] + " on " + w[1] + ")" : w[1] + "." + w[2] + " = " + v);
                    break;
                case "quit": Application.Quit(); break;
                default: Engine.Print("(commands: tap NAME, drag NAME X Y, key NAME, pause, resume, wait SECONDS, show, add TYPE, set NAME FIELD VALUE, quit)"); wait = 0f; break;
            }
            if (wait > 0f && started) Engine.RunFor(wait);
        }
        if (!started) Engine.RunFor(2f);
        return 0;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
