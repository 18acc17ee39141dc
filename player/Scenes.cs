// Scenes.cs: the four scene builders, by build index: 0 splash, 1 level, 2 intro cutscene, 3 main menu.
// Positions are pixels from the parent's centre; a canvas covers the 1920x1080 screen, so its
// children sit at screen x - 960, y - 540 (screen: origin bottom-left, y up).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Each builder makes its own audio object and canvas. Shared templates come from Prefabs and
/// assets from Program.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Plain white with alpha 0.
    /// </summary>
    static readonly Color clearWhite = new Color(1f, 1f, 1f, 0f);

    public static void buildSplash()
    {
        Ui.makeAudio();
        Canvas canvas = Ui.makeCanvas("Canvas");
        // An 800 x 400 image at the screen centre carries the SplashScreen component.
        Ui.makeImage("Splash", canvas.transform, 0, 0, 800, 400, Color.white, false).gameObject.AddComponent<SplashScreen>();
    }

    public static void buildCutscene()
    {
        Ui.makeAudio();
        Canvas canvas = Ui.makeCanvas("Canvas");
        DialogCutsceneManager cutscene = Ui.makeObject("Cutscene", canvas.transform, 0, 0, 1920, 1080).AddComponent<DialogCutsceneManager>();
        string[] lines =
        {
            "The rack has been dark for a long time.",
            "Power runs down the busboards, one row at a time.",
            "Somewhere a signal is waiting to be carried."
        };
        // Lines sit at y 60, 0 and -60 (screen 600, 540, 480) and are added to dialog in that
        // order.
        for (int i = 0; i < lines.Length; i++)
        {
            TextMeshProUGUI line = Ui.makeText("Dialog " + (i + 1), cutscene.transform, 0, 60 - 60 * i, 1400, 50, lines[i]);
            line.color = clearWhite; // each line fades in on its turn
            cutscene.dialog.Add(line);
        }
        // Index 1 is the level scene, as registered in Program.run.
        cutscene.sceneToLoad = 1;
    }

    public static void buildMainMenu()
    {
        Ui.makeAudio();
        Canvas canvas = Ui.makeCanvas("Canvas");
        Transform c = canvas.transform;
        Ui.makeRawImage("Background", c, 0, 0, 1920, 1080, Ui.moduleColor).gameObject.AddComponent<MainMenuBG>();
        MainMenu menu = Ui.makeObject("Main Menu", c, 0, 0, 1920, 1080).AddComponent<MainMenu>();
        Transform m = menu.transform;
        // This is the first entry of Program.levelSequence, which makeAssets fills with "Signal
        // Path" first.
        menu.initialLevel = Program.levelSequence[0];
        // The menu gets the template made in Prefabs rather than a new object.
        menu.levelManagerPrefab = Prefabs.levelManager;

        // The root panel is 520 x 600. Its buttons step 70 px from 170 to -180 and are 60 high,
        // leaving 10 px gaps. Quit spans -210..-150, above the panel foot at -300.
        menu.rootMenu = makeMenuPanel("Root Menu", m, "Main Menu", 520, 600);
        Transform p = menu.rootMenu.transform;
        Ui.makeButton("New Game", p, 0, 170, 360, 60, menu.startNewGame);
        Ui.makeButton("Level Select", p, 0, 100, 360, 60, menu.showLevelSelectMenu);
        Ui.makeButton("Instructions", p, 0, 30, 360, 60, menu.showInstructionsMenu);
        Ui.makeButton("Settings", p, 0, -40, 360, 60, menu.showSettingsMenu);
        Ui.makeButton("Credits", p, 0, -110, 360, 60, menu.showCreditsMenu);
        Ui.makeButton("Quit", p, 0, -180, 360, 60, menu.showQuitGameMenu);

        // Instructions and Credits hold only a title and a Back button to the root menu.
        menu.instructionsMenu = makeBackPanel("Instructions Menu", m, "Instructions", menu.showRootMenu);
        menu.creditsMenu = makeBackPanel("Credits Menu", m, "Credits", menu.showRootMenu);

        menu.settingsMenu = makeBackPanel("Settings Menu", m, "Settings", menu.showRootMenu);
        p = menu.settingsMenu.transform;
        // labelOf stores each button's label in the menu's text fields.
        menu.audioSettingsText = Ui.labelOf(Ui.makeButton("All Audio", p, 0, 150, 360, 60, menu.toggleAudio));
        menu.musicSettingsText = Ui.labelOf(Ui.makeButton("Music", p, 0, 80, 360, 60, menu.toggleMusic));
        menu.windowModeSettingsText = Ui.labelOf(Ui.makeButton("Mode", p, 0, 10, 360, 60, menu.toggleWindowMode));
        menu.resolutionText = Ui.labelOf(Ui.makeButton("Resolution", p, 0, -60, 360, 60, menu.toggleResolution));

        // Yes runs quitGame and No returns to the root menu.
        menu.quitGameMenu = makeConfirmPanel("Quit Menu", m, "Quit the game?", menu.quitGame, menu.showRootMenu);

        // Level select: the level buttons on the left, the selected level's details on the right.
        menu.levelSelectMenu = makeBackPanel("Level Select Menu", m, "Level Select", 1400, 800, menu.showRootMenu);
        p = menu.levelSelectMenu.transform;
        // The 300 x 200 list, with 300 x 60 cells and 10 px spacing, holds exactly three rows (3 x
        // 60 + 2 x 10 = 200), matching the three levels in Program.levelSequence.
        LevelList list = Ui.makeObject("Level List", p, -400, 150, 300, 200).AddComponent<LevelList>();
        GridLayoutGroup grid = list.gameObject.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(300, 60);
        grid.spacing = new Vector2(0, 10);
        list.levelSelectButtonPrefab = Prefabs.levelButton;
        // The list takes the template's GameObject and the menu takes its component, both from the
        // same Prefabs.levelManager.
        list.levelManagerPrefab = Prefabs.levelManager.gameObject;
        list.mainMenu = menu;
        // Details sit in a column at x 250, right of the list at -400.
        list.levelName = Ui.makeText("Level Name", p, 250, 250, 700, 50, "");
        list.storyText = Ui.makeText("Level Story", p, 250, 180, 700, 60, "");
        list.briefText = Ui.makeText("Level Brief", p, 250, 110, 700, 60, "");
        list.moduleCount = Ui.makeText("Module Count", p, 200, 30, 160, 40, "");
        // Each check is a 30 px green square, 120 px right of its count.
        list.moduleCountCheck = makeCheck("Module Check", p, 320, 30);
        list.ruCount = Ui.makeText("RU Count", p, 200, -30, 160, 40, "");
        list.ruCountCheck = makeCheck("RU Check", p, 320, -30);
        list.cableCount = Ui.makeText("Cable Count", p, 200, -90, 160, 40, "");
        list.cableCountCheck = makeCheck("Cable Check", p, 320, -90);
        menu.levelList = list.gameObject;
        Ui.makeButton("Play", p, 250, -190, 240, 60, menu.playLevel);
        Ui.makeButton("Unlock All", p, -400, -50, 300, 60, menu.unlockAllLevels);
        Ui.makeButton("Delete Progress", p, -400, -130, 300, 60, menu.showDeleteProgressMenu);

        // Yes deletes the progress first, then shows the confirmation panel. No goes back to level
        // select.
        menu.deleteProgressMenu = makeConfirmPanel("Delete Progress Menu", m, "Delete all progress?",
            () => { menu.deleteProgress(); menu.showProgressDeletedMenu(); }, menu.showLevelSelectMenu);
        menu.progressDeletedMenu = makeBackPanel("Progress Deleted Menu", m, "Progress deleted.", menu.showLevelSelectMenu);

        // As MainMenu.showRootMenu leaves them, so the level list wakes when its panel first opens.
        menu.instructionsMenu.SetActive(false);
        menu.settingsMenu.SetActive(false);
        menu.creditsMenu.SetActive(false);
        menu.quitGameMenu.SetActive(false);
        menu.levelSelectMenu.SetActive(false);
        menu.deleteProgressMenu.SetActive(false);
        menu.progressDeletedMenu.SetActive(false);
    }

    // The level. Screen layout (x, y ranges in pixels):
    //   top bar y 1015..1065: level name, Play, FFW, Stop, Clear, Menu, the three locks; Brief at x 1700..1900
    //   indicators at y 990; rows Row0..Row2 at x 380..1580, y 760..960, 520..720, 280..480
    //   left edge: colour strip x 0..40 (the drawer shows at x 4..84, hidden under the graph panel at x 96..176),
    //   graph panel x 96..376 with the SRC and OUT graphs; right edge: brief strip x 1880..1920, brief window x 1640..1912;
    //   bottom: module catalog, shown at y 0..260, hidden 350 px lower.
    public static void buildLevel()
    {
        Ui.makeAudio();
        // Each level scene builds its own LevelManager here, with no parent, instead of instancing
        // Prefabs.levelManager. It copies Program.levelSequence the same way.
        LevelManager lm = Ui.makeObject("Level Manager", null, 0, 0, 0, 0).AddComponent<LevelManager>();
        lm.levelSequence = new List<TextAsset>(Program.levelSequence);
        lm.debugPuzzle = Program.debugPuzzle;
        // There are six cable colours, from red through violet.
        lm.cableColors = new List<Color>
        {
            new Color(0.9f, 0.2f, 0.2f, 1f), new Color(0.95f, 0.6f, 0.1f, 1f), new Color(0.95f, 0.9f, 0.2f, 1f),
            new Color(0.2f, 0.8f, 0.3f, 1f), new Color(0.2f, 0.5f, 0.95f, 1f), new Color(0.7f, 0.3f, 0.9f, 1f)
        };
        lm.patchCablePrefab = Prefabs.patchCable;
        lm.blankPrefab = Prefabs.blank;
        lm.textBlankPrefab = Prefabs.textBlank;
        lm.briefBlankPrefab = Prefabs.briefBlank;
        lm.sendWaveformGraphPrefab = Prefabs.srcGraph;
        lm.receiveWaveformGraphPrefab = Prefabs.outGraph;
        lm.moduleCatalogItemPrefab = Prefabs.catalogItem;

        buildRack(lm);

        lm.uiCanvas = Ui.makeCanvas("UI Canvas");
        Transform u = lm.uiCanvas.transform;
        lm.highlighter1 = makeHighlighter("Highlighter 1", u);
        lm.highlighter2 = makeHighlighter("Highlighter 2", u);

        // At (-730, 500) the name sits at screen (230, 1040) in the top bar.
        lm.levelNameText = Ui.makeText("Level Name", u, -730, 500, 260, 40, "");
        // Top-bar buttons are 110 wide, every 120 px from x -260 (screen 700), leaving 10 px gaps.
        // The three locks continue the step at 350, 470 and 590.
        lm.playButton = Ui.makeButton("Play", u, -260, 500, 110, 50, lm.onPressPlay);
        lm.playBtnText = Ui.labelOf(lm.playButton);
        lm.playBtnText.text = "PLAY";
        // The play, pause and resume icons share one spot at -42 inside the 110 px button. Only
        // the play icon starts visible.
        lm.playIcon = Ui.makeImage("Play Icon", lm.playButton.transform, -42, 0, 14, 14, Ui.darkColor, false);
        lm.pauseIcon = Ui.makeImage("Pause Icon", lm.playButton.transform, -42, 0, 14, 14, Ui.darkColor, false);
        lm.pauseIcon.gameObject.SetActive(false);
        lm.resumeIcon = Ui.makeImage("Resume Icon", lm.playButton.transform, -42, 0, 14, 14, Ui.darkColor, false);
        lm.resumeIcon.gameObject.SetActive(false);
        lm.ffwButton = Ui.makeButton("FFW", u, -140, 500, 110, 50, lm.onPressFFW);
        lm.stopButton = Ui.makeButton("Stop", u, -20, 500, 110, 50, lm.stopPlayback);
        // Clear and Menu get no action yet because their windows don't exist; they are wired at
        // the end of buildLevel.
        Button clear = Ui.makeButton("Clear", u, 100, 500, 110, 50, null);
        Button menu = Ui.makeButton("Menu", u, 220, 500, 110, 50, null);
        makeLock("Rack Lock", u, 350, lm.onRackLocked);
        makeLock("Cable Lock", u, 470, lm.onCablesLocked);
        makeLock("Control Lock", u, 590, lm.onControlsLocked);
        // At x 840 and 200 wide, Brief spans screen x 1700..1900.
        Button brief = Ui.makeButton("Brief", u, 840, 500, 200, 50, null);
        // lm.panelButton must be set here, before makeBrief writes its panel, or that write hits
        // null.
        lm.panelButton = brief.gameObject.AddComponent<PanelToggle>();
        brief.onClick.AddListener(lm.panelButton.toggleBrief);

        // The three indicators sit at y 450 (screen 990) and x -260, 40 and 340 (screen 700, 1000,
        // 1300). Each starts hidden.
        lm.clickDragIndicator = makeIndicator("Click Drag Indicator", u, -260, "Drag a module from the catalog into the rack");
        lm.pauseIndicator = makeIndicator("Pause Indicator", u, 40, "Stop the playback to change the rack");
        lm.unstableIndicator = makeIndicator("Unstable Indicator", u, 340, "UNSTABLE");
        lm.unstableIndicator.gameObject.AddComponent<UnstableIndicator>();

        // The colour drawer is made before the graph panel on the next line, which must cover it
        // while it is closed.
        makeColorSelector(lm, u);
        Ui.makeImage("Graph Panel", u, -724, 85, 280, 670, Ui.panelColor); // a pointer target: it hides the closed colour drawer
        // With 260 x 90 cells and 10 px spacing in a 660 px height, the grid fits six graphs (6 x
        // 90 + 5 x 10 = 590), matching the three SRC and three OUT jacks. A seventh would need
        // 690.
        lm.waveformGraphParent = Ui.makeObject("Graphs", u, -726, 90, 260, 660);
        GridLayoutGroup graphs = lm.waveformGraphParent.AddComponent<GridLayoutGroup>();
        graphs.cellSize = new Vector2(260, 90);
        graphs.spacing = new Vector2(0, 10);
        makeBrief(lm, u);
        makeCatalog(lm, u);

        ClearRackWindow clearRack = makeClearRack(u);
        // The windows exist now, so Clear, Menu and the level-complete Main Menu button are wired
        // here, each after the object it calls.
        clear.onClick.AddListener(clearRack.showWindow);
        Button completeMainMenu;
        lm.levelCompleteWindow = makeLevelComplete(lm, u, out completeMainMenu).gameObject;
        lm.pauseMenu = makePauseMenu(u);
        menu.onClick.AddListener(lm.pauseMenu.showPauseMenu);
        // The pause menu was made on the line above, so its quitToMainMenu can now serve the Main
        // Menu button handed out by makeLevelComplete.
        completeMainMenu.onClick.AddListener(lm.pauseMenu.quitToMainMenu);
    }

    static void buildRack(LevelManager lm)
    {
        lm.rackCanvas = Ui.makeCanvas("Rack Canvas");
        Transform r = lm.rackCanvas.transform;
        for (int i = 0; i < 3; i++)
        {
            // Rows sit at y 320, 80 and -160, which are screen centres 860, 620 and 380.
            float y = 320 - 240 * i;
            // The power line sits 104 above the row's centre, just over its top edge at 100, and
            // matches its 1200 px width. Alpha 0 makes it start invisible.
            lm.busboardPowerLines.Add(Ui.makeRawImage("Busboard " + i, r, 20, y + 104, 1200, 6, new Color(1f, 0.8f, 0.2f, 0f)));
            GameObject row = Ui.makeObject("Row" + i, r, 20, y, 1200, Prefabs.rowHeight);
            row.AddComponent<HorizontalLayoutGroup>();
            RackRow rackRow = row.AddComponent<RackRow>();
            rackRow.railObject = Prefabs.rail;
            // 40 units x 30 px = 1200, the row's width.
            rackRow.noOfRackUnits = 40;
            lm.rackRows.Add(rackRow);
        }
        // The sending module ("Sources", a FinalOutputModule) goes in the top row and the
        // receiving one ("Outputs", a FinalInputModule) in the bottom. Each cast matches the class
        // that makeFinalModule adds for that receiving flag.
        lm.finalOutputModule = (FinalOutputModule)makeFinalModule("Sources", "SRC", lm.rackRows[0].transform, false);
        lm.finalInputModule = (FinalInputModule)makeFinalModule("Outputs", "OUT", lm.rackRows[2].transform, true);
        lm.railObjPool = Ui.makeObject("Rail Pool", r, 0, 0, 0, 0);
    }

    // The fixed SRC (sending) or OUT (receiving) module: 4 rack units, 3 jacks, each with a header.
    static ModuleBase makeFinalModule(string name, string prefix, Transform row, bool receiving)
    {
        // 120 px is 4 rack units of 30.
        GameObject go = Ui.makeImage(name, row, 0, 0, 120, Prefabs.rowHeight, Ui.moduleColor).gameObject;
        ModuleInterfacingHandler handler = go.AddComponent<ModuleInterfacingHandler>();
        handler.rackUnits = 4;
        // The module can't be moved or deleted.
        handler.positionLocked = true;
        handler.deletable = false;
        ModuleBase module;
        List<GameObject> headers;
        if (receiving)
        {
            FinalInputModule input = go.AddComponent<FinalInputModule>();
            input.waveformGraphs = new List<WaveformGraph>();
            // headers refers to the module's own jackHeaders list, so the adds below fill it
            // directly.
            headers = input.jackHeaders;
            module = input;
        }
        else
        {
            FinalOutputModule output = go.AddComponent<FinalOutputModule>();
            output.waveformGraphs = new List<WaveformGraph>();
            headers = output.jackHeaders;
            module = output;
        }
        module.moduleName = name;
        // Three jacks sit at y 55, 0 and -55, with headers at x -28 and jacks at 30. Jack i
        // becomes inputs[i] when receiving, outputs[i] otherwise.
        for (int i = 0; i < 3; i++)
        {
            string jackName = prefix + " " + (i + 1);
            headers.Add(Ui.makeText(jackName + " Header", go.transform, -28, 55 - 55 * i, 56, 24, jackName).gameObject);
            SignalConnection connection = new SignalConnection { jack = Prefabs.makeJack(go.transform, jackName, 30, 55 - 55 * i) };
            if (receiving)
            {
                module.inputs.Add(connection);
            }
            else
            {
                module.outputs.Add(connection);
            }
        }
        return module;
    }

    static RectTransform makeHighlighter(string name, Transform parent)
    {
        // The highlighter is clear and inactive until used.
        Image img = Ui.makeImage(name, parent, 0, 0, 10, 10, Color.clear, false);
        img.gameObject.SetActive(false);
        return img.rectTransform;
    }

    static void makeLock(string name, Transform parent, float x, UnityAction<bool> onLocked)
    {
        // Locks share the top bar's y of 500 and 110 x 50 size.
        Toggle toggle = Ui.makeToggle(name, parent, x, 500, 110, 50, onLocked);
        toggle.gameObject.AddComponent<LockIcon>().bg = Ui.makeImage("Icon", toggle.transform, -42, 0, 14, 14, Ui.darkColor, false);
    }

    static TextMeshProUGUI makeIndicator(string name, Transform parent, float x, string text)
    {
        TextMeshProUGUI indicator = Ui.makeText(name, parent, x, 450, 280, 30, text);
        indicator.gameObject.SetActive(false);
        return indicator;
    }

    // The hot strip on the left edge and the colour drawer: OnToggle moves the drawer left by its width + 12 to show it.
    static void makeColorSelector(LevelManager lm, Transform u)
    {
        // The strip at -940 spans screen x 0..40. Being 670 high at y 85, it spans screen y
        // 290..960.
        GameObject strip = Ui.makeImage("Color Strip", u, -940, 85, 40, 670, Ui.panelColor).gameObject;
        ShowColorSelectorOnHover hover = strip.AddComponent<ShowColorSelectorOnHover>();
        // At 305, the 32 px button spans 289..321, under the strip's top at 335.
        lm.colorSelectorButton = Ui.makeButton("Cable Colour", strip.transform, 0, 305, 32, 32, null);
        lm.colorSelectorButtonOverlay = Ui.makeImage("Overlay", lm.colorSelectorButton.transform, 0, 0, 24, 24, Color.white, false);

        // The drawer's centre at -824 is screen x 136, so it spans 96..176 and lies inside the
        // graph panel made later.
        GameObject panel = Ui.makeImage("Color Selector", u, -824, 80, 80, 160, Ui.panelColor, false).gameObject;
        GridLayoutGroup grid = panel.AddComponent<GridLayoutGroup>();
        // An 80 x 160 panel with 36 px cells and 4 px spacing fits 2 columns (76) and 4 rows
        // (156), 8 cells in all.
        grid.cellSize = new Vector2(36, 36);
        grid.spacing = new Vector2(4, 4);
        ColorSelector selector = panel.AddComponent<ColorSelector>();
        selector.panel = grid;
        selector.colorButtonPrefab = Prefabs.colorButton.GetComponent<Button>();
        selector.manager = lm;
        // Random is the grid's first child. Its Outline is left enabled, unlike the swatch
        // template's.
        Ui.makeButton("Random", panel.transform, 0, 0, 36, 36, null).gameObject.AddComponent<Outline>();
        hover.colorSelector = selector;
    }

    // The hot strip on the right edge and the brief window, which lies right of x 1632 where ShowBriefOnHover keeps it open.
    static void makeBrief(LevelManager lm, Transform u)
    {
        // The strip at 940 spans screen x 1880..1920.
        ShowBriefOnHover hover = Ui.makeImage("Brief Strip", u, 940, 85, 40, 670, Ui.panelColor).gameObject.AddComponent<ShowBriefOnHover>();
        // The window at 816, 272 wide, spans screen x 1640..1912.
        GameObject go = Ui.makePanel("Brief Window", u, 816, 90, 272, 660);
        BriefWindow window = go.AddComponent<BriefWindow>();
        window.pg1 = Ui.makeObject("Brief Page 1", go.transform, 0, 0, 272, 660);
        Transform p = window.pg1.transform;
        lm.storyIntroText = Ui.makeText("Story", p, 0, 200, 250, 160, "");
        lm.puzzleBriefText = Ui.makeText("Brief Text", p, 0, 0, 250, 200, "");
        // Next and Previous sit at -290 and are 50 high, clear of the 660 px window's foot at
        // -330.
        Ui.makeButton("Next", p, 0, -290, 120, 50, window.nextPage);
        window.pg2 = Ui.makeObject("Brief Page 2", go.transform, 0, 0, 272, 660);
        p = window.pg2.transform;
        Ui.makeText("Encrypted", p, 0, 200, 250, 160, "").gameObject.AddComponent<BriefWindowEncryptedMessage>();
        lm.puzzleBriefText2 = Ui.makeText("Brief Text 2", p, 0, 0, 250, 200, "");
        Ui.makeButton("Previous", p, 0, -290, 120, 50, window.prevPage);
        // Page 2 starts hidden so page 1 shows first.
        window.pg2.SetActive(false);
        hover.brief = go;
        lm.panelButton.panel = go;
        // The whole brief window starts hidden.
        go.SetActive(false);
    }

    // The module catalog at the bottom: its items lie below y 270, where ShowModuleCatalogOnHover closes it.
    static void makeCatalog(LevelManager lm, Transform u)
    {
        // At y -410 and 260 high, the catalog spans screen y 0..260.
        GameObject go = Ui.makeImage("Catalog", u, 0, -410, 1920, 260, Ui.panelColor).gameObject;
        ModuleCatalog catalog = go.AddComponent<ModuleCatalog>();
        go.AddComponent<ShowModuleCatalogOnHover>().moduleCatalog = (RectTransform)go.transform;
        GameObject items = Ui.makeObject("Catalog Items", go.transform, 0, 10, 1880, 200);
        catalog.catalog = items.AddComponent<HorizontalLayoutGroup>();
        catalog.catalog.padding.left = 20;
        catalog.catalog.spacing = 10;
        lm.moduleCatalog = items;
        // At -118 the 16 px scrollbar spans -126..-110, just inside the catalog foot at -130.
        catalog.scrollbar = Ui.makeImage("Catalog Scrollbar", go.transform, 0, -118, 1880, 16, Ui.buttonColor).gameObject.AddComponent<Scrollbar>();
        catalog.scrollbar.onValueChanged.AddListener(catalog.onScroll);
    }

    static ClearRackWindow makeClearRack(Transform u)
    {
        GameObject go = Ui.makePanel("Clear Rack", u, 20, 80, 560, 240);
        ClearRackWindow window = go.AddComponent<ClearRackWindow>();
        Ui.makeText("Title", go.transform, 0, 70, 500, 40, "Clear the rack");
        Ui.makeButton("Delete Cables", go.transform, -180, -50, 160, 50, window.deleteAllCables);
        Ui.makeButton("Delete Modules", go.transform, 0, -50, 160, 50, window.deleteAllModules);
        Ui.makeButton("Close", go.transform, 180, -50, 160, 50, window.hideWindow);
        // The window starts hidden until Clear calls showWindow.
        go.SetActive(false);
        return window;
    }

    // Page 1: per count (modules, rack units, cables) the count, its par check, the best count and a new-record text; page 2: the outro.
    static LevelCompleteWindow makeLevelComplete(LevelManager lm, Transform u, out Button mainMenu)
    {
        GameObject go = Ui.makePanel("Level Complete", u, 20, 60, 900, 640);
        LevelCompleteWindow window = go.AddComponent<LevelCompleteWindow>();
        Transform w = go.transform;
        Ui.makeText("Title", w, 0, 280, 600, 50, "Level Complete");
        window.pg1 = Ui.makeObject("Complete Page 1", w, 0, 20, 900, 440);
        Transform p = window.pg1.transform;
        // Rows sit at y 120, 30 and -60, 90 apart. Columns are count at -250, check at -150, best
        // at 50 and new-record text at 250. Counts start at "0".
        window.modCountText = animated(Ui.makeText("Module Count", p, -250, 120, 150, 40, "0"));
        // makeCheck returns a GameObject, so its transform goes through animated, which adds the
        // component to that same object.
        window.modCountCheck = animated(makeCheck("Module Check", p, -150, 120).transform).gameObject;
        window.bestModCountText = animated(Ui.makeText("Best Module Count", p, 50, 120, 150, 40, ""));
        window.newModuleRecordText = animated(Ui.makeText("New Module Record", p, 250, 120, 200, 40, "New best!")).gameObject;
        window.ruCountText = animated(Ui.makeText("RU Count", p, -250, 30, 150, 40, "0"));
        window.ruCountCheck = animated(makeCheck("RU Check", p, -150, 30).transform).gameObject;
        window.bestRUCountText = animated(Ui.makeText("Best RU Count", p, 50, 30, 150, 40, ""));
        window.newRURecordText = animated(Ui.makeText("New RU Record", p, 250, 30, 200, 40, "New best!")).gameObject;
        window.cableCountText = animated(Ui.makeText("Cable Count", p, -250, -60, 150, 40, "0"));
        window.cableCountCheck = animated(makeCheck("Cable Check", p, -150, -60).transform).gameObject;
        window.bestCableCountText = animated(Ui.makeText("Best Cable Count", p, 50, -60, 150, 40, ""));
        window.newCableRecordText = animated(Ui.makeText("New Cable Record", p, 250, -60, 200, 40, "New best!")).gameObject;
        Ui.makeButton("Next", p, 300, -170, 160, 50, window.nextPage);
        window.pg2 = Ui.makeObject("Complete Page 2", w, 0, 20, 900, 440);
        p = window.pg2.transform;
        window.storyOutroText = Ui.makeText("Outro", p, 0, 40, 800, 300, "");
        // The window and the LevelManager share one outro text object.
        lm.storyOutroText = window.storyOutroText;
        Ui.makeButton("Previous", p, 300, -170, 160, 50, window.prevPage);
        window.pg2.SetActive(false);
        Ui.makeButton("Next Level", w, -250, -260, 200, 60, lm.loadNextScene);
        Ui.makeButton("Replay", w, 0, -260, 200, 60, lm.replayLevel);
        // The button has no action here; buildLevel wires it once the pause menu exists.
        mainMenu = Ui.makeButton("Main Menu", w, 250, -260, 200, 60, null);
        go.SetActive(false);
        return window;
    }

    /// <summary>
    /// The helper returns its argument, so it can wrap each make call inline.
    /// </summary>
    static T animated<T>(T part) where T : Component
    {
        part.gameObject.AddComponent<LevelCompleteUIAnimation>();
        return part;
    }

    static PauseMenu makePauseMenu(Transform u)
    {
        // A full-screen black layer at 60% opacity sits under the menu panels.
        GameObject go = Ui.makeImage("Pause Menu", u, 0, 0, 1920, 1080, new Color(0f, 0f, 0f, 0.6f), false).gameObject;
        PauseMenu pause = go.AddComponent<PauseMenu>();
        Transform m = go.transform;
        pause.rootMenu = makeMenuPanel("Root Menu", m, "Paused", 520, 600);
        Transform p = pause.rootMenu.transform;
        // Seven 56 px buttons step 64 px from 190 to -194, leaving 8 px gaps inside the 600 px
        // panel.
        Ui.makeButton("Resume", p, 0, 190, 360, 56, pause.hidePauseMenu);
        Ui.makeButton("Instructions", p, 0, 126, 360, 56, pause.showInstructionsMenu);
        Ui.makeButton("Settings", p, 0, 62, 360, 56, pause.showSettingsMenu);
        Ui.makeButton("Credits", p, 0, -2, 360, 56, pause.showCreditsMenu);
        Ui.makeButton("Restart", p, 0, -66, 360, 56, pause.showRestartMenu);
        Ui.makeButton("Main Menu", p, 0, -130, 360, 56, pause.showReturnToMainMenuMenu);
        Ui.makeButton("Quit", p, 0, -194, 360, 56, pause.showQuitGameMenu);

        pause.instructionsMenu = makeBackPanel("Instructions Menu", m, "Instructions", pause.showRootMenu);
        pause.creditsMenu = makeBackPanel("Credits Menu", m, "Credits", pause.showRootMenu);
        pause.settingsMenu = makeBackPanel("Settings Menu", m, "Settings", pause.showRootMenu);
        p = pause.settingsMenu.transform;
        pause.audioSettingsText = Ui.labelOf(Ui.makeButton("All Audio", p, 0, 120, 360, 60, pause.toggleAudio));
        pause.musicSettingsText = Ui.labelOf(Ui.makeButton("Music", p, 0, 50, 360, 60, pause.toggleMusic));
        pause.windowModeSettingsText = Ui.labelOf(Ui.makeButton("Mode", p, 0, -20, 360, 60, pause.toggleWindowMode));
        pause.quitGameMenu = makeConfirmPanel("Quit Menu", m, "Quit the game?", pause.quitGame, pause.showRootMenu);
        // Each confirm panel's No returns to the root menu.
        pause.returnToMainMenuMenu = makeConfirmPanel("Return Menu", m, "Return to the main menu?", pause.quitToMainMenu, pause.showRootMenu);
        pause.restartMenu = makeConfirmPanel("Restart Menu", m, "Restart the level?", pause.replayLevel, pause.showRootMenu);

        pause.instructionsMenu.SetActive(false);
        pause.creditsMenu.SetActive(false);
        pause.settingsMenu.SetActive(false);
        pause.quitGameMenu.SetActive(false);
        pause.returnToMainMenuMenu.SetActive(false);
        pause.restartMenu.SetActive(false);
        // The whole pause menu starts hidden, and the root menu is the only panel left active
        // under it.
        go.SetActive(false);
        return pause;
    }

    // Menu panels: a titled box; a Back panel adds Back at its foot; a confirm panel asks and has Yes and No.
    static GameObject makeMenuPanel(string name, Transform parent, string title, float w, float h)
    {
        GameObject panel = Ui.makePanel(name, parent, 0, 0, w, h);
        // The title sits 40 below the top edge: 260 for a 600 px panel, 110 for 300.
        Ui.makeText("Title", panel.transform, 0, h / 2 - 40, w - 40, 50, title);
        return panel;
    }

    static GameObject makeBackPanel(string name, Transform parent, string title, UnityAction back)
    {
        // The default size is 520 x 600, like the root menus.
        return makeBackPanel(name, parent, title, 520, 600, back);
    }

    static GameObject makeBackPanel(string name, Transform parent, string title, float w, float h, UnityAction back)
    {
        GameObject panel = makeMenuPanel(name, parent, title, w, h);
        // Back sits 60 above the foot: -240 for a 600 px panel, -340 for the 800 px level select.
        Ui.makeButton("Back", panel.transform, 0, -h / 2 + 60, 240, 60, back);
        return panel;
    }

    static GameObject makeConfirmPanel(string name, Transform parent, string question, UnityAction yes, UnityAction no)
    {
        // The panel is 520 x 300 with the question at 110 and Yes and No at x ±110, y -40.
        GameObject panel = makeMenuPanel(name, parent, question, 520, 300);
        Ui.makeButton("Yes", panel.transform, -110, -40, 180, 60, yes);
        Ui.makeButton("No", panel.transform, 110, -40, 180, 60, no);
        return panel;
    }

    static GameObject makeCheck(string name, Transform parent, float x, float y)
    {
        // A 30 px green square marks a met count.
        return Ui.makeImage(name, parent, x, y, 30, 30, Color.green, false).gameObject;
    }
}
