// Stand-in for Unity's scene and player loop: the scene roots, the messages sent by reflection, coroutines,
// Invoke, Destroy, Instantiate, the frame, SceneManager/AsyncOperation and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using EngineStub;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

namespace EngineStub
{
    internal static class World
    {
        internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at; }

        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, float>> Destroys = new List<KeyValuePair<Object, float>>();
        internal static AsyncOperation SceneOp;
        internal static string PendingScene;
        internal static bool EndPhase;
        static double _time, _real;

        // ---- messages ----
        static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();

        /// <summary>An instance method by name and parameter count, private ones and base classes' too.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            string key = type.FullName + "|" + name + "|" + argc;
            MethodInfo m;
            if (Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length == argc && !c.ContainsGenericParameters) { m = c; break; }
            Methods[key] = m;
            return m;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception ex) { Fail(ex); return null; }
        }

        /// <summary>Sends a message; an IEnumerator Start runs as a coroutine.</summary>
        internal static void Send(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message, 0);
            if (m == null) return;
            IEnumerator e = Call(c, m, null) as IEnumerator;
            if (e != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, e, message);
        }

        /// <summary>Like Unity's console: the exception is logged and the frame goes on.</summary>
        internal static void Fail(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            MethodBase at = ex.TargetSite;
            Log.Write("Exception: " + ex.GetType().Name + ": " + ex.Message + (at == null ? "" : " (at " + at.DeclaringType?.Name + "." + at.Name + ")"));
            Console.Error.WriteLine(ex);
        }

        // ---- the tree ----
        internal static Component NewComponent(GameObject g, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.comps.Add(c);
            return c;
        }

        /// <summary>Puts a tree built out of the scene into it, and wakes what is active.</summary>
        internal static void Place(GameObject g)
        {
            Mark(g);
            if (g.transform.parentT == null && !Roots.Contains(g)) Roots.Add(g);
            if (g.activeInHierarchy) Activate(g);
        }
        static void Mark(GameObject g) { g.inScene = true; foreach (Transform t in g.transform.children) Mark(t.go); }

        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            Behaviour b = c as Behaviour;
            if (b == null || !b.on || b.enabledCalled || c.destroyed || !c.go.activeInHierarchy) return;
            b.enabledCalled = true;
            Send(b, "OnEnable");
            MonoBehaviour m = b as MonoBehaviour;
            if (m != null && !m.started) PendingStart.Add(m);
        }

        /// <summary>g has just become active in the hierarchy: Awake / OnEnable down the tree.</summary>
        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (!g.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (Transform t in g.transform.children.ToArray()) if (t.go.activeInHierarchy) Activate(t.go);
        }

        /// <summary>g has just become inactive in the hierarchy: OnDisable down the tree; its coroutines stop.</summary>
        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) Disable(c as Behaviour);
            StopCoroutines(c => c.owner.go == g);
            foreach (Transform t in g.transform.children.ToArray()) if (t.go.active) Deactivate(t.go);
        }
        static void Disable(Behaviour b)
        {
            if (b == null || !b.enabledCalled) return;
            b.enabledCalled = false;
            Send(b, "OnDisable");
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.on == value) return;
            b.on = value;
            if (!b.go.activeInHierarchy || !b.awoken) return;
            if (value) Wake(b); else Disable(b);
        }

        internal static Transform FindPath(string path)
        {
            string[] p = path.Split(new[] { '/' }, 2);
            Transform found = null;
            foreach (GameObject r in Roots.ToArray())
            {
                if (r.name != p[0]) continue;
                Transform t = p.Length > 1 ? r.transform.Find(p[1]) : r.transform;
                if (t == null) continue;
                if (t.go.activeInHierarchy) return t;
                if (found == null) found = t;
            }
            return found;
        }

        /// <summary>Every active object of the scene, depth first.</summary>
        internal static List<GameObject> All()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject r in Roots.ToArray()) AddActive(r, l);
            return l;
        }
        static void AddActive(GameObject g, List<GameObject> l)
        {
            if (!g.activeInHierarchy) return;
            l.Add(g);
            foreach (Transform t in g.transform.children) AddActive(t.go, l);
        }

        // ---- Instantiate / Destroy ----
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return (T)original.CloneAsset();
            Dictionary<object, object> map;
            GameObject copy = Copier.Copy(src, out map);
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.transform.Attach(parent, false);
            if (parent == null || parent.go.inScene) Place(copy);
            return (T)map[original];
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            GameObject g = o as GameObject;
            Component c = o as Component;
            if (g != null)
            {
                if (g.activeInHierarchy) Deactivate(g);
                Kill(g);
                g.transform.Attach(null, false);
                Roots.Remove(g);
            }
            else if (c != null)
            {
                // Asked to destroy a Transform, this stub destroys the whole GameObject, whereas
                // Unity refuses to destroy a Transform component and only logs an error.
                if (c is Transform) { DestroyNow(c.go); return; }
                Disable(c as Behaviour);
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
            {
                if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            foreach (Transform t in g.transform.children.ToArray()) Kill(t.go);
            g.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e, string name)
        {
            if (e == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, name = name };
            c.stack.Push(e);
            Coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in Coroutines) if (which(c)) c.done = true;
        }

        static void RunCoroutines(bool endPhase)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.Ready(endPhase)) c.Step();
            }
            Coroutines.RemoveAll(c => c.done);
        }

        // ---- the frame ----
        /// <summary>Every active and started behaviour of the scene, depth first.</summary>
        static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> l = new List<MonoBehaviour>();
            foreach (GameObject g in All())
                foreach (Component c in g.comps)
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m != null && m.on && m.started) l.Add(m);
                }
            return l;
        }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour m in Running()) if (!m.destroyed && m.isActiveAndEnabled) Send(m, message);
        }

        internal static void Frame()
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            while (Loop.Busy && sw.Elapsed.TotalSeconds < 10) Thread.Sleep(1);

            float dt = Loop.Step * Time.timeScale;
            _time += dt;
            // Both clocks move by the fixed step Loop.Step each frame, so realtimeSinceStartup
            // follows simulated frames, unlike Unity, where it reads the real clock.
            _real += Loop.Step;
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time = (float)_time;
            Time.realtimeSinceStartup = (float)_real;

            Loop.RunQueued();
            while (PendingStart.Count > 0)
            {
                MonoBehaviour[] starts = PendingStart.ToArray();
                PendingStart.Clear();
                foreach (MonoBehaviour m in starts)
                {
                    if (m.started || m.destroyed || !m.isActiveAndEnabled) continue;
                    m.started = true;
                    Send(m, "Start");
                }
            }
            // FixedUpdate is sent exactly once a frame, right before Update, and no LateUpdate is
            // sent at all; Unity runs FixedUpdate zero or more times a frame on its own fixed
            // timestep and sends LateUpdate after Update.
            SendAll("FixedUpdate");
            SendAll("Update");
            RunCoroutines(false);
            foreach (Invocation i in Invokes.ToArray())
            {
                if (!Invokes.Contains(i) || Time.time < i.at - 1e-4f) continue;
                Invokes.Remove(i);
                if (!i.owner) continue;
                MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
                if (m != null) Call(i.owner, m, null);
            }
            try { Loop.RunTweens(dt); } catch (Exception ex) { Fail(ex); }
            SceneStep();
            EndPhase = true;
            RunCoroutines(true);
            EndPhase = false;
            for (bool any = true; any;)
            {
                any = false;
                foreach (KeyValuePair<Object, float> d in Destroys.ToArray())
                {
                    if (d.Value > Time.time + 1e-4f) continue;
                    Destroys.Remove(d);
                    DestroyNow(d.Key);
                    any = true;
                }
            }
        }

        /// <summary>The scene load: progress climbs 0.1 a frame to 0.9; activation replaces the scene.</summary>
        static void SceneStep()
        {
            AsyncOperation op = SceneOp;
            if (op == null) return;
            op.progress = Math.Min(0.9f, op.progress + 0.1f);
            if (op.progress < 0.9f - 1e-4f || !op.allowSceneActivation) return;
            SceneOp = null;
            foreach (GameObject r in Roots.ToArray()) if (!r.ddol) DestroyNow(r);
            foreach (GameObject r in Layout.LoadScene(PendingScene)) Place(r);
            op.progress = 1f;
            op.isDone = true;
        }

        /// <summary>Destroys everything (DontDestroyOnLoad objects too) and clears queues and time.</summary>
        internal static void Reset()
        {
            foreach (GameObject r in Roots.ToArray()) DestroyNow(r);
            Roots.Clear(); PendingStart.Clear(); Coroutines.Clear(); Invokes.Clear(); Destroys.Clear();
            SceneOp = null;
            Layout.Prefabs.Clear();
            Resources.Assets.Clear();
            Loop.Clear();
            _time = _real = 0;
            Time.time = Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Reset();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>A GameObject from Resources/PATH.json (built once; a blank model without a file);
        /// other art is a blank placeholder named by the path.</summary>
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (typeof(Component).IsAssignableFrom(type)) return Layout.Prefab(path).GetComponent(type);
            if (type == typeof(GameObject) || type == typeof(Object)) return Layout.Prefab(path);
            string key = type.FullName + "|" + path;
            Object o;
            if (!Assets.TryGetValue(key, out o) || !o)
            {
                // Unity's Resources.Load gives null for a path with no asset, but here any path
                // yields an object of the asked type, cached by type and path, so repeated loads
                // return the same one until it is destroyed.
                o = (Object)Activator.CreateInstance(type, true);
                o.name = path;
                Assets[key] = o;
            }
            return o;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads Resources/Scenes/NAME.json over a few frames (see EngineStub.World.SceneStep).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            World.PendingScene = sceneName;
            return World.SceneOp = new AsyncOperation();
        }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName).progress = 0.9f; }
    }
}
