// RuleTests.cs: the rules, branches and error paths that the jobs rest on, through the start's scenes and device commands.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RuleTests : Game
{
    // Debug puzzle: every module in the catalog; the module is dropped in Row1.
    static string debugModuleInRow1(int item)
    {
        return "key F10\nwait 0.1\n" + place(item, 1000, 620) + "move 960 600\n";
    }

    /// <summary>
    /// Builds a drag as script lines: press at `from` and release at `to`. Each end may be a scene
    /// path or an "x y" screen point.
    /// </summary>
    static string patch(string from, string to)
    {
        return "move " + from + "\ndown\nmove " + to + "\nup\n";
    }

    [Fact]
    public void SignalFileGivesTheSignalsTextsAndBlanks()
    {
        play("key F10\nwait 0.1", 1);
        LevelManager lm = LevelManager.manager;
        // The debug signal file gives three source signals and one expected signal.
        Assert.Equal(new[] { 3, 1 }, new[] { lm.finalOutputModule.outputSignals.Count, lm.finalInputModule.expectedSignals.Count });
        // SRC 3 is an eight-sample triangle that goes from -50 to 50 and back in steps of 25.
        Assert.Equal(new[] { -50, -25, 0, 25, 50, 25, 0, -25 }, lm.finalOutputModule.outputSignals[2].list);
        Assert.Equal(new[] { 0, 25, 50, 75, 100, 75, 50, 25 }, lm.finalInputModule.expectedSignals[0].list);
        Assert.Equal(8, lm.finalInputModule.expectedSignalLength);
        Assert.Equal("Every module is in the catalog.", text("Row1/Text Blank(Clone)/Text"));
        Assert.Equal("The debug rack is open.", lm.storyIntroText.text);
        // These are the rack units already in use in each of the three rows when the debug rack
        // opens.
        Assert.Equal(new[] { 8, 6, 8 }, lm.rackRows.Select(r => r.getUsedRackUnits()));
        Assert.NotNull(find("SRC 3"));
        Assert.Null(find("OUT 2"));
        Assert.Equal(4, count<WaveformGraph>("Graphs")); // three SRC graphs and one OUT graph
    }

    [Fact]
    public void ParChecksAndBestCountsAreKeptOnlyWhenBetter()
    {
        // The saved bests are seeded at 0 cables and 2 modules. The run below uses 2 cables and 1
        // Mult, so only the module best can improve.
        savePrefs("BestCableCount_Signal Path", 0, "BestModCount_Signal Path", 2);
        // The small move from 1000 to 1010 before releasing turns the press on the catalog item
        // into a drag that drops a Mult into Row1.
        play(openCatalog + "move Catalog Item(Clone)\ndown\nmove 1000 620\nmove 1010 620\nup\nmove 960 600\n"
            + patch("SRC 1", "Row1/Mult(Clone)/In") + patch("Row1/Mult(Clone)/Out 1", "OUT 1") + "key F9\nwait 8", 1);
        Assert.Equal(0, PlayerPrefs.GetInt("BestCableCount_Signal Path"));
        Assert.Equal(1, PlayerPrefs.GetInt("BestModCount_Signal Path"));
        // No rack-unit best was seeded, so the run's value of 2 is the one saved.
        Assert.Equal(2, PlayerPrefs.GetInt("BestRUCount_Signal Path"));
        Assert.Equal("2", text("Complete Page 1/Cable Count"));
        Assert.Equal("0", text("Best Cable Count"));
        // Neither par check is shown for this run.
        Assert.Null(find("Complete Page 1/Cable Check"));
        Assert.Null(find("Complete Page 1/Module Check"));
        Assert.Null(find("New Cable Record"));
        Assert.NotNull(find("New Module Record"));
    }

    [Fact]
    public void OutGraphShowsAWrongSignalItsValuesOnHoverAndAClickClearsIt()
    {
        // Nothing is patched, so OUT 1 receives no signal while the hover shows the graph's
        // values.
        play("click Play\nwait 6\nmove OUT Graph(Clone)/Graph\nshow OUT Graph(Clone)", 1);
        Assert.False(LevelManager.manager.levelCompleted);
        Assert.False(LevelManager.manager.finalInputModule.verifySolution());
        // Of the eight drawn segments, six are marked wrong and two correct.
        Assert.Equal(6, Regex.Matches(output, "Graph/Wrong Line\\(Clone\\) ").Count);
        Assert.Equal(2, Regex.Matches(output, "Graph/Correct Line\\(Clone\\) ").Count);
        Assert.Equal(2, Regex.Matches(output, "OUT Graph\\(Clone\\)/Graph/Value\\(Clone\\) .*\"0\"").Count);

        // This is a fresh run. Here the graph is clicked instead of hovered.
        play("click Play\nwait 6\nclick OUT Graph(Clone)/Graph\nwait 0.1", 1);
        Assert.DoesNotContain(get<Transform>("OUT Graph(Clone)/Graph").GetComponentsInChildren<Image>(), i => i.name == "Wrong Line(Clone)");
    }

    [Fact]
    public void UnsettledPatchRaisesTheUnstableIndicatorAndHoldsTheTimestep()
    {
        // Patching NOT's output back into its own input makes a loop with no settled value. The
        // timestep then never advances past 0.
        play(debugModuleInRow1(4) + patch("Row1/NOT(Clone)/Out", "Row1/NOT(Clone)/In") + "click Play\nwait 4", 1);
        Assert.NotNull(find("Unstable Indicator"));
        Assert.Equal(0, LevelManager.manager.timestepCounter);
    }

    [Fact]
    public void NextLevelAfterTheLastGoesToTheMenuAndBackFromTheFirstStays()
    {
        savePrefs("UnlockedLevel", 2);
        // The level picked at 560,620 is played and completed with F9. Next Level then leads to
        // scene 3.
        play("click Level Select\nclick 560 620\nclick Play\nwait 0.1\nkey F9\nwait 0.1\nclick Next Level\nwait 0.1", 3);
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);

        // F8 on the first level leaves the same signal file loaded.
        play("key F8\nwait 0.1", 1);
        Assert.Equal("Signal Path", LevelManager.manager.signalFile.name);

        // Completing the debug rack and pressing Next Level still leaves Signal Path as the signal
        // file.
        play("key F10\nwait 0.1\nkey F9\nwait 0.1\nclick Next Level\nwait 0.1", 1);
        Assert.Equal("Signal Path", LevelManager.manager.signalFile.name);
    }

    [Fact]
    public void TypedKnobValueThatIsNoNumberCountsAsZeroAndLimitsClamp()
    {
        // After a value past the limit the knob stays at its end: one wheel step turns it back by one.
        string typing = string.Concat(new[] { "50", "abc", "500", "-1000" }.Select(v => "click Row1/Bias(Clone)/Value\ntype " + v + "\nshow Bias(Clone)/Knob/Debug\n"));
        play(debugModuleInRow1(1) + typing + "move Row1/Bias(Clone)/Knob\nscroll 1\nshow Bias(Clone)/Knob/Debug", 1);
        // The quoted integers are pulled from the shown text in order.
        string[] values = Regex.Matches(shown("Knob/Debug"), "\"(-?\\d+)\"").Select(m => m.Groups[1].Value).ToArray();
        // The readings trace as follows: 50 is kept, "abc" reads as 0, 500 clamps to 100, -1000
        // clamps to -100, and one wheel step gives -99.
        Assert.Equal(new[] { "50", "0", "100", "-100", "-99" }, values);
    }

    [Fact]
    public void CableIsRefusedBetweenJacksOfOneKindAndOnATakenJack()
    {
        // SRC 1 and SRC 2 are both source jacks, so no cable is made and neither jack gets an end.
        play("key F10\nwait 0.1\n" + patch("SRC 1", "SRC 2") + "wait 0.1", 1);
        Assert.Null(get<Jack>("SRC 1").patchEnd);
        Assert.Null(get<Jack>("SRC 2").patchEnd);
        Assert.Null(find("Patch Cable(Clone)"));

        // OUT 1 is already held by the cable from SRC 1, so a second cable to it is refused.
        play("key F10\nwait 0.1\n" + patchSrc1ToOut1 + patch("SRC 2", "OUT 1") + "wait 0.1", 1);
        Assert.Null(get<Jack>("SRC 2").patchEnd);
        // Both jacks hold the two ends of one cable.
        Assert.Same(get<Jack>("SRC 1").patchEnd.otherEnd, get<Jack>("OUT 1").patchEnd);
    }

    [Fact]
    public void LocksStopModulesCablesAndKnobs()
    {
        // All three locks are set before the Mult placement, the patch, the knob drag and the drag
        // of Bias off the rack to 960,1000.
        play(debugModuleInRow1(1) + "click Rack Lock\nclick Cable Lock\nclick Control Lock\n"
            + place(0, 1000, 620) + "move 960 600\n" + patchSrc1ToOut1
            + "move Row1/Bias(Clone)/Knob\ndown\nmove Row1/Bias(Clone)/Title\nup\nmove Row1/Bias(Clone)/Title\ndown\nmove 960 1000\nup\nwait 0.1", 1);
        Assert.Null(find("Mult(Clone)"));
        Assert.Null(find("Patch Cable(Clone)"));
        // The knob drag was blocked, so the value stays 0.
        Assert.Equal(0, get<Knob>("Row1/Bias(Clone)/Knob").getCurrValue());
        Assert.NotNull(find("Row1/Bias(Clone)"));
    }

    [Fact]
    public void PlaybackBlocksKnobsAndModulesAndShowsThePauseIndicator()
    {
        // The same knob drag and module drag are tried here while playback runs.
        play(debugModuleInRow1(1) + "click Play\nmove Row1/Bias(Clone)/Knob\ndown\nmove Row1/Bias(Clone)/Title\nup\n"
            + "move Row1/Bias(Clone)/Title\ndown\nmove 960 1000\nup\nwait 0.1", 1);
        Assert.NotNull(find("Pause Indicator"));
        Assert.Equal(0, get<Knob>("Row1/Bias(Clone)/Knob").getCurrValue());
        Assert.NotNull(find("Row1/Bias(Clone)"));
    }

    [Fact]
    public void ChosenColourIsUsedAndARightClickDestroysTheHeldCable()
    {
        // Pressing on SRC 1 picks up the cable already patched there. The right click (button 1)
        // while it is held destroys it, which also frees OUT 1.
        play("move 20 600\nwait 0.2\nclick Color Button(Clone)\n" + patchSrc1ToOut1 + "move SRC 1\ndown\nmove 960 700\ndown 1\nup 1\nup\nwait 0.1", 1);
        // The strip's overlay carries the chosen colour at half its alpha. Doubling the alpha
        // makes it equal to the palette entry.
        Assert.Equal(LevelManager.manager.cableColors[0], get<Image>("Color Strip/Cable Colour/Overlay").color * new Color(1, 1, 1, 2));
        Assert.Null(find("Patch Cable(Clone)"));
        Assert.Null(get<Jack>("OUT 1").patchEnd);

        play("move 20 600\nwait 0.2\nclick Color Button(Clone)\n" + patchSrc1ToOut1, 1);
        Assert.Equal(LevelManager.manager.cableColors[0], get<Image>("Patch Cable(Clone)/Line").color);
    }

    [Fact]
    public void CatalogItemClickShowsTheHintAndTheWheelScrollsTheCatalog()
    {
        // Clicking a catalog item only shows the drag hint. The wheel then scrolls the list to the
        // left.
        play("key F10\nwait 0.1\n" + openCatalog + "click 115 140\nscroll -10\nwait 0.1", 1);
        Assert.NotNull(find("Click Drag Indicator"));
        Assert.True(get<Scrollbar>("Catalog Scrollbar").value > 0);
        Assert.True(get<Transform>("Catalog Items").localPosition.x < 0);

        // At the end of the wheel the last two of the 13 items are in view.
        play("key F10\nwait 0.1\n" + openCatalog + "move 960 140\nscroll -20\nwait 0.1", 1);
        // Items from index 11 onward must lie within the on-screen x range of 95 to 1825.
        Assert.All(get<Transform>("Catalog Items").GetComponentsInChildren<ModuleCatalogItem>().Skip(11), i => Assert.InRange(i.transform.position.x, 95, 1825));
    }
}
