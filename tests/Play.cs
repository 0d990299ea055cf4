// Test helper: runs the example host (example/Program.cs) in this process, as a person runs it, on a fresh
// engine and fresh game singletons, with the commands given as its standard input; returns what it printed.
using System;
using System.Diagnostics;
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

    /// <summary>Boots SCENE with the save folder DIR, feeds the commands, returns standard output.</summary>
    public static string Run(string dir, string scene, params string[] commands)
    {
        Environment.SetEnvironmentVariable("HEXA_DATA_DIR", dir);
        ResetGame();
        TextWriter out0 = Console.Out; TextReader in0 = Console.In;
        var output = new StringWriter();
        try
        {
            Console.SetOut(output);
            Console.SetIn(new StringReader(string.Join("\n", commands) + "\n"));
            s_example.EntryPoint.Invoke(null, new object[] { scene == null ? new string[0] : new[] { scene } });
        }
        finally { Console.SetOut(out0); Console.SetIn(in0); }
        return output.ToString();
    }

    /// <summary>Runs the built example as its own process (for Application.Quit, which ends the process).</summary>
    public static (string output, int code) RunProcess(string dir, string scene, params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll") + (scene == null ? "" : " " + scene))
        { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        info.Environment["HEXA_DATA_DIR"] = dir;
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
