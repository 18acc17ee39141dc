// Prefabs.cs: the prefabs, made once a run under an inactive holder (rail, blanks, patch cable, waveform graphs, catalog item, level and colour buttons, the level-manager prefab) and one module prefab a class, registered in Resources as "Modules/<class name>".
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds the shared templates once, before any scene is registered, so scene builders and each
/// LevelManager can take them from these static fields, or, for modules, from Resources by class
/// name.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Height in pixels of a rack row and of everything placed in it. Widths go by rack units of 30
    /// px, so a 2-unit module is 60 x 200.
    /// </summary>
    public const float rowHeight = 200;

    /// <summary>
    /// These fields are set only by make and stay null until it runs, which is why Program.run
    /// calls make before it loads the first scene.
    /// </summary>
    public static GameObject rail, blank, textBlank, briefBlank, patchCable, srcGraph, outGraph;
    public static GameObject catalogItem, levelButton, colorButton;
    public static LevelManager levelManager;

    /// <summary>
    /// The parent of every template. make sets it first because each helper below parents its
    /// objects to it.
    /// </summary>
    static Transform holder;

    public static void make()
    {
        GameObject go = new GameObject("Prefabs");
        // The holder is deactivated before any child is added, so every template under it stays
        // inactive in the hierarchy from the start.
        go.SetActive(false);
        // The templates are made once a run, so they must outlive every scene load.
        Object.DontDestroyOnLoad(go);
        holder = go.transform;

        // The rail is one rack unit (30 px) wide and a full row high, and its handler is flagged
        // isRail, unlike the blanks and modules.
        rail = Ui.makeImage("Rail", holder, 0, 0, 30, rowHeight, Ui.darkColor).gameObject;
        rail.AddComponent<ModuleInterfacingHandler>().isRail = true;

        // Blanks: LevelManager sets their rack units and texts (a brief blank's text holds the level name as its first child).
        blank = makeBlank("Blank");
        textBlank = makeBlank("Text Blank");
        Ui.makeText("Text", textBlank.transform, 0, 0, 170, 180, "");
        briefBlank = makeBlank("Brief Blank");
        TextMeshProUGUI brief = Ui.makeText("Text", briefBlank.transform, 0, -15, 230, 150, "");
        // As a child of the brief text, the title moves with it: the brief at y -15 puts the title
        // at 80 from the blank's centre, 20 px under the blank's top edge at 100.
        Ui.makeText("Title", brief.transform, 0, 95, 230, 24, "");

        makePatchCable();

        // Waveform graphs: drawWaveform clears the graph's own children, so header and playback head are its siblings.
        GameObject line = Ui.makeImage("Line", holder, 0, 0, 5, 3, Color.white, false).gameObject;
        // These four line and value templates are shared: both graphs below receive the same
        // objects.
        GameObject correct = Ui.makeImage("Correct Line", holder, 0, 0, 5, 3, Color.green, false).gameObject;
        GameObject wrong = Ui.makeImage("Wrong Line", holder, 0, 0, 5, 3, Color.red, false).gameObject;
        GameObject value = Ui.makeText("Value", holder, 0, 0, 40, 16, "").gameObject;
        srcGraph = makeGraph("SRC Graph", line, correct, wrong, value);
        outGraph = makeGraph("OUT Graph", line, correct, wrong, value);

        // The 150 x 190 card stacks its parts: the name at 80, the thumbnail at 20 and the
        // description at -55, which spans -90..-20.
        catalogItem = Ui.makeImage("Catalog Item", holder, 0, 0, 150, 190, Ui.moduleColor).gameObject;
        ModuleCatalogItem item = catalogItem.AddComponent<ModuleCatalogItem>();
        item.moduleName = Ui.makeText("Name", catalogItem.transform, 0, 80, 150, 24, "");
        item.moduleImage = Ui.makeImage("Thumbnail", catalogItem.transform, 0, 20, 60, 80, Ui.darkColor, false);
        item.moduleDescrip = Ui.makeText("Description", catalogItem.transform, 0, -55, 140, 70, "");

        // The button is made with a null action because its click goes to the LevelSelectButton
        // added next.
        Button button = Ui.makeButton("Level Button", holder, 0, 0, 300, 60, null);
        LevelSelectButton lsb = button.gameObject.AddComponent<LevelSelectButton>();
        lsb.buttonText = Ui.labelOf(button);
        button.onClick.AddListener(lsb.onClick);
        levelButton = button.gameObject;

        // The 36 px swatch fits the 36 px cells of the colour drawer grid in Scenes. Its Outline
        // starts disabled.
        colorButton = Ui.makeImage("Color Button", holder, 0, 0, 36, 36, Color.white).gameObject;
        colorButton.AddComponent<Button>();
        colorButton.AddComponent<Outline>().enabled = false;

        levelManager = Ui.makeObject("Level Manager", holder, 0, 0, 0, 0).AddComponent<LevelManager>();
        // This is a copy, so changing the template's sequence leaves Program.levelSequence
        // untouched. Program.makeAssets must already have filled the list, or constructing the
        // copy from null throws.
        levelManager.levelSequence = new List<TextAsset>(Program.levelSequence);
        levelManager.debugPuzzle = Program.debugPuzzle;

        makeModules();
    }

    static GameObject makeBlank(string name)
    {
        // A blank is the same 30 x 200 as the rail, but module-coloured and counted as one rack
        // unit.
        GameObject go = Ui.makeImage(name, holder, 0, 0, 30, rowHeight, Ui.moduleColor).gameObject;
        go.AddComponent<ModuleInterfacingHandler>().rackUnits = 1;
        return go;
    }

    static void makePatchCable()
    {
        patchCable = Ui.makeObject("Patch Cable", holder, 0, 0, 0, 0);
        Transform t = patchCable.transform;
        PatchCable cable = patchCable.AddComponent<PatchCable>();
        // The line starts 0 long. The renderer added below is given both ends and a width of 6,
        // matching it.
        cable.cable = Ui.makeImage("Line", t, 0, 0, 6, 0, Color.white, false);
        cable.end1 = Ui.makeImage("End 1", t, 0, 0, 20, 20, Color.white, false).gameObject.AddComponent<PatchCableEnd>();
        cable.end2 = Ui.makeImage("End 2", t, 0, 0, 20, 20, Color.white, false).gameObject.AddComponent<PatchCableEnd>();
        // Each end points to its partner, so either end can reach the other.
        cable.end1.otherEnd = cable.end2;
        cable.end2.otherEnd = cable.end1;
        PatchCableRenderer renderer = cable.cable.gameObject.AddComponent<PatchCableRenderer>();
        renderer.start = cable.end1.gameObject;
        renderer.end = cable.end2.gameObject;
        renderer.width = 6;
        // The pulse is 16 px. Its text background sits 22 above the pulse's centre, clear of the
        // pulse's top edge at 8.
        Image pulse = Ui.makeImage("Signal Pulse", t, 0, 0, 16, 16, Color.white, false);
        cable.signalPulse = pulse.gameObject.AddComponent<PatchCableSignalPulse>();
        cable.signalPulse.textBG = Ui.makeImage("Text BG", pulse.transform, 0, 22, 44, 20, Ui.darkColor, false);
        cable.signalPulse.textObj = Ui.makeText("Value", cable.signalPulse.textBG.transform, 0, 0, 44, 20, "");
    }

    static GameObject makeGraph(string name, GameObject line, GameObject correct, GameObject wrong, GameObject value)
    {
        // The root's 260 x 90 matches the cells of the graph grid in Scenes.buildLevel. The header
        // at 35 spans 25..45 and the graph at -10 spans -40..20, filling the height.
        GameObject root = Ui.makeObject(name, holder, 0, 0, 260, 90);
        TextMeshProUGUI header = Ui.makeText("Header", root.transform, 0, 35, 260, 20, "");
        GameObject go = Ui.makeObject("Graph", root.transform, 0, -10, 260, 60);
        go.AddComponent<RawImage>().color = Ui.darkColor;
        WaveformGraph graph = go.AddComponent<WaveformGraph>();
        graph.headerText = header;
        // The head is 60 high at the graph's own y of -10, so it covers the graph's full height.
        graph.playbackHead = Ui.makeImage("Playback Head", root.transform, 0, -10, 2, 60, Color.white, false);
        graph.linePrefab = line;
        graph.correctSignalLinePrefab = correct;
        graph.wrongSignalLinePrefab = wrong;
        graph.textPrefab = value;
        return root;
    }

    // A jack: the cable's target (LevelManager finds it under the pointer), with its value shown while playing.
    public static Jack makeJack(Transform module, string name, float x, float y)
    {
        Image img = Ui.makeImage(name, module, x, y, 26, 26, Ui.darkColor);
        Jack jack = img.gameObject.AddComponent<Jack>();
        // The text sits 18 above the centre, just over the 26 px jack's top edge at 13. It is not
        // a raycast target, so it doesn't take pointer events from the jack.
        Text debug = Ui.makeObject("Debug", img.transform, 0, 18, 40, 12).AddComponent<Text>();
        debug.color = Ui.textColor;
        debug.raycastTarget = false;
        jack.debugText = debug;
        return jack;
    }

    // Modules: rackUnits x 30 px wide, a row high; jacks, knobs and indicators as each module's code indexes them.
    static void makeModules()
    {
        // Mult is 2 units (60 px). The input sits at 45 and the outputs step 40 px down to -85,
        // all inside the body's ±100 and under the title at 86.
        Mult mult = makeModule<Mult>("Mult", 2, "Copies its input to all three outputs.");
        addInput(mult, "In", 0, 45);
        addOutput(mult, "Out 1", 0, -5);
        addOutput(mult, "Out 2", 0, -45);
        addOutput(mult, "Out 3", 0, -85);

        Bias bias = makeModule<Bias>("Bias", 2, "Adds the knob's value, -100 to 100, to its input.");
        // The range is -100..100 with no detents and no float text. The Attenuverter knob turns
        // the float text on for its -1..1 range.
        addKnob(bias, 0, 50, -100, 100, 0, false);
        addInput(bias, "In", 0, -35);
        addOutput(bias, "Out", 0, -80);

        Attenuverter attenuverter = makeModule<Attenuverter>("Attenuverter", 2, "Multiplies its input by the knob's value, -1 to 1.");
        addKnob(attenuverter, 0, 50, -1, 1, 0, true);
        addInput(attenuverter, "In", 0, -35);
        addOutput(attenuverter, "Out", 0, -80);

        SimpleMixer mixer = makeModule<SimpleMixer>("Mixer", 3, "Adds its three inputs, kept within -100 to 100.");
        // Inputs are added In 1, In 2, In 3, so they land at indexes 0, 1 and 2 of inputs.
        addInput(mixer, "In 1", 0, 45);
        addInput(mixer, "In 2", 0, 5);
        addInput(mixer, "In 3", 0, -35);
        addOutput(mixer, "Out", 0, -80);

        NOT notGate = makeModule<NOT>("NOT", 2, "100 while its input is 0 or less, else 0.");
        addLed(notGate, "LED", 0, 55, 1);
        addInput(notGate, "In", 0, 0);
        addOutput(notGate, "Out", 0, -70);

        AND andGate = makeModule<AND>("AND", 2, "100 while both inputs are above 0, else 0.");
        makeLogicGate(andGate);
        OR orGate = makeModule<OR>("OR", 2, "100 while either input is above 0, else 0.");
        makeLogicGate(orGate);

        Min min = makeModule<Min>("Min", 2, "Sends the lower of its two inputs.");
        makeChooser(min);
        Max max = makeModule<Max>("Max", 2, "Sends the higher of its two inputs.");
        makeChooser(max);

        VCA vca = makeModule<VCA>("VCA", 2, "Scales its input by the CV: 0 to 100 is 0 to 1 times.");
        // This is the only LED with lerpBrightness set; addLed returns the LED so the flag can be
        // set here.
        addLed(vca, "LED", 0, 55, 1).lerpBrightness = true;
        addInput(vca, "In", 0, 15);
        addInput(vca, "CV", 0, -30);
        addOutput(vca, "Out", 0, -75);

        Clock clock = makeModule<Clock>("Clock", 2, "Sends 75 once every 1 to 8 timesteps, set by the knob.");
        // Eight detents over 1..8 gives one detent per whole value. The delay knob does the same
        // with 5 over 0..4.
        addKnob(clock, 0, 50, 1, 8, 8, false);
        addLed(clock, "LED", 0, -25, 1);
        addOutput(clock, "Out", 0, -75);

        SampleAndHold sampleAndHold = makeModule<SampleAndHold>("Sample & Hold", 3, "Takes its input while the trigger is 50 or more, and holds it.");
        // The module is 90 px wide (-45..45). The LED at -30 spans -36..-24 and the 60 px LCD at
        // 12 spans -18..42. Call order makes the LED indicator 0 and the LCD indicator 1.
        addLed(sampleAndHold, "LED", -30, 55, 1);
        addLcd(sampleAndHold, "LCD", 12, 55);
        addInput(sampleAndHold, "In", 0, 15);
        addInput(sampleAndHold, "Trigger", 0, -30);
        addOutput(sampleAndHold, "Out", 0, -75);

        // Five units make 150 px, spanning x -75..75.
        SignalDelay delay = makeModule<SignalDelay>("Delay", 5, "Delays its input by 0 to 4 timesteps, set by the knob.");
        addKnob(delay, -40, 50, 0, 4, 5, false);
        // The LCD loop runs before the LED loop, so indicators holds LCD 1..5 at indexes 0..4 and
        // LED 1..5 at 5..9. Swapping the loops changes which object each index refers to.
        for (int i = 0; i < 5; i++)
        {
            // Rows sit at y 70, 50, 30, 10 and -10, 20 px apart, each LCD 18 high.
            addLcd(delay, "LCD " + (i + 1), 28, 70 - 20 * i);
        }
        for (int i = 0; i < 5; i++)
        {
            // LED i shares LCD i's y. At x 65 it spans 59..71, inside the right edge at 75.
            addLed(delay, "LED " + (i + 1), 65, 70 - 20 * i, 1);
        }
        addInput(delay, "In", -40, -70);
        addOutput(delay, "Out", 40, -70);
    }

    /// <summary>
    /// AND and OR share this 60 px layout (-30..30). The LEDs at -20, 0 and 20 span -26..26, and
    /// the inputs take indexes 0 and 1.
    /// </summary>
    static void makeLogicGate(ModuleBase module)
    {
        addLed(module, "LED 1", -20, 55, 1);
        addLed(module, "LED 2", 0, 55, 1);
        addLed(module, "LED 3", 20, 55, 1);
        addInput(module, "In 1", 0, 15);
        addInput(module, "In 2", 0, -30);
        addOutput(module, "Out", 0, -75);
    }

    /// <summary>
    /// Min and Max use two LEDs at ±15 and otherwise the logic gates' jack positions and indexes.
    /// </summary>
    static void makeChooser(ModuleBase module)
    {
        addLed(module, "LED 1", -15, 55, 1);
        addLed(module, "LED 2", 15, 55, 1);
        addInput(module, "In 1", 0, 15);
        addInput(module, "In 2", 0, -30);
        addOutput(module, "Out", 0, -75);
    }

    static T makeModule<T>(string title, int rackUnits, string description) where T : ModuleBase
    {
        // The Resources path uses the class name, not the title: SampleAndHold registers as
        // "Modules/SampleAndHold" while its title reads "Sample & Hold".
        string className = typeof(T).Name;
        // Width is units x 30: the 3-unit Mixer is 90 px, the 5-unit Delay 150.
        GameObject go = Ui.makeImage(className, holder, 0, 0, rackUnits * 30, rowHeight, Ui.moduleColor).gameObject;
        go.AddComponent<ModuleInterfacingHandler>().rackUnits = rackUnits;
        T module = go.AddComponent<T>();
        module.moduleName = title;
        module.moduleDescription = description;
        // The 20 px title at 86 spans 76..96, under the top edge at 100.
        Ui.makeText("Title", go.transform, 0, 86, rackUnits * 30, 20, title);
        // Registration comes after the handler and module are added, so the stored object carries
        // both.
        Resources.Register("Modules/" + className, go);
        return module;
    }

    static void addInput(ModuleBase module, string name, float x, float y)
    {
        // Call order decides each jack's index in inputs, and likewise in outputs below.
        module.inputs.Add(new SignalConnection { jack = makeJack(module.transform, name, x, y) });
    }

    static void addOutput(ModuleBase module, string name, float x, float y)
    {
        module.outputs.Add(new SignalConnection { jack = makeJack(module.transform, name, x, y) });
    }

    // A knob right under the module (Knob.Start reads its parent), its min and max texts and its input field beside it.
    static void addKnob(ModuleBase module, float x, float y, float min, float max, int detents, bool showFloat)
    {
        Transform m = module.transform;
        Image img = Ui.makeImage("Knob", m, x, y, 36, 36, Ui.darkColor);
        Knob knob = img.gameObject.AddComponent<Knob>();
        knob.minVal = min;
        knob.maxVal = max;
        knob.detents = detents;
        knob.showFloatDebugText = showFloat;
        knob.doubleClickToCenter = true;
        knob.indicator = Ui.makeImage("Indicator", img.transform, 0, 10, 4, 14, Color.white, false).gameObject;
        knob.debugText = Ui.makeText("Debug", img.transform, 0, -6, 36, 14, "");
        // For the Bias knob at (0, 50), the min text goes to (-20, 24), the max text to (20, 24)
        // and the field to (0, 6), spanning -3..15, clear of the In jack at -48..-22.
        knob.minText = Ui.makeText("Min", m, x - 20, y - 26, 20, 14, "");
        knob.maxText = Ui.makeText("Max", m, x + 20, y - 26, 20, 14, "");
        GameObject field = Ui.makeImage("Value", m, x, y - 44, 52, 18, Color.white).gameObject;
        knob.inputField = field.AddComponent<TMP_InputField>();
        // A typed value reaches the knob through onInputField once editing ends.
        knob.inputField.onEndEdit.AddListener(knob.onInputField);
        // No module here gets more than one knob, so each knob sits at controls index 0.
        module.controls.Add(knob);
    }

    static LED addLed(ModuleBase module, string name, float x, float y, int minThreshold)
    {
        Image img = Ui.makeImage(name, module.transform, x, y, 12, 12, Ui.darkColor, false);
        LED led = img.gameObject.AddComponent<LED>();
        led.minThreshold = minThreshold;
        // The 18 px glow is a child of the 12 px body, so it shows as a ring around it. It starts
        // hidden.
        led.glow = Ui.makeImage("Glow", img.transform, 0, 0, 18, 18, Ui.ledColor, false).gameObject;
        led.glow.SetActive(false);
        module.indicators.Add(led);
        return led;
    }

    static void addLcd(ModuleBase module, string name, float x, float y)
    {
        Image img = Ui.makeImage(name, module.transform, x, y, 60, 18, Ui.darkColor, false);
        LCD lcd = img.gameObject.AddComponent<LCD>();
        // Four 14 px digits at -21, -7, 7 and 21 span -28..28 inside the 60 px LCD, added left to
        // right so digits[0] is the leftmost.
        for (int i = 0; i < 4; i++)
        {
            lcd.digits.Add(Ui.makeText("Digit " + (i + 1), img.transform, -21 + 14 * i, 0, 14, 18, ""));
        }
        module.indicators.Add(lcd);
    }
}
