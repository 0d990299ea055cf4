// Test helper: runs the example host (example/Program.cs) in this process, as a person runs it, on a fresh
// engine and fresh game singletons, with the commands given as its standard input; returns what it printed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static readonly Assembly s_example = Assembly.Load("Example");
    static readonly Assembly s_game = typeof(DataManager).Assembly;

    /// <summary>A new empty folder for the saves and PlayerPrefs (Application.persistentDataPath).</summary>
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "hexa-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>HEXA_SEED of the runs: "0", so runs repeat (the same dice, the same missions); null seeds anew.</summary>
    public static string Seed = "0";

    /// <summary>Boot, roll the first day's dice bonus and close it: the title is ready.</summary>
    public static readonly string[] Title = { "wait 4", "tap m_btn_ok", "wait 3", "tap m_btn_ok", "wait 2" };

    /// <summary>Boots SCENE with the save folder DIR, feeds the commands, returns standard output.</summary>
    public static string Run(string dir, string scene, params string[] commands) =>
        Run(dir, scene, new StringReader(string.Join("\n", commands) + "\n"));

    /// <summary>The same with the example's standard input read from INPUT.</summary>
    public static string Run(string dir, string scene, TextReader input)
    {
        Environment.SetEnvironmentVariable("HEXA_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("HEXA_SEED", Seed);
        ResetGame();
        TextReader in0 = Console.In;
        try
        {
            Console.SetIn(input);
            return Capture(() => s_example.EntryPoint.Invoke(null, new object[] { scene == null ? new string[0] : new[] { scene } }));
        }
        finally { Console.SetIn(in0); }
    }

    /// <summary>What is printed to standard output while ACTION runs.</summary>
    public static string Capture(Action action)
    {
        TextWriter out0 = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(out0); }
        return output.ToString();
    }

    /// <summary>The screens printed by the run's `show` commands, in order.</summary>
    public static string[] Shows(string output) => output.Split("> show\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();

    /// <summary>The drags that put every block of STAGE on its hint cell, lowest index first: pointer = board cell
    /// - the block's centre - (0, 150), as GameBlockManager lifts a dragged block.</summary>
    public static IEnumerable<string> Solve(TableStage stage)
    {
        TableBlock[] blocks = stage.blocks.OrderBy(b => b.index).ToArray();
        for (int i = 0; i < blocks.Length; i++)
        {
            TableBlock b = blocks[i];
            int minY = b.tiles.Min(t => t.y);
            float cx = -(b.tiles.Min(t => t.x) + b.tiles.Max(t => t.x)) / 2f * 69;
            float cy = -minY * 81 + (b.tiles.Where(t => t.y == minY).All(t => t.x % 2 != 0) ? 40.5f : 0f);
            float x = -277.5f + 69 * b.hint_posi_x - cx;
            float y = 81 * b.hint_posi_y + (b.hint_posi_x % 2 != 0 ? 40.5f : 0f) - cy - 150;
            string name = "m_trans_root_wait/GameBlock(Clone)" + (i < blocks.Length - 1 ? "#1" : "");
            yield return string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2}", name, x, y);
            yield return "wait 1";
        }
    }

    /// <summary>Runs the built example as its own process (for Application.Quit, which ends the process).</summary>
    public static (string output, int code) RunProcess(string dir, string scene, params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll") + (scene == null ? "" : " " + scene))
        { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        info.Environment["HEXA_DATA_DIR"] = dir;
        info.Environment["HEXA_SEED"] = "0";
        using var p = Process.Start(info);
        p.StandardInput.Write(string.Join("\n", commands) + "\n");
        p.StandardInput.Close();
        string text = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return (text, p.ExitCode);
    }

    /// <summary>The game keeps its managers in static instances (Singleton&lt;T&gt;, AdManager.Instance ...);
    /// a new run in the same process starts them afresh, as a new app start would.</summary>
    public static void ResetGame()
    {
        foreach (Type t in s_game.GetTypes())
        {
            Type holder = t;
            if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>))
                holder = t.BaseType;
            if (holder.ContainsGenericParameters) continue;
            foreach (FieldInfo f in holder.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (!f.IsInitOnly && !f.IsLiteral && f.Name.ToLowerInvariant().EndsWith("instance") && !f.FieldType.IsValueType)
                    f.SetValue(null, null);
        }
    }

    /// <summary>Number of times TEXT occurs in OUTPUT.</summary>
    public static int Count(string output, string text)
    {
        int n = 0;
        for (int i = output.IndexOf(text, StringComparison.Ordinal); i >= 0; i = output.IndexOf(text, i + text.Length, StringComparison.Ordinal)) n++;
        return n;
    }
}
