// A plain stand-in for the Unity engine (not Unity): time, input, log, application, saved
// settings, display, resources, assets, silent audio and scene management.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    public abstract class PropertyAttribute : Attribute { }

    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The limits are thrown away, where Unity keeps them in the attribute's min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public sealed class TextAreaAttribute : PropertyAttribute
    {
        /// <summary>
        /// The line counts are thrown away, where Unity keeps them in the attribute's fields.
        /// </summary>
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 1/60 s each frame, where Unity reports the measured time of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Return, Escape, Space, F8, F9, F10, F11 }

    public static class Input
    {
        internal static Vector3 pointer;
        internal static bool[] held = new bool[3], pressed = new bool[3], released = new bool[3];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static float scroll;

        public static Vector3 mousePosition { get { return pointer; } }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return pressed[button]; }
        public static bool GetMouseButtonUp(int button) { return released[button]; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        internal static void reset()
        {
            pointer = Vector3.zero;
            held = new bool[3];
            endFrame();
        }

        internal static void endFrame()
        {
            pressed = new bool[3];
            released = new bool[3];
            keys.Clear();
            scroll = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        /// <summary>
        /// Always true, where Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static void Quit() { EngineLoop.quitting = true; }
    }

    // Ints kept in a plain text file, one "key<TAB>value" a line.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values = new Dictionary<string, int>();

        static string path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; } }

        internal static void load()
        {
            values = new Dictionary<string, int>();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int tab = line.LastIndexOf('\t');
                if (tab > 0 && int.TryParse(line.Substring(tab + 1), out int v)) values[line.Substring(0, tab)] = v;
            }
        }

        static void save()
        {
            var lines = new List<string>();
            foreach (var pair in values) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(path, lines);
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out int v) ? v : defaultValue; }
        /// <summary>
        /// Each change is written to the file at once, while Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { values[key] = value; save(); }
        public static void DeleteKey(string key) { if (values.Remove(key)) save(); }
    }

    public enum FullScreenMode { FullScreenWindow, Windowed, ExclusiveFullScreen }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString() { return width + " x " + height; }
    }

    // The display stand-in: three reported sizes, starting at 1920x1080 full-screen.
    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static Resolution currentResolution { get; private set; }

        public static Resolution[] resolutions
        {
            get { return new[] { size(960, 540), size(1280, 720), size(1920, 1080) }; }
        }

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
            currentResolution = size(w, h);
            fullScreenMode = mode;
        }

        internal static void reset() { SetResolution(1920, 1080, FullScreenMode.FullScreenWindow); }

        static Resolution size(int w, int h) { return new Resolution { width = w, height = h }; }
    }

    // A registry of assets that the start fills, read by path.
    public static class Resources
    {
        internal static List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        public static void Register(string path, Object asset) { assets.Add(new KeyValuePair<string, Object>(path, asset)); }

        public static Object Load(string path)
        {
            foreach (var pair in assets) if (pair.Key == path) return pair.Value;
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object[] LoadAll(string path)
        {
            var found = new List<Object>();
            // Only keys under "path/" match, so an asset registered at exactly the given path is
            // left out, and an empty path matches only keys starting with "/"; Unity's LoadAll
            // with an empty path loads everything under Resources.
            foreach (var pair in assets) if (pair.Key.StartsWith(path + "/")) found.Add(pair.Value);
            return found.ToArray();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }

        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { m_Name = name, length = (float)lengthSamples / frequency };
        }
    }

    // Silent: keeps only what a caller can read back (playing, time, volume).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        bool playing;
        float startedAt, offset;

        public bool isPlaying { get { return playing && clip != null && time < clip.length; } }

        public float time
        {
            get { return playing ? offset + Time.time - startedAt : offset; }
            set { offset = value; startedAt = Time.time; }
        }

        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; offset = 0; }
        /// <summary>
        /// Does nothing and leaves isPlaying unchanged, where Unity plays the clip alongside the
        /// current one.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Always 1 and read-only, where Unity's Canvas lets the scale factor be set, for example
        /// by a CanvasScaler.
        /// </summary>
        public float scaleFactor { get { return 1f; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    // Scenes are builder methods registered by build index; a load takes effect at the end of the frame.
    public static class SceneManager
    {
        internal static Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static int active = -1;
        internal static int pending = -1;

        public static void RegisterScene(int buildIndex, Action builder) { builders[buildIndex] = builder; }
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }
        public static Scene GetActiveScene() { return new Scene { buildIndex = active }; }
        public static int sceneCountInBuildSettings { get { return builders.Count; } }
    }
}
