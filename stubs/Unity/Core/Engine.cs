// Stand-in for the Unity engine: Engine, the stand-in's own entry (scenes, frames, typed commands, the loop's SynchronizationContext).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly LoopContext context = new LoopContext();
        internal static int commandDepth;
        private static GameObject hovered;

        /// <summary>Where Debug writes (default: the console's error stream); null for silence.</summary>
        public static TextWriter LogOutput { get; set; } = Console.Error;

        /// <summary>True once Application.Quit ran (the `quit` command or the game's own Quit).</summary>
        public static bool QuitRequested => Application.quitRequested;

        /// <summary>Raised by Reset after the engine's own state is cleared, for other stand-ins' static state.</summary>
        public static event Action OnReset;

        /// <summary>Adds a scene to the build list: LoadScene(name|index) runs build (its objects wake after it returns).</summary>
        public static void RegisterScene(int buildIndex, string name, Action build) => SceneManager.Register(buildIndex, name, build);

        /// <summary>A prefab asset (no lifecycle, not found, kept over scene loads); a parent makes it a child of another prefab.</summary>
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, true);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>One frame of 0.02 s: Start, FixedUpdate, Update, coroutines, async continuations, LateUpdate, destroys, scene loads.</summary>
        public static void Frame()
        {
            Install();
            PlayerLoop.RunFrame();
        }

        /// <summary>Runs frames for that much simulated time.</summary>
        private static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / PlayerLoop.Step - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>Active scene object by name; "A/B" matches by the end of its path; "NAME#2" is the second match.</summary>
        public static GameObject Find(string name)
        {
            int nth = 1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n)) { nth = n; name = name.Substring(0, hash); }
            foreach (GameObject go in PlayerLoop.SceneObjects(false))
                if ((go.name == name || (name.Contains('/') && PathOf(go).EndsWith("/" + name))) && --nth == 0) return go;
            return null;
        }

        private static string PathOf(GameObject go) => go.transform.parent == null ? "/" + go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>For tests: destroys every object, clears input, time and queued work, and points persistentDataPath at dataPath.</summary>
        public static void Reset(string dataPath)
        {
            Install();
            context.Clear();
            PlayerLoop.ResetAll();
            SceneManager.Reset();
            Input.Reset();
            hovered = null;
            commandDepth = 0;
            Application.quitRequested = false;
            Application.isBatchMode = Application.DefaultBatchMode;
            if (dataPath != null) Application.persistentDataPath = dataPath;
            PlayerPrefs.Reload();
            OnReset?.Invoke();
        }

        /// <summary>Puts the loop's SynchronizationContext on the calling thread (Engine calls, scene loads, awakening scripts).</summary>
        internal static void Install()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            context.thread = Thread.CurrentThread;
        }

        /// <summary>Before any Engine call (a host loading its first scene): the first thread that wakes scripts is the loop's.</summary>
        internal static void InstallOnce()
        {
            if (context.thread == null) Install();
        }

        // ---- typed commands ----

        /// <summary>Runs one typed command, then one frame; returns what the command printed.</summary>
        public static string Command(string line)
        {
            Install();
            PlayerLoop.Settle();   // a scene loaded at the end of the last frame has run its Starts before input reaches it, as in Unity
            var output = new StringBuilder();
            List<string> args = Split(line ?? "");
            string verb = args.Count > 0 ? args[0].ToLowerInvariant() : "";
            commandDepth++;
            try
            {
                switch (verb)
                {
                    case "": case "#": break;
                    case "click": WithObject(args, 2, output, go => Click(go, output)); break;
                    case "hover": WithObject(args, 2, output, Hover); break;
                    case "leave": Leave(); break;   // the hovered object, whatever NAME says
                    case "type": WithObject(args, 2, output, go => TypeText(go, RestAfter(line, 2), output)); break;
                    case "slide":
                        if (args.Count < 3 || !float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float v)) { output.AppendLine("usage: slide NAME VALUE"); break; }
                        WithObject(args, 3, output, go =>
                        {
                            Slider s = go.GetComponent<Slider>();
                            if (s == null) output.AppendLine($"{go.name} has no Slider");
                            else s.value = v;
                        });
                        break;
                    case "key":
                        if (args.Count < 2 || !TryKey(args[1], out KeyCode key)) { output.AppendLine("usage: key KEY (a letter, digit, return, space, tab, escape, shift, ...)"); break; }
                        Input.Press(key);
                        Frame();
                        Input.Release(key);   // the command's own frame then sees GetKeyUp
                        break;
                    case "mouse":
                        if (args.Count < 2 || !TryButton(args[1], out int button)) { output.AppendLine("usage: mouse 0|1|2 (left, right, middle)"); break; }
                        Input.Press(KeyCode.Mouse0 + button);
                        if (button == 0 && PlayerLoop.IsLive(hovered)) SendMouse(hovered, "OnMouseDown");
                        Frame();
                        Input.Release(KeyCode.Mouse0 + button);
                        if (button == 0 && PlayerLoop.IsLive(hovered)) SendMouse(hovered, "OnMouseUp", "OnMouseUpAsButton");
                        break;
                    case "drag":
                        if (args.Count < 3 || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
                            || !float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy)) { output.AppendLine("usage: drag DX DY"); break; }
                        Drag(dx, dy);
                        break;
                    case "wait":
                        if (args.Count < 2 || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float secs)) { output.AppendLine("usage: wait SECONDS"); break; }
                        Wait(secs);
                        return output.ToString();
                    case "screen": PrintScreen(output); break;
                    case "quit": Application.Quit(); return output.ToString();
                    case "help":
                        output.AppendLine("click NAME | hover NAME | leave NAME | type NAME TEXT | slide NAME VALUE | key KEY | mouse BUTTON | drag DX DY | wait SECONDS | screen | quit");
                        break;
                    default:
                        if (verb.StartsWith("#")) break;
                        output.AppendLine($"unknown command: {args[0]} (help lists them)");
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                output.AppendLine($"error: {e.Message}");
            }
            finally { commandDepth--; }
            Frame();
            return output.ToString();
        }

        private static void WithObject(List<string> args, int count, StringBuilder output, Action<GameObject> action)
        {
            if (args.Count < count) { output.AppendLine($"usage: {args[0]} NAME ..."); return; }
            GameObject go = Find(args[1]);
            if (go == null) output.AppendLine($"no active object named {args[1]}");
            else action(go);
        }

        /// <summary>Words, where "a quoted name" is one word.</summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                if (char.IsWhiteSpace(line[i])) { i++; continue; }
                if (line[i] == '"')
                {
                    int end = line.IndexOf('"', i + 1);
                    if (end < 0) end = line.Length;
                    words.Add(line.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    int start = i;
                    while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
                    words.Add(line.Substring(start, i - start));
                }
            }
            return words;
        }

        /// <summary>The raw text after the first n words (quotes around the whole text are dropped).</summary>
        private static string RestAfter(string line, int n)
        {
            int i = 0;
            for (int w = 0; w < n; w++)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i < line.Length && line[i] == '"') { int end = line.IndexOf('"', i + 1); i = end < 0 ? line.Length : end + 1; }
                else while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
            }
            string rest = line.Substring(Math.Min(i, line.Length)).Trim();
            if (rest.Length >= 2 && rest[0] == '"' && rest[rest.Length - 1] == '"') rest = rest.Substring(1, rest.Length - 2);
            return rest;
        }

        private static bool TryKey(string s, out KeyCode key)
        {
            string k = s.ToLowerInvariant();
            var aliases = new Dictionary<string, KeyCode>
            {
                ["enter"] = KeyCode.Return, ["esc"] = KeyCode.Escape, ["shift"] = KeyCode.LeftShift, ["ctrl"] = KeyCode.LeftControl,
                ["alt"] = KeyCode.LeftAlt, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow,
            };
            if (aliases.TryGetValue(k, out key)) return true;
            if (k.Length == 1 && char.IsDigit(k[0])) { key = KeyCode.Alpha0 + (k[0] - '0'); return true; }
            return !k.All(char.IsDigit) && Enum.TryParse(s, true, out key) && Enum.IsDefined(typeof(KeyCode), key);
        }

        private static bool TryButton(string s, out int button)
        {
            button = s.ToLowerInvariant() switch { "0" or "left" => 0, "1" or "right" => 1, "2" or "middle" => 2, _ => -1 };
            return button >= 0;
        }

        /// <summary>Calls the OnMouse... messages the object's enabled scripts declare; false if none does.</summary>
        private static bool SendMouse(GameObject go, params string[] messages)
        {
            bool any = false;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                foreach (string m in messages)
                    if (mb.isActiveAndEnabled && PlayerLoop.Has(mb, m)) { any = true; PlayerLoop.Send(mb, m); }
            return any;
        }

        private static T[] Handlers<T>(GameObject go) where T : class =>
            go.GetComponents<T>().Where(h => (h as Behaviour)?.isActiveAndEnabled ?? true).ToArray();

        /// <summary>An interactable Button's onClick (on the object or its nearest parent with one); plus OnMouseDown/Up/UpAsButton.</summary>
        private static void Click(GameObject go, StringBuilder output)
        {
            bool any = SendMouse(go, "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton");
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Button b = t.GetComponent<Button>();
                if (b != null && b.isActiveAndEnabled)
                {
                    if (b.IsInteractable()) b.onClick.Invoke();
                    else output.AppendLine($"{go.name} is not interactable");
                    return;
                }
            }
            if (!any) output.AppendLine($"nothing to click on {go.name}");
        }

        /// <summary>Pointer enter up the hierarchy and OnMouseEnter now; OnMouseOver every frame until leave.</summary>
        private static void Hover(GameObject go)
        {
            if (hovered != null && hovered != go) Leave();
            if (hovered == go) return;
            hovered = go;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(t.gameObject)) h.OnPointerEnter(new PointerEventData());
            SendMouse(go, "OnMouseEnter");
        }

        private static void Leave()
        {
            GameObject go = hovered;
            hovered = null;
            if (go == null) return;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(t.gameObject)) h.OnPointerExit(new PointerEventData());
            SendMouse(go, "OnMouseExit");
        }

        /// <summary>Called by the frame before Update: OnMouseOver of the hovered object.</summary>
        internal static void HoverTick()
        {
            if (hovered == null) { hovered = null; return; }
            if (PlayerLoop.IsLive(hovered)) SendMouse(hovered, "OnMouseOver");
        }

        /// <summary>Selects the field (as clicking into it does), sets its text (onValueChanged), then onEndEdit.</summary>
        private static void TypeText(GameObject go, string text, StringBuilder output)
        {
            TMP_InputField field = go.GetComponent<TMP_InputField>();
            if (field == null) { output.AppendLine($"{go.name} has no TMP_InputField"); return; }
            EventSystem.current?.SetSelectedGameObject(go);
            field.text = text;
            field.onEndEdit.Invoke(field.text);
        }

        /// <summary>Right button held for 0.5 s: down, 24 frames moving the mouse by (DX, DY) in all, then up.</summary>
        private static void Drag(float dx, float dy)
        {
            const int moves = 24;
            Input.Press(KeyCode.Mouse1);
            Frame();
            for (int i = 0; i < moves; i++)
            {
                Input.MoveMouse(new Vector2(dx / moves, dy / moves));
                Frame();
            }
            Input.Release(KeyCode.Mouse1);
        }

        /// <summary>Each active object in hierarchy order with its texts, non-white images, materials, sliders and disabled buttons.</summary>
        private static void PrintScreen(StringBuilder output)
        {
            output.AppendLine($"scene {SceneManager.GetActiveScene().name}");
            foreach (GameObject go in PlayerLoop.SceneObjects(false))
            {
                var parts = new List<string>();
                if (HiddenByCanvas(go)) continue;
                foreach (Component c in go.components)
                {
                    switch (c)
                    {
                        case TMP_Text t when t.isActiveAndEnabled && t.text != "": parts.Add($"\"{OneLine(t.text)}\""); break;
                        case TMP_InputField f when f.isActiveAndEnabled: parts.Add($"input \"{OneLine(f.text)}\""); break;
                        case Image i when i.isActiveAndEnabled && i.color != Color.white: parts.Add($"color {i.color}"); break;
                        case Renderer r when r.enabled && r.sharedMaterial != null: parts.Add($"material {r.sharedMaterial.name}"); break;
                        case Slider s when s.isActiveAndEnabled: parts.Add($"value {s.value.ToString(CultureInfo.InvariantCulture)}"); break;
                        case Button b when b.isActiveAndEnabled && !b.IsInteractable(): parts.Add("not interactable"); break;
                        case Camera cam when cam.isActiveAndEnabled: parts.Add($"position {go.transform.position}"); break;
                    }
                }
                if (parts.Count > 0) output.AppendLine($"{go.name}: {string.Join(" | ", parts)}");
            }
        }

        /// <summary>A disabled Canvas draws nothing under it.</summary>
        private static bool HiddenByCanvas(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() is Canvas c && !c.enabled) return true;
            return false;
        }

        /// <summary>One line an object: line breaks in texts show as \n.</summary>
        private static string OneLine(string text) => text.Replace("\r", "").Replace("\n", "\\n");
    }

    /// <summary>Single-threaded context of the player loop: posted continuations run in the frame after Update.</summary>
    internal sealed class LoopContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        internal Thread thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) queue.Enqueue((d, state));
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs what was queued before this call; what those post runs next frame.</summary>
        internal void Pump()
        {
            int count;
            lock (queue) count = queue.Count;
            for (int i = 0; i < count; i++)
            {
                (SendOrPostCallback callback, object state) item;
                lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                try { item.callback(item.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear()
        {
            lock (queue) queue.Clear();
        }
    }
}
