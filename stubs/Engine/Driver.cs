// Stand-in for the phone: runs the frames and plays the touch screen, GPS, compass and gyroscope,
// one command a line (wait, frames, click, type, tap, drag, location, heading, gyro, show).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EngineStub
{
    public static class Driver
    {
        static string _root;

        /// <summary>The Resources folder (the one holding Scenes/): by default the first found walking up from
        /// the current directory, then from the program's folder.</summary>
        public static string ResourcesRoot
        {
            get
            {
                if (_root != null) return _root;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "Resources", "Scenes"))) return _root = Path.Combine(d.FullName, "Resources");
                return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
            set { _root = value; }
        }

        /// <summary>Resets the world (every object, DontDestroyOnLoad ones too; queues; time 0) and loads the
        /// scene as the game does (LoadSceneAsync, activation allowed); returns once its Starts have run.</summary>
        public static void Boot(string scene)
        {
            World.Reset();
            AsyncOperation op = SceneManager.LoadSceneAsync(scene);
            while (!op.isDone) World.Frame();
            World.Frame();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) World.Frame(); }
        public static void Wait(float seconds) { Frames((int)Math.Round(seconds / Loop.Step)); }

        /// <summary>PATH from a scene root ("MainUI/BallBtn"); an active match first.</summary>
        static GameObject Get(string path)
        {
            Transform t = World.FindPath(path.Trim().TrimStart('/'));
            if (t == null) throw new ArgumentException("no object " + path);
            return t.gameObject;
        }

        /// <summary>A Button's onClick (active and interactable), else a Toggle's flip; then one frame.</summary>
        public static void Click(string path)
        {
            GameObject g = Get(path);
            Button b = g.GetComponent<Button>();
            Toggle tg = g.GetComponent<Toggle>();
            Selectable s = b != null ? b : (Selectable)tg;
            if (!g.activeInHierarchy || (s != null && (!s.interactable || !s.enabled))) Print("click ignored: " + path + " is inactive or not interactable");
            else if (s == null) Print("nothing to click on " + path);
            else
            {
                EventSystem.current.pointerOverUI = true;
                try { if (b != null) b.onClick.Invoke(); else tg.isOn = !tg.isOn; }
                catch (Exception ex) { World.Fail(ex); }
                EventSystem.current.pointerOverUI = false;
            }
            Frames(1);
        }

        /// <summary>InputField.text = text; then one frame.</summary>
        public static void Type(string path, string text)
        {
            InputField f = Get(path).GetComponent<InputField>();
            if (f == null) throw new ArgumentException("no InputField on " + path);
            f.text = text;
            Frames(1);
        }

        /// <summary>A one-finger tap on a world object: its screen point (Camera.main) as Input.mousePosition,
        /// one touch (Ended, tapCount 1) for one frame.</summary>
        public static void Tap(string path)
        {
            GameObject g = Get(path);
            Camera cam = Camera.main;
            if (cam == null) throw new InvalidOperationException("no main camera");
            Vector3 sp = cam.WorldToScreenPoint(g.transform.position);
            Input.mousePosition = sp;
            Input.touchList = new[] { new Touch { phase = TouchPhase.Ended, tapCount = 1, position = sp } };
            Frames(1);
            Input.touchList = new Touch[0];
        }

        /// <summary>Pointer down on the element, a drag by (dx, dy) screen pixels over 5 frames, pointer up.
        /// The element's screen point: for the UI layer (or without a main camera) the screen's centre plus
        /// its position's x, y; else Camera.main.WorldToScreenPoint.</summary>
        public static void Drag(string path, float dx, float dy)
        {
            const int steps = 5;
            GameObject g = Get(path);
            Vector3 wp = g.transform.position;
            Camera cam = Camera.main;
            Vector2 p = g.layer == 5 || cam == null ? new Vector2(Screen.width / 2f + wp.x, Screen.height / 2f + wp.y) : (Vector2)cam.WorldToScreenPoint(wp);
            PointerEventData ev = new PointerEventData(EventSystem.current) { position = p, pressPosition = p };
            EventSystem.current.pointerOverUI = true;
            Input.mousePosition = p;
            Input.held = true;
            Input.downFrame = Time.frameCount + 1;
            Send<IPointerDownHandler>(g, h => h.OnPointerDown(ev));
            Frames(1);
            Send<IBeginDragHandler>(g, h => h.OnBeginDrag(ev));
            Vector2 step = new Vector2(dx / steps, dy / steps);
            for (int i = 0; i < steps; i++)
            {
                ev.position += step;
                ev.delta = step;
                Input.mousePosition = ev.position;
                Send<IDragHandler>(g, h => h.OnDrag(ev));
                Frames(1);
            }
            ev.delta = Vector2.zero;
            Input.held = false;
            Input.upFrame = Time.frameCount + 1;
            Send<IPointerUpHandler>(g, h => h.OnPointerUp(ev));
            Send<IEndDragHandler>(g, h => h.OnEndDrag(ev));
            Frames(1);
            EventSystem.current.pointerOverUI = false;
        }

        /// <summary>Like Unity's event system: the handlers on the nearest object, from g upwards, that has one.</summary>
        static void Send<T>(GameObject g, Action<T> call)
        {
            for (Transform t = g.transform; t != null; t = t.parentT)
            {
                T[] hs = t.go.GetComponents<T>();
                if (hs.Length == 0) continue;
                foreach (T h in hs)
                    try { call(h); } catch (Exception ex) { World.Fail(ex); }
                return;
            }
        }

        public static void Location(double lat, double lon)
        {
            LocationService l = Input.location;
            l.lastData = new LocationInfo { latitude = (float)lat, longitude = (float)lon };
            l.hasFix = true;
            if (l.status == LocationServiceStatus.Initializing) l.status = LocationServiceStatus.Running;
            Frames(1);
        }

        public static void Heading(float deg)
        {
            Input.compass.trueHeading = Input.compass.magneticHeading = deg;
            Frames(1);
        }

        public static void Gyro(float x, float y, float z)
        {
            Input.gyro.attitude = Quaternion.Euler(x, y, z);
            Frames(1);
        }

        /// <summary>The active tree: one object a line, indented by depth, a Text's text in quotes after its name.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject r in World.Roots.ToArray()) Dump(r, 0, sb);
            return sb.ToString();
        }
        static void Dump(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(g.name);
            Text t = g.GetComponent<Text>();
            if (t != null) sb.Append(" \"").Append((t.text ?? "").Replace("\n", "\\n")).Append('"');
            sb.Append('\n');
            foreach (Transform c in g.transform.children.ToArray()) Dump(c.go, depth + 1, sb);
        }

        static List<string> _out;
        static void Print(string s)
        {
            Console.WriteLine(s);
            if (_out != null) _out.Add(s);
        }

        /// <summary>Runs one command line; returns what it printed (log lines included).</summary>
        public static string Run(string line)
        {
            List<string> outer = _out;
            _out = new List<string>();
            int before = Log.Lines.Count;
            try { Exec(Split(line)); }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is InvalidOperationException || ex is IndexOutOfRangeException)
            {
                Print("error: " + ex.Message);
            }
            List<string> lines;
            lock (Log.Lines) lines = Log.Lines.GetRange(before, Log.Lines.Count - before);
            lines.AddRange(_out);
            _out = outer;
            return string.Join("\n", lines);
        }

        /// <summary>Runs each line until the end of input (or "quit"); blank lines and "#" comments are skipped.</summary>
        public static void RunLoop(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit" || line == "exit") return;
                if (line.Length > 0 && !line.StartsWith("#")) Run(line);
            }
        }

        static void Exec(string[] a)
        {
            if (a.Length == 0) return;
            switch (a[0])
            {
                case "wait": Wait(F(a[1])); break;
                case "frames": Frames(int.Parse(a[1], CultureInfo.InvariantCulture)); break;
                case "click": Click(a[1]); break;
                case "type": Type(a[1], string.Join(" ", a, 2, a.Length - 2)); break;
                case "tap": Tap(a[1]); break;
                case "drag": Drag(a[1], F(a[2]), F(a[3])); break;
                case "location": Location(double.Parse(a[1], CultureInfo.InvariantCulture), double.Parse(a[2], CultureInfo.InvariantCulture)); break;
                case "heading": Heading(F(a[1])); break;
                case "gyro": Gyro(F(a[1]), F(a[2]), F(a[3])); break;
                case "show": Print(Show().TrimEnd('\n')); break;
                default: Print("unknown command: " + a[0]); break;
            }
        }
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Words split on spaces; "double quotes" keep a word with spaces ("/Main Camera").</summary>
        static string[] Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder w = null;
            bool quoted = false;
            foreach (char ch in line.Trim())
            {
                if (ch == '"') { quoted = !quoted; w = w ?? new StringBuilder(); continue; }
                if (char.IsWhiteSpace(ch) && !quoted) { if (w != null) words.Add(w.ToString()); w = null; continue; }
                (w = w ?? new StringBuilder()).Append(ch);
            }
            if (w != null) words.Add(w.ToString());
            return words.ToArray();
        }
    }
}
