// Stand-in for DOTween (DG.Tweening): tweens and sequences played over simulated time (EngineStub.Loop.Tweens).
using System;
using System.Collections.Generic;
using EngineStub;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public abstract class Tween
    {
        internal float duration, elapsed, pos = -1f;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, done, killed;
        internal object target;
        internal TweenCallback onComplete;

        internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
        /// <summary>False once the target object has been destroyed.</summary>
        internal bool Alive { get { UnityEngine.Object o = target as UnityEngine.Object; return target == null || o != null; } }

        internal abstract void Begin();
        /// <summary>Sets the animated value at fraction f (0..1) of one loop.</summary>
        internal abstract void Apply(float f);

        /// <summary>Moves to time t (seconds from the start, loops included); OnComplete at the end.</summary>
        internal void Goto(float t)
        {
            if (!started) { started = true; Begin(); }
            pos = t;
            float f = 1f;
            if (duration > 0f)
            {
                int loop = (int)(t / duration);
                float local = t - loop * duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; local = duration; }
                f = local / duration;
                if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            }
            Apply(f);
            if (!done && t >= Full) { done = true; if (onComplete != null) onComplete(); }
        }
    }

    /// <summary>Tweens an array of floats (a vector's or colour's parts) from their start value to an end value.</summary>
    public class Tweener : Tween
    {
        internal Func<float[]> get;
        internal Action<float[]> set;
        internal float[] from, to;
        internal Action begin;

        internal override void Begin()
        {
            from = get();
            if (relative) for (int i = 0; i < to.Length; i++) to[i] += from[i];
            if (begin != null) begin();
        }

        internal override void Apply(float f)
        {
            float e = DOTween.Eased(ease, f);
            float[] v = new float[from.Length];
            for (int i = 0; i < v.Length; i++) v[i] = from[i] + (to[i] - from[i]) * e;
            set(v);
        }
    }

    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> _items = new List<KeyValuePair<float, Tween>>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { return Insert(duration, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Detach(t);
            _items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.Full);
            return this;
        }

        internal override void Begin() { }

        float _last;

        /// <summary>Each nested tween whose time changes goes to it (the last first when going back); one not
        /// reached yet is left alone until it starts.</summary>
        internal override void Apply(float f)
        {
            // The sequence's own ease is never applied, since f maps straight to time; SetEase on
            // a Sequence therefore changes nothing here, whereas DOTween eases the whole
            // sequence's timeline.
            float p = f * duration;
            List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>(_items);
            if (p < _last) items.Reverse();
            _last = p;
            foreach (KeyValuePair<float, Tween> it in items)
            {
                Tween t = it.Value;
                float local = p - it.Key;
                float at = Math.Max(0f, Math.Min(local, t.Full));
                if (!t.Alive || (local < 0f && !t.started) || at == t.pos) continue;
                t.Goto(at);
            }
        }
    }

    /// <summary>The runner: plays every tween not nested in a sequence, once a frame.</summary>
    public static class DOTween
    {
        static readonly List<Tween> _active = new List<Tween>();
        static bool _hooked;

        internal static T Play<T>(T t) where T : Tween
        {
            if (!_hooked) { _hooked = true; Loop.Tweens += Update; }
            _active.Add(t);
            return t;
        }

        internal static void Detach(Tween t) { _active.Remove(t); }

        static void Update(float dt)
        {
            foreach (Tween t in _active.ToArray())
            {
                if (t.killed) continue;
                if (!t.Alive) { t.killed = true; continue; }
                t.elapsed += dt;
                t.Goto(t.elapsed);
                if (t.done) t.killed = true;
            }
            _active.RemoveAll(t => t.killed);
        }

        public static Sequence Sequence() { return Play(new Sequence()); }

        /// <summary>Kills the tweens of a target; complete first sends each to its end (an endless one to its loop's end).</summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in _active.ToArray())
            {
                if (t.killed || !Equals(t.target, target)) continue;
                t.killed = true;
                n++;
                if (complete) t.Goto(t.loops < 0 ? t.duration : t.Full);
            }
            _active.RemoveAll(t => t.killed);
            return n;
        }

        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in _active) t.killed = true;
            _active.Clear();
        }

        internal static float Eased(Ease ease, float f)
        {
            switch (ease)
            {
                case Ease.InQuad: return f * f;
                case Ease.OutQuad: return f * (2f - f);
                case Ease.InOutQuad: return f < 0.5f ? 2f * f * f : 1f - 2f * (1f - f) * (1f - f);
                default: return f;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>loops -1 repeats forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>Accepted; the moving object is not turned.</summary>
        public static T SetLookAt<T>(this T t, float lookAhead) where T : Tween { return t; }
    }

    public static class ShortcutExtensions
    {
        static float[] A(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        static Vector3 V(float[] a) { return new Vector3(a[0], a[1], a[2]); }
        static float[] A(Color c) { return new[] { c.r, c.g, c.b, c.a }; }
        static Color C(float[] a) { return new Color(a[0], a[1], a[2], a[3]); }

        static Tweener To(object target, float duration, Func<float[]> get, Action<float[]> set, float[] to)
        {
            return DOTween.Play(new Tweener { target = target, duration = duration, get = get, set = set, to = to });
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => A(t.position), v => t.position = V(v), A(endValue));
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return To(t, duration, () => new[] { t.position.x },
                v => { Vector3 p = t.position; p.x = v[0]; t.position = p; }, new[] { endValue });
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => A(t.localScale), v => t.localScale = V(v), A(endValue));
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(t, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(t, endValue, duration, mode, true);
        }

        /// <summary>Fast: the shortest way to the end rotation; FastBeyond360: the Euler angles run to the end values
        /// (whole turns included); WorldAxisAdd / LocalAxisAdd: turns by the given angles.</summary>
        static Tweener Rotate(Transform t, Vector3 end, float duration, RotateMode mode, bool local)
        {
            if (mode == RotateMode.FastBeyond360)
                return To(t, duration, () => A(local ? t.localEulerAngles : t.eulerAngles),
                    v => { if (local) t.localEulerAngles = V(v); else t.eulerAngles = V(v); }, A(end));
            Quaternion q0 = Quaternion.identity;
            Tweener tw = To(t, duration, () => new[] { 0f }, v =>
            {
                Quaternion q;
                if (mode == RotateMode.Fast) q = Quaternion.Lerp(q0, Quaternion.Euler(end.x, end.y, end.z), v[0]);
                else
                {
                    Quaternion by = Quaternion.Euler(end.x * v[0], end.y * v[0], end.z * v[0]);
                    q = mode == RotateMode.LocalAxisAdd ? q0 * by : by * q0;
                }
                if (local) t.localRotation = q; else t.rotation = q;
            }, new[] { 1f });
            tw.begin = () => q0 = local ? t.localRotation : t.rotation;
            return tw;
        }

        /// <summary>Moves from the current position through the waypoints, timed by distance.</summary>
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            List<Vector3> pts = new List<Vector3>();
            // Distances are measured along straight lines between waypoints even for CatmullRom,
            // so speed along a curved path is uneven. The resolution argument is ignored, whereas
            // in DOTween it sets how finely a curved path is computed.
            Tweener tw = To(t, duration, () => new[] { 0f }, v => t.position = PathPoint(pts, pathType, v[0]), new[] { 1f });
            tw.begin = () => { pts.Add(t.position); pts.AddRange(path); };
            return tw;
        }

        static Vector3 PathPoint(List<Vector3> p, PathType type, float f)
        {
            int n = p.Count;
            float[] len = new float[n];
            for (int k = 1; k < n; k++) len[k] = len[k - 1] + Vector3.Distance(p[k - 1], p[k]);
            if (len[n - 1] <= 0f) return p[n - 1];
            float d = f * len[n - 1];
            int i = 1;
            while (i < n - 1 && len[i] < d) i++;
            float seg = len[i] - len[i - 1];
            float u = seg > 0f ? (d - len[i - 1]) / seg : 1f;
            Vector3 a = p[i - 1], b = p[i];
            if (type == PathType.Linear) return a + (b - a) * u;
            Vector3 p0 = p[Math.Max(i - 2, 0)], p3 = p[Math.Min(i + 1, n - 1)];
            // Catmull-Rom between a and b.
            return (a * 2f + (b - p0) * u + (p0 * 2f - a * 5f + b * 4f - p3) * (u * u) + (a * 3f - p0 - b * 3f + p3) * (u * u * u)) * 0.5f;
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return To(g, duration, () => new[] { g.color.a }, v => { Color c = g.color; c.a = v[0]; g.color = c; }, new[] { endValue });
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return To(g, duration, () => A(g.color), v => g.color = C(v), A(endValue));
        }

        public static Tweener DOColor(this Material m, Color endValue, float duration)
        {
            return To(m, duration, () => A(m.color), v => m.color = C(v), A(endValue));
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
