// Stand-in for Unity's serialized scenes and prefabs: builds Resources/**/*.json layouts into GameObject trees
// (fields by path, @prefabs, arrays, vectors, dictionaries, persistent event listeners), and the copy that
// Instantiate makes of a tree (serialized field values, references inside the tree re-pointed at the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EngineStub
{
    /// <summary>A layout's event listener: method(arg) on the first component of target that has it.</summary>
    internal sealed class PersistentCall
    {
        public string member, method;
        public GameObject target;
        public object arg;
    }

    internal static class Layout
    {
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The template of Resources/PATH.json, built once and kept out of the scene; with no file a
        /// blank model named by the path's last part.</summary>
        internal static GameObject Prefab(string path)
        {
            GameObject g;
            if (Prefabs.TryGetValue(path, out g) && g) return g;
            string file = Path.Combine(Driver.ResourcesRoot, path + ".json");
            if (!File.Exists(file)) return Prefabs[path] = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
            return Load(file, r => Prefabs[path] = r)[0];
        }

        /// <summary>The roots of Resources/Scenes/NAME.json, out of the scene (World places them).</summary>
        internal static List<GameObject> LoadScene(string name)
        {
            string file = Path.Combine(Driver.ResourcesRoot, "Scenes", name + ".json");
            if (File.Exists(file)) return Load(file, null);
            Debug.LogError("no scene " + file);
            return new List<GameObject>();
        }

        /// <summary>Builds every object first (the prefab is cached then, so a layout may name itself), then fills the fields.</summary>
        static List<GameObject> Load(string file, Action<GameObject> built)
        {
            JsonElement doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).RootElement;
            List<GameObject> roots = new List<GameObject>();
            List<Action> fill = new List<Action>();
            foreach (JsonElement e in doc.ValueKind == JsonValueKind.Array ? doc.EnumerateArray().ToArray() : new[] { doc })
                roots.Add(Build(e, null, roots, fill));
            if (built != null) built(roots[0]);
            foreach (Action a in fill) a();
            return roots;
        }

        static GameObject Build(JsonElement e, Transform parent, List<GameObject> roots, List<Action> fill)
        {
            JsonElement v;
            GameObject g = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", false);
            if (parent != null) g.transform.Attach(parent, false);
            foreach (JsonProperty p in e.EnumerateObject())
            {
                JsonElement x = p.Value;
                switch (p.Name)
                {
                    case "name": break;
                    case "tag": g.tag = x.GetString(); break;
                    case "layer": g.layer = x.ValueKind == JsonValueKind.Number ? x.GetInt32() : LayerMask.NameToLayer(x.GetString()); break;
                    case "active": g.active = x.GetBoolean(); break;
                    case "position": g.transform.lp = (Vector3)Value(x, typeof(Vector3), null, null); break;
                    case "euler": g.transform.lr = (Quaternion)Value(x, typeof(Quaternion), null, null); break;
                    case "scale": g.transform.ls = (Vector3)Value(x, typeof(Vector3), null, null); break;
                    case "children": foreach (JsonElement c in x.EnumerateArray()) Build(c, g.transform, roots, fill); break;
                    case "components":
                        foreach (JsonElement c in x.EnumerateArray())
                        {
                            string typeName = c.ValueKind == JsonValueKind.String ? c.GetString() : c.GetProperty("type").GetString();
                            Type type = FindType(typeName);
                            if (type == null) { Debug.LogError("layout: no component type " + typeName + " (on " + g.name + ")"); continue; }
                            // A Transform / RectTransform entry fills the object's own transform.
                            Component comp = typeof(Transform).IsAssignableFrom(type) ? g.transform : World.NewComponent(g, type);
                            if (c.ValueKind == JsonValueKind.Object)
                                foreach (JsonProperty f in c.EnumerateObject())
                                    if (f.Name != "type") { JsonProperty k = f; fill.Add(() => SetMember(comp, k.Name, k.Value, roots)); }
                        }
                        break;
                    default: Debug.LogWarning("layout: unknown key " + p.Name + " on " + g.name); break;
                }
            }
            return g;
        }

        /// <summary>A field (any visibility, base classes too) or else a property, by name.</summary>
        static MemberInfo Member(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetField(name, All) ?? t.GetProperty(name, All);
                if (m != null) return m;
            }
            return null;
        }

        static void SetMember(Component c, string key, JsonElement val, List<GameObject> roots)
        {
            MemberInfo m = Member(c.GetType(), key);
            FieldInfo f = m as FieldInfo;
            PropertyInfo pr = m as PropertyInfo;
            if (m == null) { Debug.LogWarning("layout: no field " + key + " on " + c.GetType().Name + " (" + c.name + ")"); return; }
            Type ft = f != null ? f.FieldType : pr.PropertyType;
            if (IsEvent(ft) && val.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement l in val.EnumerateArray())
                {
                    JsonElement target, arg;
                    PersistentCall pc = new PersistentCall
                    {
                        member = key,
                        method = l.GetProperty("method").GetString(),
                        target = l.TryGetProperty("target", out target) ? Resolve(target.GetString(), c.gameObject, roots) : c.gameObject,
                        arg = l.TryGetProperty("arg", out arg) ? Plain(arg) : null,
                    };
                    (c.calls ?? (c.calls = new List<PersistentCall>())).Add(pc);
                    Bind(c, pc);
                }
                return;
            }
            object v = Value(val, ft, c.gameObject, roots);
            if (pr != null) { pr.SetValue(c, v); return; }
            f.SetValue(c, v);
            if (!f.IsPublic) (c.laid ?? (c.laid = new HashSet<string>())).Add(key);
        }

        static object Plain(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Number) return e.GetDouble();
            if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return e.GetBoolean();
            return e.ValueKind == JsonValueKind.String ? e.GetString() : null;
        }

        /// <summary>Converts a layout value to a field's type.</summary>
        static object Value(JsonElement e, Type t, GameObject holder, List<GameObject> roots)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(Plain(e), t, CultureInfo.InvariantCulture);
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Quaternion))
            {
                float[] n = e.EnumerateArray().Select(x => x.GetSingle()).Concat(new float[] { 0, 0, 0 }).ToArray();
                if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
                if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
                if (t == typeof(Quaternion)) return Quaternion.Euler(n[0], n[1], n[2]);
                return new Color(n[0], n[1], n[2], e.GetArrayLength() > 3 ? n[3] : 1);
            }
            if (t.IsArray || (t.IsGenericType && typeof(IList).IsAssignableFrom(t)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (JsonElement x in e.EnumerateArray()) l.Add(Value(x, et, holder, roots));
                if (!t.IsArray) return l;
                Array a = Array.CreateInstance(et, l.Count);
                l.CopyTo(a, 0);
                return a;
            }
            if (t.IsGenericType && typeof(IDictionary).IsAssignableFrom(t))
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(t);
                Type[] kv = t.GetGenericArguments();
                foreach (JsonProperty p in e.EnumerateObject())
                    d[Convert.ChangeType(p.Name, kv[0], CultureInfo.InvariantCulture)] = Value(p.Value, kv[1], holder, roots);
                return d;
            }
            if (typeof(Object).IsAssignableFrom(t) && e.ValueKind == JsonValueKind.String)
            {
                string s = e.GetString();
                if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) return Resources.Load(s.TrimStart('@'), t);
                GameObject g = s.StartsWith("@") ? Resources.Load<GameObject>(s.Substring(1)) : Resolve(s, holder, roots);
                if (g == null || t == typeof(GameObject)) return g;
                Component c = g.GetComponent(t);
                if (c == null) Debug.LogWarning("layout: no " + t.Name + " on " + s);
                return c;
            }
            Debug.LogWarning("layout: cannot fill a " + t.Name + " from " + e.GetRawText());
            return null;
        }

        /// <summary>"." the layout root, ".." the holder's parent ("../A" below it), "/Root/A" from a root of the
        /// file or of the scene, "A/B" from the holder's layout root (else from the holder, else from a root of the file).</summary>
        static GameObject Resolve(string path, GameObject holder, List<GameObject> roots)
        {
            Transform h = holder.transform, root = h.root, t;
            if (path == "." || path == "") t = root;
            else if (path == "..") t = h.parentT;
            else if (path.StartsWith("../")) t = h.parentT == null ? null : h.parentT.Find(path.Substring(3));
            else if (path.StartsWith("/")) t = FromRoots(path.Substring(1), roots) ?? World.FindPath(path.Substring(1));
            else t = root.Find(path.StartsWith("./") ? path.Substring(2) : path) ?? h.Find(path) ?? FromRoots(path, roots);
            if (t == null) Debug.LogWarning("layout: no object " + path + " from " + holder.name);
            return t == null ? null : t.go;
        }
        static Transform FromRoots(string path, List<GameObject> roots)
        {
            string[] p = path.Split(new[] { '/' }, 2);
            GameObject r = roots.Find(g => g.name == p[0]);
            return r == null ? null : p.Length > 1 ? r.transform.Find(p[1]) : r.transform;
        }

        /// <summary>A component type by simple (or full) name from the loaded assemblies that use the engine (those
        /// beside it that they reference are loaded when needed); a game type wins over an engine type.</summary>
        internal static Type FindType(string name)
        {
            Type t;
            if (Types.TryGetValue(name, out t)) return t;
            t = Search(name);
            if (t == null)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (AssemblyName n in a.GetReferencedAssemblies())
                        if (File.Exists(Path.Combine(AppContext.BaseDirectory, n.Name + ".dll"))) Assembly.Load(n);
                t = Search(name);
            }
            if (t != null) Types[name] = t;
            return t;
        }
        static Type Search(string name)
        {
            Assembly engine = typeof(Object).Assembly;
            Type best = null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (a == engine || a.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name))
                    foreach (Type t in a.GetTypes())
                        if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (best == null || best.Assembly == engine))
                            best = t;
            return best;
        }

        internal static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        /// <summary>Adds the call as a listener of the component's event (UnityEvent or UnityEvent&lt;T&gt;).</summary>
        internal static void Bind(Component c, PersistentCall pc)
        {
            MemberInfo m = Member(c.GetType(), pc.member);
            object ev = m is FieldInfo ? ((FieldInfo)m).GetValue(c) : ((PropertyInfo)m).GetValue(c);
            MethodInfo add = ev == null ? null : ev.GetType().GetMethod("AddListener");
            if (add == null) return;
            Type dt = add.GetParameters()[0].ParameterType;
            ParameterInfo[] ps = dt.GetMethod("Invoke").GetParameters();
            Action call = () => Invoke(pc);
            Delegate d = ps.Length == 0 ? Delegate.CreateDelegate(dt, call.Target, call.Method)
                : (Delegate)typeof(Layout).GetMethod("Wrap1", BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(ps[0].ParameterType).Invoke(null, new object[] { dt, call });
            add.Invoke(ev, new object[] { d });
        }
        /// <summary>
        /// The event's own argument is dropped, so a layout listener only ever receives its fixed
        /// arg, whereas Unity's persistent calls can also be dynamic and receive the value the
        /// event passes.
        /// </summary>
        static Delegate Wrap1<T>(Type dt, Action a) { Action<T> f = x => a(); return Delegate.CreateDelegate(dt, f.Target, f.Method); }

        static void Invoke(PersistentCall pc)
        {
            if (!pc.target) return;
            int argc = pc.arg == null ? 0 : 1;
            // The call goes to the first component on the target for which World.FindMethod finds
            // the method name with this argument count, whereas a Unity persistent call is bound
            // to one chosen component.
            foreach (Component c in pc.target.comps.ToArray())
            {
                MethodInfo m = World.FindMethod(c.GetType(), pc.method, argc);
                if (m == null) continue;
                Type pt = argc == 1 ? m.GetParameters()[0].ParameterType : null;
                World.Call(c, m, argc == 0 ? null : new[] { pt.IsEnum ? Enum.Parse(pt, pc.arg.ToString()) : Convert.ChangeType(pc.arg, pt, CultureInfo.InvariantCulture) });
                return;
            }
            Debug.LogWarning("no method " + pc.method + " on " + pc.target.name);
        }
    }

    /// <summary>Instantiate's deep copy of a tree, as Unity serializes it: public, [SerializeField] and
    /// layout-set fields (all fields of engine components); references into the tree point at the copies;
    /// events start empty and get the layout's listeners again, re-pointed.</summary>
    internal static class Copier
    {
        static readonly object Skip = new object();

        internal static GameObject Copy(GameObject src, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject dst = Shell(src, null, map);
            foreach (KeyValuePair<object, object> kv in map.ToArray())
            {
                Component s = kv.Key as Component, d = kv.Value as Component;
                if (s == null || s is Transform) continue;
                Fields(s, d, map);
                if (s.laid != null) d.laid = new HashSet<string>(s.laid);
                if (s.calls == null) continue;
                d.calls = new List<PersistentCall>();
                foreach (PersistentCall pc in s.calls)
                {
                    object t;
                    PersistentCall c = new PersistentCall { member = pc.member, method = pc.method, arg = pc.arg, target = map.TryGetValue(pc.target, out t) ? (GameObject)t : pc.target };
                    d.calls.Add(c);
                    Layout.Bind(d, c);
                }
            }
            return dst;
        }

        static GameObject Shell(GameObject s, Transform parent, Dictionary<object, object> map)
        {
            GameObject d = new GameObject(s.name, false) { tag = s.tag, layer = s.layer };
            d.active = s.active;
            RectTransform st = (RectTransform)s.transform, dt = (RectTransform)d.transform;
            dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls; dt.sizeDelta = st.sizeDelta;
            if (parent != null) dt.Attach(parent, false);
            map[s] = d;
            map[st] = dt;
            foreach (Component c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = World.NewComponent(d, c.GetType());
                if (c is Behaviour) ((Behaviour)n).on = ((Behaviour)c).on;
                map[c] = n;
            }
            foreach (Transform ch in s.transform.children) Shell(ch.go, dt, map);
            return d;
        }

        static void Fields(Component s, Component d, Dictionary<object, object> map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields that a layout has set count as serialized here, whereas in
                    // Unity a private field without [SerializeField] is not serialized, so a copy
                    // starts it from its initializer.
                    bool serialized = t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField)) || (s.laid != null && s.laid.Contains(f.Name));
                    if (!serialized || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (Layout.IsEvent(f.FieldType))
                    {
                        if (f.GetValue(d) == null && !f.FieldType.IsAbstract) f.SetValue(d, Activator.CreateInstance(f.FieldType));
                        continue;
                    }
                    object v = Map(f.GetValue(s), map, t.Assembly == engine);
                    if (v != Skip) f.SetValue(d, v);
                }
        }

        /// <summary>Objects in the tree map to their copies; arrays, lists and dictionaries are copied; other classes
        /// are shared when [Serializable] (or in an engine component), else left to the copy's constructor.</summary>
        static object Map(object v, Dictionary<object, object> map, bool engine)
        {
            object o;
            // Structs are returned unchanged, so a reference to an object in the tree that is held
            // inside a [Serializable] struct still points at the original, whereas Unity's
            // Instantiate re-points such references at the copies.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object) return map.TryGetValue(v, out o) ? o : v;
            if (v is Array)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Map(a.GetValue(i), map, engine), i);
                return a;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                IList l = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in (IList)v) l.Add(Map(x, map, engine));
                return l;
            }
            // Dictionaries are copied here, whereas Unity's serializer does not store dictionary
            // fields, so in Unity the copy keeps whatever its constructor or field initializer
            // made.
            if (v is IDictionary && v.GetType().IsGenericType)
            {
                IDictionary dd = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry x in (IDictionary)v) dd[x.Key] = Map(x.Value, map, engine);
                return dd;
            }
            // An instance of a [Serializable] class is shared by the original and the copy here,
            // whereas Unity serializes such an object inline, so its copy gets its own instance
            // with the same field values.
            return engine || v.GetType().IsDefined(typeof(SerializableAttribute), false) ? v : Skip;
        }
    }
}
