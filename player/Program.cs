// Program.cs: the start: makes a run's assets and prefabs, registers scenes 0-3 by build index, loads the first and runs the frames on the device commands.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // The run's assets, made once and shared by every scene (the scripts compare level files by reference).
    public static List<TextAsset> levelSequence;
    public static TextAsset debugPuzzle;
    public static AudioClip blankClip;
    public static AudioClip musicClip;

    public static void Main(string[] args)
    {
        run(System.Console.In);
    }

    public static void run(TextReader input, int firstScene = 0)
    {
        EngineLoop.Reset();
        LevelManager.signalFileToLoad = null; // a static of the scripts, maybe set by an earlier run in this process
        makeAssets();
        Prefabs.make();
        SceneManager.RegisterScene(0, Scenes.buildSplash);
        SceneManager.RegisterScene(1, Scenes.buildLevel);
        SceneManager.RegisterScene(2, Scenes.buildCutscene);
        SceneManager.RegisterScene(3, Scenes.buildMainMenu);
        SceneManager.LoadScene(firstScene);
        EngineLoop.Run(input);
    }

    static void makeAssets()
    {
        Dictionary<string, TextAsset> levels = new Dictionary<string, TextAsset>();
        foreach (string path in Directory.GetFiles(System.AppContext.BaseDirectory + "levels", "*.txt"))
        {
            string name = Path.GetFileNameWithoutExtension(path);
            levels[name] = new TextAsset(File.ReadAllText(path)) { name = name };
        }
        levelSequence = new List<TextAsset> { levels["Signal Path"], levels["Offset"], levels["Gate"] };
        debugPuzzle = levels["Debug Puzzle"];
        blankClip = AudioClip.Create("Blank", 44100, 1, 44100, false);
        musicClip = AudioClip.Create("Music", 44100 * 60, 1, 44100, false);
    }
}
