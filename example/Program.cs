/*
 * Runs the scenes without a game window. It registers the scenes with the optional picture path,
 * sets a 1080x1920 screen and loads "Menu". A background thread queues standard input lines while
 * the main thread steps frames about 30 times a second. Each pass takes at most one line once the
 * wait set by the previous command has run out, and Execute's result sets the next wait. The touch
 * commands fill heldTouches, and each frame FeedTouches compares it with lastTouches to give every
 * finger its phase.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The start: does the engine's part. Registers the scenes, runs the frame loop in real time
    /// and carries out the commands typed on standard input, one a line.
    /// Usage: Example [picture.png]  (the drawing game's 2048x2048 picture)
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// A frame budget of about 33 milliseconds.
        /// </summary>
        const float FrameSeconds = 1f / 30f;
        /// <summary>
        /// The positions held by the last touch command, kept until the next touch or release.
        /// </summary>
        static readonly List<Vector2> heldTouches = new List<Vector2>();
        /// <summary>
        /// The positions of the previous frame, replaced after every frame.
        /// </summary>
        static List<Vector2> lastTouches = new List<Vector2>();

        public static int Main(string[] args)
        {
            Scenes.Register(args.Length > 0 ? args[0] : null);
            Host.SetScreen(1080, 1920);
            SceneManager.LoadScene("Menu");
            Console.WriteLine("ready: scene NAME | run SECONDS | send OBJECT METHOD [ARG] | touch X Y [X2 Y2] | release | drop ITEM TARGET | show OBJECT | prefs | png OBJECT FILE | screen FILE | quit");

            var lines = new BlockingCollection<string>();
            // The reader calls CompleteAdding at the end of input. As a background thread it does
            // not keep the process running.
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0;
            while (true)
            {
                // While a wait runs, no command is taken but frames keep running: "run 2" lets 2
                // seconds of frames pass before the next line.
                if (clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    // IsCompleted is true only when adding is finished and the queue is empty, so
                    // every queued line runs before the program exits.
                    if (lines.IsCompleted) break;
                    if (lines.TryTake(out string line))
                    {
                        // Only "quit" returns a negative value.
                        double seconds = Execute(line.Trim());
                        if (seconds < 0) break;
                        waitUntil = clock.Elapsed.TotalSeconds + seconds;
                    }
                }
                double now = clock.Elapsed.TotalSeconds;
                // The step is the real time since the previous frame, including any time spent in
                // Execute.
                Step((float)(now - last));
                last = now;
                // Sleeps for the rest of the frame budget: a step that took 10 ms sleeps about 23
                // ms, and a step longer than the budget sleeps 0.
                Thread.Sleep(Math.Max(0, (int)((FrameSeconds - (clock.Elapsed.TotalSeconds - now)) * 1000)));
            }
            return 0;
        }

        /// <summary>Carries out one command; returns the seconds to keep running before the next, or -1 to quit.</summary>
        public static double Execute(string line)
        {
            // Repeated spaces give no empty words; a blank line or one starting with "#" runs
            // nothing and waits 0 seconds.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return 0;
            // A missing argument throws an index error inside the try and is printed as an error
            // like any other.
            try
            {
                switch (w[0])
                {
                    case "quit": return -1;
                    case "scene": SceneManager.LoadScene(w[1]); break;
                    // Invariant culture, so "0.5" always means half a second.
                    case "run": return float.Parse(w[1], CultureInfo.InvariantCulture);
                    // The words after the method are joined back with single spaces into one
                    // argument.
                    case "send": Send(Find(w[1]), w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); break;
                    case "touch":
                        heldTouches.Clear();
                        // The numbers are read in pairs and a leftover odd one is ignored: "touch
                        // 10 20 30" gives one touch at (10, 20).
                        for (int i = 1; i + 1 < w.Length; i += 2)
                            heldTouches.Add(new Vector2(Number(w[i]), Number(w[i + 1])));
                        break;
                    case "release": heldTouches.Clear(); break;
                    case "drop":
                        // The target is set as the hovered object before the drag ends, so the
                        // drop is made over it.
                        UICamera.hoveredObject = Find(w[2]);
                        Find(w[1]).GetComponent<UIDragDropItem>().OnDragEnd();
                        break;
                    case "show": Show(Find(w[1])); break;
                    case "prefs": Console.WriteLine(File.ReadAllText(PlayerPrefs.FilePath)); break;
                    case "png":
                        File.WriteAllBytes(w[2], SpriteOf(Find(w[1])).texture.EncodeToPNG());
                        Console.WriteLine("wrote " + w[2]);
                        break;
                    case "screen":
                        Texture2D screen = new Texture2D(2, 2);
                        screen.LoadImage(File.ReadAllBytes(w[1]));
                        Host.ScreenImage = screen;
                        Console.WriteLine("screen " + screen.width + "x" + screen.height);
                        break;
                    default: Console.WriteLine("unknown command: " + w[0]); break;
                }
            }
            catch (Exception e)
            {
                // Calls made through reflection wrap the script's exception in
                // TargetInvocationException; the loop unwraps it. An exception that needed no
                // unwrapping is only printed.
                Exception inner = e;
                while (inner is TargetInvocationException && inner.InnerException != null) inner = inner.InnerException;
                // A script's own error is kept as the engine keeps it.
                if (inner != e) Host.Exceptions.Add(inner);
                Console.WriteLine("error: " + inner.Message);
            }
            return 0;
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static GameObject Find(string name)
        {
            // A failed lookup becomes an ArgumentException, which Execute prints.
            GameObject go = Host.Find(name);
            if (go == null) throw new ArgumentException("no object " + name);
            return go;
        }

        /// <summary>The event messages NGUI sends to the object under the finger.</summary>
        static readonly string[] UIEvents = { "OnHover", "OnPress", "OnSelect", "OnClick", "OnDoubleClick", "OnDragStart", "OnDrag", "OnDragOver", "OnDragOut", "OnDragEnd", "OnDrop", "OnKey", "OnTooltip", "OnScroll" };

        /// <summary>
        /// What a tap reaches, and no more: on a shown object, one of NGUI's event messages to the
        /// scripts that handle it, or a method that a button the scene built there is wired to (on a
        /// slider, ARG is the value it is dragged to).
        /// </summary>
        public static void Send(GameObject go, string method, string arg)
        {
            // An object inside an inactive parent counts as hidden even when it is active itself.
            if (!go.activeInHierarchy)
            {
                Console.WriteLine("hidden: no click");
                return;
            }
            // Every component that has a method with this name and the right parameter count (0
            // without ARG, 1 with it) gets the call. "sent" is printed even when no component had
            // such a method.
            if (UIEvents.Contains(method))
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    // Only the first matching method of each component is invoked.
                    MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                    if (m != null)
                        m.Invoke(c, arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) });
                }
                Console.WriteLine("sent " + method);
                return;
            }
            // Any other method name must be wired by a ClickButton on the object itself.
            ClickButton button = go.GetComponents<ClickButton>().FirstOrDefault(b => b.Wires(method));
            if (button == null)
            {
                Console.WriteLine("not a button: " + go.name + " " + method);
                return;
            }
            UISlider slider = go.GetComponent<UISlider>();
            // The value is clamped, so "1.5" sets 1 and "-2" sets 0, before the button's method
            // runs.
            if (slider != null && arg != null)
                slider.value = Mathf.Clamp(Number(arg), 0f, 1f);
            button.Call(method);
            Console.WriteLine("sent " + method);
        }

        /// <summary>
        /// A GameObject parameter is found by name; any other type goes through ChangeType with
        /// invariant culture.
        /// </summary>
        static object Convert(string arg, Type type)
        {
            if (type == typeof(GameObject)) return Find(arg);
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>One frame: the held touches, then the engine's frame.</summary>
        public static void Step(float deltaTime)
        {
            FeedTouches();
            Host.Frame(deltaTime);
        }

        /// <summary>
        /// A finger's index is its fingerId. An index past the previous frame's count is Began, and
        /// one that moved is Moved, otherwise Stationary. Indexes present last frame but no longer
        /// held end at their last position: two fingers last frame and one now gives finger 1 an
        /// Ended touch.
        /// </summary>
        static void FeedTouches()
        {
            var touches = new List<Touch>();
            for (int i = 0; i < heldTouches.Count; i++)
            {
                bool began = i >= lastTouches.Count;
                Vector2 delta = began ? Vector2.zero : heldTouches[i] - lastTouches[i];
                touches.Add(new Touch { fingerId = i, position = heldTouches[i], deltaPosition = delta,
                    phase = began ? TouchPhase.Began : delta.magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary });
            }
            for (int i = heldTouches.Count; i < lastTouches.Count; i++)
                touches.Add(new Touch { fingerId = i, position = lastTouches[i], phase = TouchPhase.Ended });
            Host.SetTouches(touches.ToArray());
            // The mouse follows the first finger, stays where it was released, and its button
            // counts as down only while a touch is held.
            Vector2 mouse = heldTouches.Count > 0 ? heldTouches[0] : lastTouches.Count > 0 ? lastTouches[0] : Vector2.zero;
            Host.SetMouse(mouse, heldTouches.Count > 0);
            // A copy, so that later commands changing heldTouches do not alter the previous
            // frame's record.
            lastTouches = new List<Vector2>(heldTouches);
        }

        static Sprite SpriteOf(GameObject go)
        {
            // A SpriteRenderer is used first, then a UI2DSprite.
            SpriteRenderer r = go.GetComponent<SpriteRenderer>();
            if (r != null) return r.sprite;
            return go.GetComponent<UI2DSprite>().sprite2D;
        }

        /// <summary>Prints the object's active state, the texts under it and its scripts' public fields.</summary>
        public static void Show(GameObject go)
        {
            // "inactive" reflects the object's own flag, while "(hidden)" means it is inactive in
            // the hierarchy.
            Console.WriteLine(go.name + (go.activeSelf ? " active" : " inactive") + (go.activeInHierarchy ? "" : " (hidden)"));
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is Transform) continue;
                // Public instance fields are listed for types from the assembly that declares
                // LockItem, and all of them for UIWidget and TextMesh components.
                var fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                    .Where(f => f.DeclaringType.Assembly == typeof(LockItem).Assembly || c is UIWidget || c is TextMesh)
                    .Select(f => f.Name + "=" + Text(f.GetValue(c)));
                Console.WriteLine("  " + c.GetType().Name + " " + string.Join(" ", fields));
            }
            foreach (UILabel label in go.GetComponentsInChildren<UILabel>(true))
                Console.WriteLine("  label " + label.name + ": " + label.text + (label.gameObject.activeInHierarchy ? "" : " (hidden)"));
            foreach (TextMesh text in go.GetComponentsInChildren<TextMesh>(true))
                if (text.gameObject != go) Console.WriteLine("  text " + text.name + ": " + text.text);
        }

        static string Text(object value)
        {
            // A Unity object prints its name, or "null" when it is missing or destroyed, since
            // Unity's bool conversion is false then.
            if (value is UnityEngine.Object o) return o ? o.name : "null";
            if (value is string s) return "\"" + s + "\"";
            // A collection prints only its element count, such as "[1024]" for the tiles array.
            if (value is System.Collections.ICollection c && !(value is string)) return "[" + c.Count + "]";
            return value == null ? "null" : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
