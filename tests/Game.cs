// Game.cs: runs the start on a script of device commands, each test with a fresh PlayerPrefs file,
// and gives the tests the scene's objects and what the run printed.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
    protected string output = "";

    // The commands that patch a cable from SRC 1 to OUT 1 in a level.
    protected const string patchSrc1ToOut1 = "move SRC 1\ndown\nmove OUT 1\nup\n";
    // The commands that open the module catalog at the bottom edge.
    protected const string openCatalog = "move 960 10\nwait 0.5\n";

    // Opens the catalog and drops item i of the debug puzzle's catalog (at x 115 + 160 i) at x, y.
    protected static string place(int item, int x, int y)
    {
        return openCatalog + "move " + (115 + 160 * item) + " 140\ndown\nmove " + x + " " + y + "\nmove " + (x + 1) + " " + y + "\nup\nwait 0.1\n";
    }

    protected Game()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefsFile);
        LevelManager.signalFileToLoad = null;
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
    }

    // Runs the commands, one a line, from the given build index (0 splash, 1 level, 3 main menu);
    // a script that threw (the stand-in logs it and goes on, as Unity does) fails.
    protected void play(string commands, int scene = 0)
    {
        var outWriter = new StringWriter();
        var errWriter = new StringWriter();
        TextWriter oldOut = Console.Out, oldErr = Console.Error;
        Console.SetOut(outWriter);
        Console.SetError(errWriter);
        try
        {
            Program.run(new StringReader(commands), scene);
        }
        finally
        {
            Console.SetOut(oldOut);
            Console.SetError(oldErr);
        }
        output = outWriter.ToString();
        Assert.DoesNotContain("Exception:", errWriter.ToString());
    }

    // Saved settings for the next run, as "key", value pairs.
    protected void savePrefs(params object[] pairs)
    {
        File.WriteAllLines(prefsFile, Enumerable.Range(0, pairs.Length / 2).Select(i => pairs[2 * i] + "\t" + pairs[2 * i + 1]));
    }

    protected static GameObject find(string name)
    {
        return EngineLoop.Find(name);
    }

    protected static T get<T>(string name)
    {
        GameObject go = EngineLoop.Find(name);
        Assert.True(go != null, "no active object " + name);
        return go.GetComponent<T>();
    }

    protected static string text(string name)
    {
        return get<TMPro.TMP_Text>(name).text;
    }

    // The lines that `show` printed for objects whose path ends with the name.
    protected string shown(string name)
    {
        return string.Join("\n", output.Split('\n').Where(l => l.Contains(name + " (")));
    }

    protected static int count<T>(string name)
    {
        return get<Transform>(name).GetComponentsInChildren<T>().Length;
    }
}
