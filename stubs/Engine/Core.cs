// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform, coroutines and yield instructions, and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EngineStub;

namespace UnityEngine
{
    /// <summary>
    /// Models Unity's scene objects on a shared World that GameObjects, components and coroutines
    /// call into: an object built with place true joins the scene, a component added to an active
    /// object is woken at once, and SetActive or SetParent report a change of activeInHierarchy to
    /// World. Coroutines step through nested enumerators until each yield's wait is ready.
    /// </summary>
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>Like Unity, a destroyed object compares equal to null.</summary>
        static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
        public override int GetHashCode() { return GetInstanceID(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object CloneAsset() { Object o = (Object)MemberwiseClone(); return o; }

        public static T Instantiate<T>(T original) where T : Object { return World.Instantiate(original, null); }
        /// <summary>Under parent, keeping the original's local position, rotation and scale.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return World.Instantiate(original, parent); }

        /// <summary>At the end of the frame, or once t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) { if (obj) World.Destroys.Add(new KeyValuePair<Object, float>(obj, t > 0 ? Time.time + t : -1f)); }
        /// <summary>
        /// A child's whole tree is kept by marking its root; Unity's DontDestroyOnLoad works only
        /// on root objects and warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g) g.transform.root.gameObject.ddol = true;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> l = new List<T>();
            foreach (GameObject r in World.Roots.ToArray()) if (r.activeInHierarchy) r.Collect(l, true, false);
            return l.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true, inScene, ddol;
        readonly RectTransform _t;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        /// <summary>place false: built out of the scene (a layout, a prefab template, a copy before it is placed).</summary>
        internal GameObject(string name, bool place)
        {
            this.name = name;
            _t = new RectTransform();
            _t.go = this;
            comps.Add(_t);
            if (place) World.Place(this);
        }

        public Transform transform { get { return _t; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when a tag not defined in the
        /// project is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept; Unity takes only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return inScene && Chain; } }
        internal bool Chain { get { return active && (_t.parentT == null || _t.parentT.go.Chain); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) World.Activate(this);
            else if (was && !now) World.Deactivate(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(l, false, true); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { List<T> l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }
        /// <summary>
        /// Inactive objects are searched too, unlike Unity's default GetComponentInParent, which
        /// skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _t; t != null; t = t.parentT) { T c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        /// <summary>
        /// The starting object's own components are collected even when it is inactive, and
        /// children are filtered only by their own active flag; Unity's GetComponent(s)InChildren
        /// without includeInactive give nothing from an inactive object.
        /// </summary>
        internal void Collect<T>(List<T> into, bool children, bool inactive)
        {
            foreach (Component c in comps) if (c is T) into.Add((T)(object)c);
            if (children) foreach (Transform ch in _t.children) if (inactive || ch.go.active) ch.go.Collect(into, true, inactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return _t;
            Component c = World.NewComponent(this, type);
            if (activeInHierarchy) World.Wake(c);
            return c;
        }

        /// <summary>An active object by name anywhere, or by path from a scene root when the name holds a '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                Transform t = World.FindPath(name.TrimStart('/'));
                return t != null && t.go.activeInHierarchy ? t.go : null;
            }
            foreach (GameObject g in World.All()) if (g.name == name) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        /// <summary>Private fields a layout set (serialized: Instantiate copies them).</summary>
        internal HashSet<string> laid;
        /// <summary>Persistent event listeners from a layout (copied and re-pointed by Instantiate).</summary>
        internal List<PersistentCall> calls;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.tag == t; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool on = true, enabledCalled;
        public bool enabled { get { return on; } set { World.SetEnabled(this, value); } }
        public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = World.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator e = (IEnumerator)World.Call(this, m, value == null ? null : new[] { value });
            return e == null ? null : World.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(string methodName) { World.StopCoroutines(c => c.owner == this && c.name == methodName); }
        public void StopAllCoroutines() { World.StopCoroutines(c => c.owner == this); }

        public void Invoke(string methodName, float time) { World.Invokes.Add(new World.Invocation { owner = this, method = methodName, at = Time.time + time }); }
        public bool IsInvoking(string methodName) { return World.Invokes.Exists(i => i.owner == this && i.method == methodName); }
        public void CancelInvoke() { World.Invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { World.Invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            bool was = go.activeInHierarchy;
            Attach(p, worldPositionStays);
            if (p != null && p.go.inScene && !go.inScene) { World.Place(go); return; }
            bool now = go.activeInHierarchy;
            if (!was && now) World.Activate(go);
            else if (was && !now) World.Deactivate(go);
        }
        /// <summary>Re-links the tree only: no messages.</summary>
        internal void Attach(Transform p, bool stays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (parentT != null) parentT.children.Remove(this); else World.Roots.Remove(go);
            parentT = p;
            if (p != null) p.children.Add(this); else if (go.inScene) World.Roots.Add(go);
            if (!stays) return;
            position = wp;
            rotation = wr;
            ls = p == null ? ws : Div(ws, p.lossyScale);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentT == null)
            {
                World.Roots.Remove(go);
                World.Roots.Insert(Mathf.Clamp(index, 0, World.Roots.Count), go);
                return;
            }
            parentT.children.Remove(this);
            parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>A child path "A/B" (inactive children too); a leading '/' starts at the scene roots.</summary>
        public Transform Find(string path)
        {
            if (path.StartsWith("/")) return World.FindPath(path.Substring(1));
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.children.Find(c => c.go.name == part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return parentT == null ? lp : parentT.TransformPoint(lp); }
            set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lr : parentT.rotation * lr; }
            set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Scales multiply axis by axis, ignoring rotations up the chain, so a rotated parent with
        /// non-uniform scale gives other results than Unity's lossyScale and TransformPoint.
        /// </summary>
        public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Div(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
        static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) lr = (lr * q).normalized;
            else rotation = (q * rotation).normalized;
        }
    }

    /// <summary>Every GameObject's transform is one. A plain holder: anchoredPosition is localPosition's x, y.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition { get { return new Vector2(lp.x, lp.y); } set { lp = new Vector3(value.x, value.y, lp.z); } }
        /// <summary>
        /// The rect assumes a centred pivot with sizeDelta as the full size: the default 100 by 100
        /// gives x and y -50, width and height 100; Unity derives rect from anchors and pivot.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: a stack of nested enumerators and what its top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done, inEnd;

        /// <summary>Runs until the next yield (nested enumerators run at once).</summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { World.Fail(ex); done = true; return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                wait = y;
                frame = Time.frameCount;
                inEnd = World.EndPhase;
                if (y is WaitForSeconds) until = Time.time + ((WaitForSeconds)y).seconds;
                if (y is WaitForSecondsRealtime) until = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)y).seconds;
                return;
            }
        }

        internal bool Ready(bool endPhase)
        {
            if (wait is WaitForEndOfFrame) return endPhase && (frame < Time.frameCount || !inEnd);
            if (endPhase) return false;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (frame >= Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.time >= until - 1e-4f;
            if (wait is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= until - 1e-4f;
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    /// <summary>
    /// The tooltip text is dropped, where Unity's TooltipAttribute keeps it in its tooltip field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
