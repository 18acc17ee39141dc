// A plain stand-in for the Unity engine (not Unity): the player loop. It keeps the hierarchy,
// sends the lifecycle messages, runs the pointer events, lays out, destroys and loads scenes, and
// reads the device commands (one a line) that stand in for the mouse, keyboard and screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> persistent = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static bool loading;
        internal static bool quitting;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // Forgets every object, scene, resource and input, and reloads PlayerPrefs from its file.
        public static void Reset()
        {
            roots = new List<GameObject>();
            persistent = new List<GameObject>();
            destroyQueue.Clear();
            loading = quitting = false;
            SceneManager.builders.Clear();
            SceneManager.active = SceneManager.pending = -1;
            Resources.assets.Clear();
            Input.reset();
            Time.time = 0;
            Screen.reset();
            AudioListener.volume = 1f;
            Random.rng = new System.Random();
            PlayerPrefs.load();
            Pointer.reset();
        }

        // Runs the device commands until the end of input or Application.Quit().
        public static void Run(TextReader commands)
        {
            loadPendingScene();
            string line;
            while (!quitting && (line = commands.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                try
                {
                    command(line);
                }
                catch (ArgumentException e)
                {
                    Console.Error.WriteLine("bad command '" + line + "': " + e.Message);
                }
            }
        }

        static void command(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "move":
                    Input.pointer = point(rest);
                    frame();
                    break;
                case "down":
                case "up":
                    int button = rest.Length > 0 ? int.Parse(rest) : 0;
                    Input.held[button] = verb == "down";
                    (verb == "down" ? Input.pressed : Input.released)[button] = true;
                    frame();
                    break;
                case "click":
                    if (rest.Length > 0) Input.pointer = point(rest);
                    Input.held[0] = Input.pressed[0] = true;
                    frame();
                    Input.held[0] = false;
                    Input.released[0] = true;
                    frame();
                    break;
                case "scroll":
                    Input.scroll = number(rest);
                    frame();
                    break;
                case "key":
                    Input.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    frame();
                    break;
                case "type":
                    if (TMP_InputField.focused) TMP_InputField.focused.submit(rest);
                    else Console.Error.WriteLine("no input field is focused");
                    frame();
                    break;
                case "wait":
                    int frames = Mathf.RoundToInt(number(rest) * 60);
                    for (int i = 0; i < frames && !quitting; i++) frame();
                    break;
                case "show":
                    show(rest);
                    break;
                default:
                    throw new ArgumentException("unknown command");
            }
        }

        static float number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        static Vector3 point(string rest)
        {
            string[] parts = rest.Split(' ');
            if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                return new Vector3(x, y, 0);
            }
            GameObject target = Find(rest);
            if (target == null) throw new ArgumentException("no active object named '" + rest + "'");
            return target.transform.position;
        }

        // One frame: Start, pointer events, Update, layout, then destruction and a pending scene load.
        static void frame()
        {
            runStarts();
            Pointer.process();
            runStarts();
            // Only Update is sent each frame here; Unity also sends FixedUpdate and LateUpdate,
            // which no behaviour gets from this loop.
            foreach (Behaviour b in behaviours())
            {
                if (b.started && b.live && b.enabled && !b.destroyed) send(b, "Update");
            }
            layout();
            flushDestroyed();
            Input.endFrame();
            Time.time += Time.deltaTime;
            loadPendingScene();
        }

        static void runStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (Behaviour b in behaviours())
                {
                    if (b.started || !b.live || !b.enabled || b.destroyed) continue;
                    b.started = true;
                    again = true;
                    send(b, "Start");
                }
            }
        }

        static List<Behaviour> behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in activeObjects())
            {
                foreach (Component c in go.components) if (c is MonoBehaviour b) list.Add(b);
            }
            return list;
        }

        static void loadPendingScene()
        {
            if (SceneManager.pending < 0 || quitting) return;
            int index = SceneManager.pending;
            SceneManager.pending = -1;
            foreach (GameObject go in roots.ToArray()) destroyNow(go);
            roots.Clear();
            SceneManager.active = index;
            loading = true;
            try
            {
                SceneManager.builders[index]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in roots.ToArray()) if (go.activeInHierarchy) wake(go);
            layout();
        }

        // The hierarchy in order, active objects only: later ones draw on top.
        internal static List<GameObject> activeObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in roots) addActive(go, list);
            foreach (GameObject go in persistent) addActive(go, list);
            return list;
        }

        static void addActive(GameObject go, List<GameObject> list)
        {
            if (!go.activeSelf || go.destroyed) return;
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray()) addActive(child.gameObject, list);
        }

        internal static List<GameObject> rootList(GameObject go)
        {
            return persistent.Contains(go) ? persistent : roots;
        }

        // Awake the first time a behaviour is active in the hierarchy, then OnEnable while enabled.
        internal static void wake(GameObject root)
        {
            if (loading) return;
            var subtree = new List<GameObject>();
            addActive(root, subtree);
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.destroyed || !go.activeInHierarchy) continue;
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        send(b, "Awake");
                    }
                    if (b.enabled && !b.live && go.activeInHierarchy)
                    {
                        b.live = true;
                        send(b, "OnEnable");
                    }
                }
            }
        }

        internal static void activityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) wake(go);
            else if (wasActive && !now) sleep(go);
        }

        static void sleep(GameObject go)
        {
            // Deactivation only clears live and sends no OnDisable, whereas Unity calls OnDisable
            // on each enabled behaviour whose object becomes inactive.
            foreach (Component c in go.components) if (c is Behaviour b) b.live = false;
            foreach (Transform child in go.transform.children) sleep(child.gameObject);
        }

        internal static void send(Behaviour b, string message)
        {
            MethodInfo method = find(b.GetType(), message);
            if (method == null) return;
            try
            {
                // The returned value is discarded, so a Start or other message written as an
                // IEnumerator only builds its iterator and none of its body runs; Unity would run
                // such a Start as a coroutine.
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                logException(e.InnerException);
            }
        }

        internal static void logException(Exception e)
        {
            Console.Error.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // A message is found by name on the class or the nearest base class that declares it.
        static MethodInfo find(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            return messages[(type, message)] = found;
        }

        static void layout()
        {
            foreach (GameObject go in activeObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is LayoutGroup group && group.enabled) group.arrange();
                }
            }
        }

        static void flushDestroyed()
        {
            Object[] queued = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in queued) destroyNow(o);
        }

        internal static void destroyNow(Object obj)
        {
            // Neither a destroyed object nor a destroyed component gets OnDisable or OnDestroy
            // here; Unity calls them on the behaviours of an active object it destroys.
            if (!Object.alive(obj)) return;
            if (obj is GameObject go)
            {
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.children.Remove(t);
                else rootList(go).Remove(go);
                markDestroyed(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void markDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) markDestroyed(child.gameObject);
        }

        static string path(GameObject go)
        {
            Transform p = go.transform.parent;
            return p == null ? go.name : path(p.gameObject) + "/" + go.name;
        }

        // The active object that a command's NAME names: by name or by the end of its path.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in activeObjects())
            {
                if (go.name == name) return go;
            }
            foreach (GameObject go in activeObjects())
            {
                string p = path(go);
                if (p == name || p.EndsWith("/" + name)) return go;
            }
            return null;
        }

        // The renderer's stand-in: one line an active object, with centre, size, colour and text.
        static void show(string name)
        {
            List<GameObject> list = activeObjects();
            if (name.Length > 0)
            {
                GameObject top = Find(name);
                if (top == null)
                {
                    Console.Error.WriteLine("no active object named '" + name + "'");
                    return;
                }
                list = new List<GameObject>();
                addActive(top, list);
            }
            foreach (GameObject go in list)
            {
                var rt = (RectTransform)go.transform;
                Vector3 p = rt.position;
                string line = path(go) + " (" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ") "
                    + Mathf.RoundToInt(rt.sizeDelta.x) + "x" + Mathf.RoundToInt(rt.sizeDelta.y);
                Graphic g = go.GetComponent<Graphic>();
                if (g != null && g.enabled) line += " " + g.color.hex();
                string text = g is Text t ? t.text : g is TMP_Text tmp ? tmp.text : go.GetComponent<TMP_InputField>()?.text;
                if (text != null) line += " \"" + text.Replace("\n", "\\n") + "\"";
                Console.WriteLine(line);
            }
        }
    }
}
