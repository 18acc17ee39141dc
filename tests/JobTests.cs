// JobTests.cs: one short test for each job of the game, each through the start's scenes and device commands.
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so each test gets its own PlayerPrefs file through
/// Game's constructor. Successive play calls within one test share that file, which is how later
/// runs in a test see what earlier runs saved.
/// </summary>
public class JobTests : Game
{
    // Alpha of the colours printed by `show` for objects whose path ends with the name, in order.
    float[] alphas(string name)
    {
        // Only eight-digit colours (#rrggbbaa) match, and group 1 is the alpha byte. For example,
        // "#ffffff80" gives 0x80 = 128, and 128 / 255 is about 0.502, which is inside the 0.4 to
        // 0.6 range the splash test expects mid-fade.
        return Regex.Matches(shown(name), "#[0-9a-f]{6}([0-9a-f]{2})")
            .Select(m => int.Parse(m.Groups[1].Value, NumberStyles.HexNumber) / 255f).ToArray();
    }

    [Fact]
    public void SplashFadesInHoldsAndOutThenOpensTheMainMenu()
    {
        // The first run starts at build index 0 and only checks that the background music is
        // audible two seconds in.
        play("wait 2");
        Assert.True(AudioManager.manager.BGM.volume > 0);

        // The three shows fall 0.5 s, 2 s and 3.5 s after the start. The assertions expect a
        // half-faded splash, a fully opaque one, and a half-faded one again, with the main menu
        // open by 4.5 s.
        play("wait 0.5\nshow Splash\nwait 1.5\nshow Splash\nwait 1.5\nshow Splash\nwait 1");
        float[] a = alphas("Canvas/Splash");
        Assert.InRange(a[0], 0.4f, 0.6f);
        Assert.Equal(1f, a[1]);
        Assert.InRange(a[2], 0.4f, 0.6f);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(find("Root Menu"));
    }

    [Fact]
    public void MainMenuShowsOnePanelAtATimeAndBack()
    {
        // Build index 3 starts at the main menu. The show comes between opening Instructions and
        // going Back, so the output must contain the Instructions panel and not the root menu.
        play("click Instructions\nshow Main Menu\nclick Back\nclick Settings", 3);
        Assert.Contains("Main Menu/Instructions Menu (", output);
        Assert.DoesNotContain("Main Menu/Root Menu (", output);
        Assert.NotNull(find("Settings Menu"));
        Assert.Null(find("Root Menu"));
        Assert.Null(find("Instructions Menu"));
    }

    [Fact]
    public void SettingsAreSavedAndRestoredAtTheNextStart()
    {
        // Each Settings button is clicked once. The results are read from PlayerPrefs and expect
        // everything off, windowed mode, and a width of 960 after one Resolution step.
        play("click Settings\nclick All Audio\nclick Music\nclick Mode\nclick Resolution\nwait 0.1", 3);
        Assert.Equal(0, PlayerPrefs.GetInt("AudioEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled"));
        Assert.Equal(0, PlayerPrefs.GetInt("IsFullscreen"));
        Assert.Equal(960, PlayerPrefs.GetInt("resX"));

        // The second run reads the same prefs file. Button texts, the audio listener volume and
        // the screen mode must all come back from what the first run saved.
        play("click Settings", 3);
        Assert.Equal("All Audio: Off", text("All Audio/Text"));
        Assert.Equal("Music: Off", text("Music/Text"));
        Assert.Equal("Mode: Windowed", text("Mode/Text"));
        Assert.Equal("Resolution: 960x540", text("Resolution/Text"));
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(960, Screen.width);
    }

