// Ui.cs: small helpers that make the plain UI objects (boxes, images, texts, buttons, toggles, canvases, audio) the scenes and prefabs are built from.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public static class Ui
{
    public static readonly Color panelColor = new Color(0.12f, 0.13f, 0.16f, 0.95f);
    /// <summary>
    /// Fill behind every button and toggle made here; their labels switch to darkColor so they read
    /// on this light grey.
    /// </summary>
    public static readonly Color buttonColor = new Color(0.75f, 0.77f, 0.8f, 1f);
    public static readonly Color moduleColor = new Color(0.55f, 0.57f, 0.6f, 1f);
    public static readonly Color darkColor = new Color(0.05f, 0.05f, 0.06f, 1f);
    /// <summary>
    /// Default colour makeText gives every text; makeButton and makeToggle override it for their
    /// labels.
    /// </summary>
    public static readonly Color textColor = new Color(0.95f, 0.95f, 0.95f, 1f);
    public static readonly Color ledColor = new Color(1f, 0.3f, 0.2f, 1f);

    // A box of w x h pixels centred at x,y from its parent's centre (the screen's centre for a canvas's child).
    public static GameObject makeObject(string name, Transform parent, float x, float y, float w, float h)
    {
        GameObject go = new GameObject(name);
        RectTransform rt = (RectTransform)go.transform;
        // A null parent leaves a root object, as makeCanvas and makeAudio need; otherwise
        // worldPositionStays false makes the localPosition below count in the parent's space.
        if (parent != null)
        {
            rt.SetParent(parent, false);
        }
        rt.localPosition = new Vector3(x, y, 0);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    /// <summary>
    /// raycast defaults to true, so an image made without it catches the pointer; this is what
    /// makes a button's or toggle's fill the clickable area.
    /// </summary>
    public static Image addImage(GameObject go, Color color, bool raycast = true)
    {
        Image img = go.AddComponent<Image>();
        img.color = color;
        img.raycastTarget = raycast;
        return img;
    }

    public static Image makeImage(string name, Transform parent, float x, float y, float w, float h, Color color, bool raycast = true)
    {
        return addImage(makeObject(name, parent, x, y, w, h), color, raycast);
    }

    // Backgrounds and decorations: drawn, never a pointer target.
    public static RawImage makeRawImage(string name, Transform parent, float x, float y, float w, float h, Color color)
    {
        RawImage img = makeObject(name, parent, x, y, w, h).AddComponent<RawImage>();
        img.color = color;
        img.raycastTarget = false;
        return img;
    }

    public static GameObject makePanel(string name, Transform parent, float x, float y, float w, float h)
    {
        // raycast false: a panel is only a backdrop and never takes pointer events itself.
        return makeImage(name, parent, x, y, w, h, panelColor, false).gameObject;
    }

    // Texts are labels: never a pointer target.
    public static TextMeshProUGUI makeText(string name, Transform parent, float x, float y, float w, float h, string text)
    {
        TextMeshProUGUI tmp = makeObject(name, parent, x, y, w, h).AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        tmp.color = textColor;
        tmp.raycastTarget = false;
        return tmp;
    }

    // A button named by its label, with the label as its first child (see labelOf).
    public static Button makeButton(string name, Transform parent, float x, float y, float w, float h, UnityAction onClick)
    {
        GameObject go = makeObject(name, parent, x, y, w, h);
        addImage(go, buttonColor);
        Button button = go.AddComponent<Button>();
        // Made before any other child so labelOf finds it at index 0; it fills the whole button,
        // and since makeText turns raycasting off, a press on the text still reaches the button's
        // image.
        makeText("Text", go.transform, 0, 0, w, h, name).color = darkColor;
        // A null onClick leaves the button with no listener; one can be added to button.onClick
        // later.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    public static TextMeshProUGUI labelOf(Component button)
    {
        // Reads child 0, so toggles from makeToggle work too; if that child has no TextMeshProUGUI
        // the result is null.
        return button.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
    }

    public static Toggle makeToggle(string name, Transform parent, float x, float y, float w, float h, UnityAction<bool> onChange)
    {
        GameObject go = makeObject(name, parent, x, y, w, h);
        addImage(go, buttonColor);
        Toggle toggle = go.AddComponent<Toggle>();
        // Set before the listener is added below, so this starting value does not invoke onChange.
        toggle.isOn = false;
        makeText("Text", go.transform, 0, 0, w, h, name).color = darkColor;
        toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }

    public static Canvas makeCanvas(string name)
    {
        // A root placed at (960,540) with size 1920x1080: half the size, 960 and 540, puts its
        // edges at 0 and 1920 across and 0 and 1080 up.
        return makeObject(name, null, 960, 540, 1920, 1080).AddComponent<Canvas>();
    }

    // The scene's AudioManager: a blank placeholder clip on every source it plays, one source in each list it indexes.
    public static AudioManager makeAudio()
    {
        // Every source below is a separate AudioSource on this one zero-sized root, so the sounds
        // can play at the same time.
        GameObject go = makeObject("Audio", null, 0, 0, 0, 0);
        AudioManager audio = go.AddComponent<AudioManager>();
        audio.signalPulse_Incorrect = makeSource(go, Program.blankClip, 1f);
        audio.signalPulse_Correct = makeSource(go, Program.blankClip, 1f);
        audio.signalPulse_Correct_Repeat = makeSource(go, Program.blankClip, 1f);
        audio.signalPulse_Correct_Repeat2 = makeSource(go, Program.blankClip, 1f);
        audio.signalPulse_Step = makeSource(go, Program.blankClip, 1f);
        audio.jack_connect = makeSource(go, Program.blankClip, 1f);
        audio.jack_disconnect = makeSource(go, Program.blankClip, 1f);
        audio.module_arrange = makeSource(go, Program.blankClip, 1f);
        audio.module_spawn = makeSource(go, Program.blankClip, 1f);
        audio.module_destroy = makeSource(go, Program.blankClip, 1f);
        audio.victory_jingle = makeSource(go, Program.blankClip, 1f);
        audio.performEvalSFX = makeSource(go, Program.blankClip, 1f);
        // The only source given Program.musicClip, and at 0.8 volume instead of 1.
        audio.BGM = makeSource(go, Program.musicClip, 0.8f);
        // buttonPresses gets two sources, switchToggles and knobDetents one each;
        // correctSignalPulses takes a clip, not a source.
        audio.buttonPresses.Add(makeSource(go, Program.blankClip, 1f));
        audio.buttonPresses.Add(makeSource(go, Program.blankClip, 1f));
        audio.switchToggles.Add(makeSource(go, Program.blankClip, 1f));
        audio.knobDetents.Add(makeSource(go, Program.blankClip, 1f));
        audio.correctSignalPulses.Add(Program.blankClip);
        return audio;
    }

    static AudioSource makeSource(GameObject go, AudioClip clip, float volume)
    {
        // A new component on every call, never reused; only clip and volume are set, and the rest
        // keep AudioSource defaults.
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        return source;
    }
}
