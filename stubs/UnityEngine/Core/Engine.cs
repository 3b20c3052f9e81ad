// Stand-in of Unity's player loop, plus the stand-in's own API (not Unity's) for the host and the tests:
//   Engine.Step(seconds)      runs one frame: Start, Update, coroutines and Invoke, LateUpdate, end of frame, Destroy, scene load.
//   Engine.Reset()            fresh state: objects, scenes, resources, time, Random seed, log callbacks, PlayerPrefs cache.
//   Engine.PersistentDataPath folder behind Application.persistentDataPath (PlayerPrefs, device id).
//   Engine.RegisterScene(name, build)    a scene = an action building its objects (build index = order of registration).
//   Engine.RegisterResource(path, asset) for Resources.Load; a GameObject template should be built inactive (so no message
//                             runs on it); it is kept as an active prefab out of the scene.
//   Engine.QuitRequested      set by Application.Quit.
//   Engine.Broadcast(name, args)  sends a message by name to every MonoBehaviour of active objects.
//   Engine.Post(action)       from any thread: runs the action on the engine's thread at the start of the next frame.
//   Engine.KeepUnset(target, field)  a serialized field that the scene leaves empty: scene wiring does not fill it.
//   Engine.DataAsset(type, id)  (Core/DataAssets.cs) the data asset of that id, loaded from the game's data files.
//   Engine.ShowScreen         (UI/Graphics.cs) when set, each new text of a shown Text is written to the console as "[screen] name: text".
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal const int Seed = 12345;
        /// <summary>
        /// The default folder sits in the system temp folder and is the same for every run, while
        /// Unity's persistentDataPath is a per-platform folder named after the company and product.
        /// </summary>
        static readonly string DefaultPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
        public static string PersistentDataPath { get; set; } = DefaultPath;
        public static bool QuitRequested { get; set; }

        internal static readonly Assembly StubAssembly = typeof(Engine).Assembly, CoreLib = typeof(object).Assembly;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal class Invocation { internal MonoBehaviour owner; internal string method; internal double due; }
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<(Object obj, double due)> doomed = new List<(Object, double)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> blanks = new Dictionary<(string, Type), Object>();
        static int pendingScene = -1; static LoadSceneMode pendingMode; static AsyncOperation pendingOp;
        internal static Scene activeScene;
        internal static int frameCount, hold;
        internal static long serial;
        internal static double time, realtime;
        static bool inStep, pastEof;

        public static void Reset()
        {
            // Everything ends as when the player quits: OnDisable and OnDestroy, so static subscriptions are let go.
            foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.m_Parent == null) DestroyTree(go);
            foreach (var so in scriptables.ToArray()) if (!so.destroyed) { Send(so, "OnDisable"); Send(so, "OnDestroy"); so.destroyed = true; }
            objects = new List<GameObject>(); scriptables = new List<ScriptableObject>(); coroutines = new List<Coroutine>();
            invokes = new List<Invocation>(); doomed = new List<(Object, double)>();
            scenes.Clear(); resources.Clear(); blanks.Clear(); dataAssets = null; unset.Clear();
            pendingScene = -1; pendingOp = null; activeScene = default; frameCount = hold = 0; time = realtime = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0; Time.timeScale = 1;
            // Every Reset seeds Random with the same fixed value, so runs repeat exactly, while
            // Unity seeds its Random differently each time the player starts.
            Random.rng = new System.Random(Seed);
            posted.Clear();
            Application.ClearCallbacks();
            PlayerPrefs.Forget(); Input.Release(); AudioListener.volume = 1f;
            PersistentDataPath = DefaultPath; QuitRequested = false;
        }

        public static void Step(float seconds)
        {
            frameCount++;
            Time.unscaledDeltaTime = seconds; Time.deltaTime = seconds * Time.timeScale;
            time += Time.deltaTime; realtime += seconds;
            inStep = true; pastEof = false;
            try
            {
                while (posted.TryDequeue(out var action))
                    try { action(); } catch (Exception e) { Debug.LogException(e); }
                foreach (var c in Live()) if (!c.started && c.awakened && IsOn(c) && !c.destroyed) { c.started = true; Send(c, "Start"); }
                foreach (var c in Live()) if (c.started && IsOn(c) && !c.destroyed && c.m_GameObject.activeInHierarchy) Send(c, "Update");
                foreach (var i in invokes.ToArray())
                    if (i.owner.destroyed) invokes.Remove(i);
                    else if (time + 1e-5 >= i.due) { invokes.Remove(i); Send(i.owner, i.method); }
                RunCoroutines(false);
                foreach (var c in Live()) if (c.started && IsOn(c) && !c.destroyed && c.m_GameObject.activeInHierarchy) Send(c, "LateUpdate");
                pastEof = true;
                RunCoroutines(true);
                foreach (var d in doomed.ToArray()) if (time + 1e-5 >= d.due) { doomed.Remove(d); DestroyNow(d.obj); }
                if (pendingScene >= 0) LoadNow();
                objects.RemoveAll(o => o.destroyed); coroutines.RemoveAll(c => c.done);
            }
            finally { inStep = false; }
        }

        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        public static void Post(Action action) => posted.Enqueue(action);

        public static void RegisterScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }

        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go) { MakeAsset(go); go.activeSelfFlag = true; }
            resources[path] = asset;
        }

        public static void Broadcast(string name, params object[] args)
        {
            foreach (var c in Live()) if (c is MonoBehaviour && !c.destroyed && c.m_GameObject.activeInHierarchy) Send(c, name, args);
        }

        // ---- messages
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            if (m == null && argc > 0) m = FindMethod(type, name, 0);
            return methods[(type, name, argc)] = m;
        }

        // Calls a method by name; an exception is logged and the caller goes on. Returns what the method returned.
        internal static object Call(Object target, string name, object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static void Send(Object target, string name, params object[] args)
        {
            if (Call(target, name, args) is IEnumerator r && target is MonoBehaviour mb) StartCoroutine(mb, r, null);
        }

        static List<Component> Live()
        {
            var list = new List<Component>();
            foreach (var go in objects.ToArray()) if (go.activeInHierarchy && !go.held) list.AddRange(go.components);
            return list;
        }
        static bool IsOn(Component c) => !(c is Behaviour b) || b.IsOn;

        // ---- activation
        internal static void Attach(GameObject go, Component c) { c.m_GameObject = go; go.components.Add(c); }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: cannot add " + type.Name); return null; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in rc.types) if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            var c = (Component)Create(type);
            Attach(go, c);
            if (go.activeInHierarchy && !go.held) Wake(c);
            return c;
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awakened) { c.awakened = true; Send(c, "Awake"); }
            if (!c.destroyed && !c.enabledSent && IsOn(c) && c.m_GameObject.activeInHierarchy) { c.enabledSent = true; Send(c, "OnEnable"); }
        }

        static void Sleep(Component c)
        {
            if (c.enabledSent) { c.enabledSent = false; Send(c, "OnDisable"); }
            if (c is MonoBehaviour mb) StopCoroutines(x => x.owner == mb);
        }

        static void Activate(GameObject go)
        {
            if (go.held || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray()) Wake(c);
            foreach (var t in go.transform.m_Children.ToArray()) if (t.gameObject.activeSelfFlag) Activate(t.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            if (go.held) return;
            foreach (var c in go.components.ToArray()) Sleep(c);
            foreach (var t in go.transform.m_Children.ToArray()) if (t.gameObject.activeSelfFlag) Deactivate(t.gameObject);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfFlag == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfFlag = value;
            if (was != go.activeInHierarchy) { if (value) Activate(go); else Deactivate(go); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var go = b.m_GameObject;
            if (go == null || go.held || !go.activeInHierarchy) return;
            if (b.IsOn) Wake(b);
            else if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
        }

        internal static void Reparent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (t.m_Parent == parent || (parent != null && parent.IsChildOf(t))) return;
            Vector3 pos = t.position, scale = t.lossyScale; Quaternion rot = t.rotation;
            bool was = t.gameObject.activeInHierarchy;
            t.m_Parent?.m_Children.Remove(t);
            t.m_Parent = parent;
            parent?.m_Children.Add(t);
            if (worldPositionStays)
            {
                t.position = pos; t.rotation = rot;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                t.localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            bool now = t.gameObject.activeInHierarchy;
            if (was != now) { if (now) Activate(t.gameObject); else Deactivate(t.gameObject); }
        }

        internal static void AddScriptable(ScriptableObject so)
        {
            scriptables.Add(so);
            Send(so, "Awake");
            if (!so.destroyed) Send(so, "OnEnable");
        }

        // ---- destruction
        internal static void DestroyLater(Object o, float t)
        {
            if (!ReferenceEquals(o, null) && !o.destroyed) doomed.Add((o, time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    DestroyTree(go);
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    break;
                case Transform _: Debug.LogError("Destroying the transform component is not allowed."); break;
                case Component c:
                    Sleep(c);
                    if (c.awakened) Send(c, "OnDestroy");
                    c.destroyed = true;
                    c.m_GameObject.components.Remove(c);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable"); Send(so, "OnDestroy");
                    so.destroyed = true; scriptables.Remove(so);
                    break;
                default: o.destroyed = true; break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Sleep(c);
            foreach (var t in go.transform.m_Children.ToArray()) DestroyTree(t.gameObject);
            foreach (var c in go.components.ToArray()) { if (c.awakened) Send(c, "OnDestroy"); c.destroyed = true; }
            invokes.RemoveAll(i => i.owner.m_GameObject == go);
            go.destroyed = true;
        }

        // ---- coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("Coroutine is null"); return null; }
            if (mb.destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = routine, method = method };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.eof = c.blocked = false; c.op = null; c.until = 0;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.readyFrame = frameCount + 1;
                if (y is WaitForSeconds w) c.until = time + w.seconds;
                else if (y is WaitForEndOfFrame) { c.eof = true; c.readyFrame = inStep && !pastEof ? frameCount : frameCount + 1; }
                else if (y is Coroutine other && !other.done) { c.blocked = true; other.waiters.Add(c); }
                else if (y is AsyncOperation op) c.op = op;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (var w in c.waiters) if (!w.done) Advance(w);
        }

        static void RunCoroutines(bool eof)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.blocked || c.eof != eof || frameCount < c.readyFrame) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if (time + 1e-5 < c.until || (c.op != null && !c.op.isDone)) continue;
                Advance(c);
            }
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (var c in coroutines) if (which(c)) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float t) =>
            invokes.Add(new Invocation { owner = mb, method = method, due = time + t });

        // ---- finding
        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return scriptables.Where(s => !s.destroyed && type.IsInstanceOfType(s)).ToList();
            var found = new List<Object>();
            foreach (var go in objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        internal static List<Component> Collect(GameObject go, Type type, bool includeInactive, List<Component> into = null)
        {
            into = into ?? new List<Component>();
            if (!includeInactive && !go.ActiveChain) return into;
            into.AddRange(go.components.Where(type.IsInstanceOfType));
            foreach (var t in go.transform.m_Children) Collect(t.gameObject, type, includeInactive, into);
            return into;
        }

        // ---- Instantiate
        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Create(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) AddScriptable(so);
                return copy;
            }
            hold++;
            var created = new List<GameObject>();
            GameObject root;
            try
            {
                root = CloneTree(src, null, map, created);
                foreach (var pair in map.ToArray()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
                foreach (var u in unset.ToArray()) if (map.TryGetValue(u.Item1, out var c)) unset.Add((c, u.Item2)); // a prefab's empty references stay empty
                root.name = src.name + "(Clone)";
                if (parent != null) Reparent(root.transform, parent, worldStays);
                if (pos.HasValue) { root.transform.position = pos.Value; root.transform.rotation = rot.Value; }
                if (src.asset) Wire(created);
            }
            finally { hold--; }
            if (hold == 0) Release(created);
            return original is Component oc ? (Object)map[oc] : root;
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map, List<GameObject> created)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            created.Add(go);
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.components)
                if (!(c is Transform)) { var cc = (Component)Create(c.GetType()); Attach(go, cc); map[c] = cc; }
            if (parent != null) { go.transform.m_Parent = parent.transform; parent.transform.m_Children.Add(go.transform); }
            foreach (var t in src.transform.m_Children) CloneTree(t.gameObject, go, map, created);
            return go;
        }

        static bool Serialized(FieldInfo f, bool stub) =>
            !f.IsStatic && !f.IsNotSerialized && !f.IsLiteral &&
            (stub || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)));

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && t.IsSerializable && !t.IsAbstract && t.Assembly != CoreLib && !typeof(Delegate).IsAssignableFrom(t));

        // Copies what Unity would serialize (all fields of the stand-ins' own types), remapping references inside the copy.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t.Assembly != CoreLib; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, t.Assembly == StubAssembly)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is Delegate) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || depth > 7) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (v is IDictionary d)
            {
                var n = (IDictionary)Create(t);
                foreach (DictionaryEntry e in d) n[e.Key] = CopyValue(e.Value, map, depth + 1);
                return n;
            }
            if (v is IList l)
            {
                var n = (IList)Create(t);
                foreach (var e in l) if (!(e is Delegate)) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (t.Assembly == StubAssembly || (t.IsSerializable && t.Assembly != CoreLib))
            {
                var n = Create(t);
                map[v] = n;
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }

        // ---- scene wiring: unset serialized references get what a scene would hold
        static void Wire(List<GameObject> created)
        {
            // Unity leaves an unassigned object reference null after a scene load or Instantiate.
            // This wiring instead fills every empty serialized field of each new object, unless
            // KeepUnset excludes it: strings, arrays and lists get empty values, as Unity's
            // serializer also gives; ScriptableObject fields get a data asset; GameObject and
            // component fields get an object. Objects made by the fill are appended to created, so
            // this loop wires them as well.
            for (int i = 0; i < created.Count; i++)
            {
                if (created[i].destroyed) continue;
                foreach (var c in created[i].components.ToArray()) FillFields(c, c, created, 0);
            }
        }

        static readonly HashSet<(object, string)> unset = new HashSet<(object, string)>();
        public static void KeepUnset(object target, string field) => unset.Add((target, field));

        static void FillFields(object target, Component owner, List<GameObject> created, int depth)
        {
            for (var t = target.GetType(); t != null && t.Assembly != StubAssembly && t.Assembly != CoreLib; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, false) && ReferenceEquals(f.GetValue(target), null) && !unset.Contains((target, f.Name)))
                    {
                        var v = Fill(f.FieldType, f.Name, owner, created, depth);
                        if (v != null) f.SetValue(target, v);
                    }
        }

        static object Fill(Type ft, string name, Component owner, List<GameObject> created, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (typeof(ScriptableObject).IsAssignableFrom(ft)) return DataAsset(ft);
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null || ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
                // A field whose type is a game component takes the first such component on any
                // live object, even one outside the new object or scene, while Unity would leave
                // it null. Stub component types and GameObject fields skip that search and get a
                // new child object of the owner, named after the field.
                if (ft.Assembly != StubAssembly)
                    foreach (var o in objects)
                        if (!o.destroyed && o.GetComponent(ft) is Component found) return found;
                var go = new GameObject(name);
                created.Add(go);
                Reparent(go.transform, owner.transform, false);
                if (ft == typeof(GameObject)) return go;
                return typeof(Transform).IsAssignableFrom(ft) ? go.transform : go.AddComponent(ft);
            }
            if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && ft.Assembly != CoreLib && depth < 7 && ft.GetConstructor(Type.EmptyTypes) != null)
            {
                var v = Activator.CreateInstance(ft);
                FillFields(v, owner, created, depth + 1);
                return v;
            }
            return null;
        }

        static void Release(List<GameObject> created)
        {
            foreach (var go in created) go.held = false;
            foreach (var go in created)
                if (go.activeInHierarchy) foreach (var c in go.components.ToArray()) Wake(c);
        }

        static void MakeAsset(GameObject go)
        {
            go.asset = true; go.held = false;
            objects.Remove(go);
            foreach (var t in go.transform.m_Children) MakeAsset(t.gameObject);
        }

        // ---- resources and scenes
        internal static Object LoadResource(string path, Type type)
        {
            if (resources.TryGetValue(path, out var a))
            {
                if (type.IsInstanceOfType(a)) return a;
                return a is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
            }
            // For a path with nothing registered, this gives a blank asset named after the last
            // part of the path, cached per path and type so that repeated loads return the same
            // object, while Unity's Resources.Load returns null for a missing path.
            if (blanks.TryGetValue((path, type), out var b)) return b;
            Object blank;
            string name = Path.GetFileName(path);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                hold++;
                var go = new GameObject(name);
                hold--;
                MakeAsset(go);
                blank = type == typeof(Object) || type == typeof(GameObject) ? go : go.AddComponent(type);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) blank = ScriptableObject.CreateInstance(type);
            else blank = (Object)Create(type);
            if (blank != null) blank.name = name;
            return blanks[(path, type)] = blank;
        }

        internal static AsyncOperation LoadScene(int index, string name, LoadSceneMode mode)
        {
            if (name != null) index = scenes.FindIndex(s => s.name == name);
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            pendingScene = index; pendingMode = mode;
            return pendingOp = new AsyncOperation();
        }

        static void LoadNow()
        {
            int index = pendingScene; var op = pendingOp;
            pendingScene = -1; pendingOp = null;
            if (pendingMode == LoadSceneMode.Single)
            {
                foreach (var go in objects.ToArray())
                    if (!go.destroyed && go.transform.m_Parent == null && !go.keep) DestroyNow(go);
                coroutines.RemoveAll(c => c.done);
                activeScene = new Scene(index, scenes[index].name);
            }
            long start = serial;
            hold++;
            List<GameObject> created;
            try
            {
                try { scenes[index].build(); } catch (Exception e) { Debug.LogException(e); }
                created = objects.Where(o => o.serial >= start && !o.destroyed).ToList();
                Wire(created);
            }
            finally { hold--; }
            Release(created);
            op.isDone = true;
            Broadcast("OnLevelWasLoaded", index);
        }
    }
}