    [Fact]
    public void LevelSelectLocksByProgressShowsDetailsAndPlays()
    {
        // With UnlockedLevel at 1, the first two level buttons must be interactable and the third
        // locked. The Best*_Offset values saved here are what the details panel shows, for example
        // BestModCount_Offset 3 shown as "3".
        savePrefs("UnlockedLevel", 1, "BestModCount_Offset", 3, "BestRUCount_Offset", 2, "BestCableCount_Offset", 2);
        play("click Level Select\nclick 560 690\nclick 560 620", 3);
        Button[] buttons = get<Transform>("Level List").GetComponentsInChildren<Button>();
        Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.interactable));
        Assert.Equal("Offset", text("Level Select Menu/Level Name"));
        Assert.Equal("Raise SRC 1 by 30 and send it to OUT 1.", text("Level Brief"));
        Assert.Equal("3", text("Level Select Menu/Module Count"));
        Assert.Null(find("Level Select Menu/Module Check"));
        Assert.NotNull(find("Level Select Menu/RU Check"));
        Assert.NotNull(find("Level Select Menu/Cable Check"));

        // Clicking Play after selecting the level must leave LevelManager holding the Offset
        // signal file, so the selection carries into the level scene.
        play("click Level Select\nclick 560 690\nclick Play\nwait 0.1", 3);
        Assert.Equal("Offset", LevelManager.manager.signalFile.name);
    }

    [Fact]
    public void NewGamePlaysTheCutsceneThenLevelOne()
    {
        // The clicks, Space and Return step through the cutscene's dialog. The test expects the
        // third dialog to have been shown and level 1 loaded with Signal Path.
        play("click New Game\nwait 0.1\nclick 960 540\nkey Space\nshow Cutscene\nkey Return\nwait 0.1", 3);
        Assert.Contains("Dialog 3 (", output);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("Signal Path", LevelManager.manager.signalFile.name);

        // Escape during the cutscene must skip straight to build index 1.
        play("click New Game\nwait 0.1\nkey Escape\nwait 0.1", 3);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void DeleteProgressAndUnlockAllLevels()
    {
        // MusicEnabled is a setting rather than progress. The test expects it to survive Delete
        // Progress, while every unlock, completion and best-count key is removed.
        savePrefs("UnlockedLevel", 2, "CompletedLevel", 2, "BestModCount_Gate", 1, "MusicEnabled", 0,
            "BestModCount_Signal Path", 0, "BestRUCount_Signal Path", 0, "BestCableCount_Signal Path", 1);
        play("click Level Select\nclick Delete Progress\nclick Yes\nshow Progress Deleted Menu\nclick Back", 3);
        Assert.NotEmpty(shown("Progress Deleted Menu"));
        Assert.False(PlayerPrefs.HasKey("UnlockedLevel"));
        Assert.False(PlayerPrefs.HasKey("CompletedLevel"));
        Assert.False(PlayerPrefs.HasKey("BestModCount_Gate"));
        Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled"));
        // The hidden level list is refreshed too.
        Assert.Equal(new[] { true, false, false }, get<Transform>("Level List").GetComponentsInChildren<Button>().Select(b => b.interactable));
        // The counts read "NONE" once the best-count keys for the selected level are gone.
        Assert.Equal("NONE", text("Level Select Menu/Module Count"));
        Assert.Equal("NONE", text("Level Select Menu/Cable Count"));

        play("click Level Select\nclick Unlock All", 3);
        Assert.All(get<Transform>("Level List").GetComponentsInChildren<Button>(), b => Assert.True(b.interactable));

        // With no arguments, savePrefs writes an empty file, so this run starts with no progress
        // at all. Only F11, pressed at the main menu, can then unlock the third level.
        savePrefs();
        play("click Level Select\nclick Back\nkey F11\nclick Level Select", 3);
        Assert.Equal(100, PlayerPrefs.GetInt("UnlockedLevel"));
        Assert.True(get<Transform>("Level List").GetComponentsInChildren<Button>()[2].interactable);
    }

    [Fact]
    public void QuitSavesTheLiveSettingsFromTheMainMenuAndThePauseMenu()
    {
        // After Yes, the quit menu is still found. By then the Mode change made before quitting
        // must already be in PlayerPrefs, and AudioEnabled, which was left on, must be saved as 1.
        play("click Settings\nclick Mode\nclick Back\nclick Quit\nclick Yes\nclick No", 3);
        Assert.NotNull(find("Quit Menu"));
        Assert.Equal(0, PlayerPrefs.GetInt("IsFullscreen"));
        Assert.Equal(1, PlayerPrefs.GetInt("AudioEnabled"));

        savePrefs("MusicEnabled", 1);
        // The wait lets the level start before Escape opens the pause menu. Quitting from there
        // must save the same live settings.
        play("wait 0.2\nkey Escape\nclick Quit\nclick Yes\nclick No", 1);
        Assert.NotNull(find("Pause Menu/Quit Menu"));
        Assert.Equal(1, PlayerPrefs.GetInt("MusicEnabled"));
        Assert.Equal(1, PlayerPrefs.GetInt("IsFullscreen"));
    }

    [Fact]
    public void LevelLoadsItsTextsRowsCatalogAndGraphs()
    {
        play("wait 0.1", 1);
        LevelManager lm = LevelManager.manager;
        Assert.Equal("Signal Path", text("UI Canvas/Level Name"));
        Assert.Equal("Carry the signal from SRC 1 to OUT 1 unchanged.", lm.puzzleBriefText.text);
        Assert.Equal("The rack hums as the power comes up.", lm.storyIntroText.text);
        Assert.Equal("Click a SRC jack, then an OUT jack, to patch a cable.", text("Row1/Text Blank(Clone)/Text"));
        Assert.Equal("Signal Path", text("Row1/Brief Blank(Clone)/Text/Title"));
        // Rows are expected to be pre-filled with 8, 14 and 8 used rack units. Counting each rail
        // as one unit, every row must still sum to 40.
        Assert.Equal(new[] { 8, 14, 8 }, lm.rackRows.Select(r => r.getUsedRackUnits()));
        Assert.All(lm.rackRows, r => Assert.Equal(40, r.GetComponentsInChildren<ModuleInterfacingHandler>().Sum(m => m.isRail ? 1 : m.rackUnits)));
        Assert.Equal(new[] { "Mult" }, lm.moduleCatalog.GetComponentsInChildren<ModuleCatalogItem>().Select(i => i.moduleName.text));
        Assert.Equal("SRC 1", text("SRC Graph(Clone)/Header"));
        Assert.Equal("OUT 1", text("OUT Graph(Clone)/Header"));
        Assert.NotNull(find("SRC 1"));
        Assert.Null(find("SRC 2"));
        Assert.Null(find("OUT 3"));
    }

    [Fact]
    public void ModulesAreDraggedIntoARowMovedAndDraggedOut()
    {
        // The second move after each down drags a few pixels more before up. Dropping at y 1000
        // must destroy the module and return Row1 to 26 rails.
        play(openCatalog + "move Catalog Item(Clone)\ndown\nmove 1000 620\nmove 1010 620\nup\nshow Row1/Mult(Clone)\n"
            + "move Row1/Mult(Clone)/Title\ndown\nmove 700 620\nmove 690 620\nup\nshow Row1/Mult(Clone)\n"
            + "move Row1/Mult(Clone)/Title\ndown\nmove 960 1000\nup\nwait 0.1", 1);
        // The two shows, taken before and after the move within the row, must differ, so the
        // module really moved.
        string[] placed = shown("Row1/Mult(Clone)").Split('\n');
        Assert.Equal(2, placed.Length);
        Assert.NotEqual(placed[0], placed[1]);
        Assert.Null(find("Mult(Clone)"));
        Assert.Equal(26, get<Transform>("Row1").GetComponentsInChildren<ModuleInterfacingHandler>().Count(m => m.isRail));

        // Row1: none or two rails, Mult, NOT, AND, three rails, OR; Mixer, dropped in Row2 as far in,
        // is dragged onto OR. The drop ends and both rows keep their 40 rack units.
        foreach (int x in new[] { 400, 460 })
        {
            // The run is wrapped in Task.Run with a 60-second Wait, so a drop that never finishes
            // fails the test instead of hanging it. Each start x places Mult, then NOT, AND and OR
            // from catalog items 4 to 6, then Mixer in Row2, and drags the Mixer onto OR.
            Assert.True(Task.Run(() => play("key F10\nwait 0.1\n" + place(0, x, 620) + place(4, x + 60, 620) + place(5, x + 120, 620) + place(6, x + 270, 620)
                + place(3, x, 380) + "move Row2/SimpleMixer(Clone)/Title\ndown\nmove " + (x + 290) + " 620\nmove " + (x + 291) + " 620\nup\nwait 0.1", 1)).Wait(60000));
            Assert.NotNull(find("Row1/SimpleMixer(Clone)"));
            foreach (string row in new[] { "Row1", "Row2" })
                Assert.Equal(40, get<Transform>(row).GetComponentsInChildren<ModuleInterfacingHandler>().Sum(m => m.isRail ? 1 : m.rackUnits));
        }
    }

    [Fact]
    public void CablesConnectTwoJacksAndDropOnNothingToDestroy()
    {
        // Patching must link the two jacks through one cable, its end at OUT 1 being the other end
        // of the one at SRC 1, and must leave nothing held.
        play(patchSrc1ToOut1, 1);
        Jack src = get<Jack>("SRC 1"), output = get<Jack>("OUT 1");
        Assert.NotNull(src.patchEnd);
        Assert.Same(src.patchEnd.otherEnd, output.patchEnd);
        Assert.Null(LevelManager.manager.currHeldPatchCableEnd);

        // Picking up the OUT 1 end and releasing it over no jack must destroy the whole cable and
        // clear both jacks.
        play(patchSrc1ToOut1 + "move OUT 1\ndown\nmove 960 700\nup\nwait 0.1", 1);
        Assert.Null(get<Jack>("SRC 1").patchEnd);
        Assert.Null(get<Jack>("OUT 1").patchEnd);
        Assert.Null(find("Patch Cable(Clone)"));
    }

    // Debug puzzle: every module in the catalog; Bias is the second item.
    const string biasInRow1 = "key F10\nwait 0.1\n" + openCatalog + "move 275 140\ndown\nmove 1000 620\nmove 1010 620\nup\nmove 960 600\n";

    [Fact]
    public void KnobsTurnByDragWheelDoubleClickAndTyping()
    {
        // Bias is dragged onto Row1 first. Its knob is then turned by dragging, scrolled one
        // notch, and double-clicked by two quick clicks. Finally its value field is clicked and
        // typed into.
        play(biasInRow1 + "move Row1/Bias(Clone)/Knob\ndown\nmove Row1/Bias(Clone)/Title\nup\nshow Bias(Clone)/Knob/Debug\n"
            + "move Row1/Bias(Clone)/Knob\nscroll 1\nshow Bias(Clone)/Knob/Debug\nclick\nclick\nshow Bias(Clone)/Knob/Debug\n"
            + "click Row1/Bias(Clone)/Value\ntype 30\nwait 0.1", 1);
        // The pattern takes each quoted integer from the debug text. The expected 24, 25 and 0 are
        // the values after the drag, after the scroll, and after the double click.
        string[] values = Regex.Matches(shown("Knob/Debug"), "\"(-?\\d+)\"").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { "24", "25", "0" }, values);
        Assert.Equal(30, get<Knob>("Row1/Bias(Clone)/Knob").getCurrValue());
    }

    [Fact]
    public void SimulationPlaysPausesResumesFastForwardsAndStops()
    {
        // The second Play click pauses, and the two playback-head shows one second apart while
        // paused must match. Play then resumes, FFW sets the fast tick time, and Stop ends
        // playback.
        play(patchSrc1ToOut1 + "click Play\nwait 1\nclick Play\nshow Play/Text\nshow OUT Graph(Clone)/Playback Head\nwait 1\n"
            + "show OUT Graph(Clone)/Playback Head\nclick Play\nclick FFW\nwait 0.5\nclick Stop", 1);
        LevelManager lm = LevelManager.manager;
        Assert.Contains("\"RESUME\"", shown("Play/Text"));
        string[] head = shown("Playback Head").Split('\n');
        Assert.Equal(head[0], head[1]);
        Assert.Equal(PlaybackState.stopped, lm.playbackState);
        Assert.Equal(LevelManager.ffwTickTime, lm.tickTime);
        Assert.Equal("PLAY", lm.playBtnText.text);
        Transform graph = get<Transform>("OUT Graph(Clone)/Graph");
        int right = graph.GetComponentsInChildren<Image>().Count(i => i.name == "Correct Line(Clone)");
        // A straight SRC 1 to OUT 1 patch must draw only correct segments. Their count depends on
        // how many timesteps ran, hence the range of 3 to 7.
        Assert.InRange(right, 3, 7);
        Assert.DoesNotContain(graph.GetComponentsInChildren<Image>(), i => i.name == "Wrong Line(Clone)");
    }

    [Fact]
    public void LevelCompleteAnimatesCountsSavesBestsAndGoesToTheNextLevel()
    {
        // The two waits give playback time to finish and the completion page time to animate its
        // counts. The test then expects the cable record saved as 1 and the next level, Offset,
        // unlocked.
        play(patchSrc1ToOut1 + "click Play\nwait 5\nwait 8\nshow Complete Page 1\nclick Complete Page 1/Next\nwait 2.5\nshow Outro\nclick Next Level\nwait 0.1", 1);
        Assert.Contains("Module Count (", shown("Complete Page 1/Module Count"));
        Assert.Contains("\"1\"", shown("Complete Page 1/Cable Count"));
        Assert.Contains("Complete Page 1/Cable Check (", output);
        Assert.Contains("Complete Page 1/New Cable Record (", output);
        Assert.Contains("\"The signal arrives clean.\"", shown("Outro"));
        Assert.Equal(1, PlayerPrefs.GetInt("BestCableCount_Signal Path"));
        Assert.Equal(0, PlayerPrefs.GetInt("BestModCount_Signal Path"));
        Assert.Equal("Offset", LevelManager.manager.signalFile.name);
        Assert.Equal(1, PlayerPrefs.GetInt("UnlockedLevel"));
    }

    [Fact]
    public void PauseMenuPausesAndLowersTheMusicThenGoesToTheMainMenu()
    {
        savePrefs("MusicEnabled", 1);
        play(patchSrc1ToOut1 + "click Play\nwait 0.5\nkey Escape", 1);
        AudioManager audio = AudioManager.manager;
        Assert.Equal(PlaybackState.paused, LevelManager.manager.playbackState);
        Assert.NotNull(find("Pause Menu/Root Menu"));
        // While paused, the music must play at a quarter of its set volume.
        Assert.Equal(audio.bgmVol / 4, audio.BGM.volume);

        // Music toggled off in the pause menu's settings must be saved. Main Menu then needs a Yes
        // before it loads build index 3.
        play("key Escape\nclick Settings\nclick Music\nclick Back\nclick Main Menu\nclick Yes\nwait 0.1", 1);
        Assert.Equal(0, PlayerPrefs.GetInt("MusicEnabled"));
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void ClearRackDeletesCablesAndModulesOnlyWhileStopped()
    {
        // Clear is clicked first while playing, and the show prints nothing, so the Clear Rack
        // panel must not open then. Once stopped, both delete buttons must empty the rack and give
        // back all 26 rails.
        play(patchSrc1ToOut1 + openCatalog + "move Catalog Item(Clone)\ndown\nmove 1000 620\nmove 1010 620\nup\nmove 960 600\n"
            + "click Play\nclick Clear\nshow Clear Rack\nclick Stop\nclick Clear\nclick Delete Cables\nclick Delete Modules\nwait 0.1", 1);
        Assert.Equal("", shown("Clear Rack"));
        Assert.Null(find("Patch Cable(Clone)"));
        Assert.Null(find("Mult(Clone)"));
        Assert.Equal(0, LevelManager.manager.getNoOfModulesUsed());
        Assert.Equal(26, get<Transform>("Row1").GetComponentsInChildren<ModuleInterfacingHandler>().Count(m => m.isRail));
    }

    [Fact]
    public void BriefOpensByButtonAndRightEdgeAndTurnsPages()
    {
        // Turning to page 2 shows the encrypted message. The Brief button and a move to the right
        // edge each open the window, which gives two shows with it open, and moving back to 1000
        // must close it.
        play("click Brief\nclick Brief Page 1/Next\nshow Brief Window\nclick Brief Page 2/Previous\nclick Brief\nshow Brief Window\n"
            + "move 1900 540\nshow Brief Window\nmove 1000 540\nwait 0.1", 1);
        Assert.Contains("Brief Page 2/Encrypted (", output);
        Assert.Contains("\"[ENCRYPTED MESSAGE]", output);
        Assert.Equal(2, Regex.Matches(output, "UI Canvas/Brief Window \\(").Count);
        Assert.Contains("Brief Page 1/Brief Text (", output);
        Assert.Null(find("Brief Window"));
    }

    [Fact]
    public void DebugKeysOpenTheDebugPuzzleCompleteTheLevelAndGoBack()
    {
        // F10 must load the debug puzzle with all 13 modules in its catalog, and F9 must complete
        // the level.
        play("key F10\nwait 0.1\nkey F9\nwait 0.1", 1);
        Assert.Equal("Debug Puzzle", LevelManager.manager.signalFile.name);
        Assert.Equal(13, LevelManager.manager.moduleCatalog.GetComponentsInChildren<ModuleCatalogItem>().Length);
        Assert.NotNull(find("Level Complete"));

        savePrefs("UnlockedLevel", 1);
        // F8 in the debug puzzle must return to the level that was being played, here Signal Path,
        // picked from the level select.
        play("click Level Select\nclick 560 690\nclick Play\nwait 0.1\nkey F8\nwait 0.1", 3);
        Assert.Equal("Signal Path", LevelManager.manager.signalFile.name);
    }
}
