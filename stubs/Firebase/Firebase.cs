// Stand-in of the Firebase realtime database client: one JSON tree shared in the process, listeners called on the engine's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

public interface IFirebase
{
    string Key { get; }
    IFirebase Child(string path);
    /// <summary>A new child under a unique key that sorts after every earlier one.</summary>
    IFirebase Push();
    void SetValue(object value);
    /// <summary>Sets each listed child (a key may be a path), leaving the others; a null value removes the child.</summary>
    void UpdateChildren(IDictionary<string, object> values);
    void RemoveValue();
    /// <summary>The value now (the tree is in this process, so the answer needs no wait).</summary>
    DataSnapshot GetValue();
    event Action<DataSnapshot> ValueChanged;
    event Action<DataSnapshot> ChildAdded;
}

public class DataSnapshot
{
    public readonly string Key;
    /// <summary>A copy of the value, or null where nothing is stored.</summary>
    public readonly JToken Value;
    public bool Exists => Value != null;
    internal DataSnapshot(string key, JToken value) { Key = key; Value = value?.DeepClone(); }
}

public static class ServerValue
{
    /// <summary>Written anywhere in a value, becomes the database clock's milliseconds at the write.</summary>
    public static object Timestamp => new JObject { [".sv"] = "timestamp" };
}

public static class FirebaseDatabase
{
    enum Kind { Value, Added }
    class Listener { public string Path; public Kind Kind; public Action<DataSnapshot> Handler; }

    static readonly object gate = new object();
    static JObject tree = new JObject();
    static readonly List<Listener> listeners = new List<Listener>();
    static long lastPush, pushSeq;

    public static IFirebase Root => new Ref("");

    /// <summary>The database clock: Unix milliseconds.</summary>
    public static long ServerTime => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>Empties the tree and drops every listener (for tests).</summary>
    public static void Reset()
    {
        lock (gate) { tree = new JObject(); listeners.Clear(); }
    }

    static string Join(string a, string b) => string.Join("/", (a + "/" + b).Split('/', StringSplitOptions.RemoveEmptyEntries));
    static string Last(string path) => path.Substring(path.LastIndexOf('/') + 1);
    static bool Related(string a, string b) => a == b || a == "" || b == "" || a.StartsWith(b + "/") || b.StartsWith(a + "/");

    static JToken Find(string path)
    {
        JToken node = tree;
        foreach (string key in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            if ((node = (node as JObject)?[key]) == null) return null;
        return node;
    }

    static JToken Resolve(object value, long now)
    {
        if (value == null) return null;
        JToken t = value is JToken j ? j.DeepClone() : JToken.FromObject(value);
        if (t.Type == JTokenType.Null) return null;
        bool Stamp(JToken o) => o is JObject so && so[".sv"] is JValue v && (string)v == "timestamp";
        if (Stamp(t)) return new JValue(now);
        if (t is JContainer c) foreach (var o in c.Descendants().Where(Stamp).ToList()) o.Replace(new JValue(now));
        return t;
    }

    static void Put(string path, JToken value)
    {
        var keys = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (keys.Length == 0) { tree = value as JObject ?? new JObject(); return; }
        JObject node = tree;
        var trail = new List<JObject> { node };
        for (int i = 0; i < keys.Length - 1; i++)
        {
            if (!(node[keys[i]] is JObject next))
            {
                if (value == null) return;
                node[keys[i]] = next = new JObject();
            }
            trail.Add(node = next);
        }
        if (value != null) { node[keys[^1]] = value; return; }
        node.Remove(keys[^1]);
        for (int i = trail.Count - 1; i > 0 && !trail[i].HasValues; i--) trail[i - 1].Remove(keys[i - 1]);
    }

    // Applies the writes (path, value or null) at once, then posts what each listener on a touched path must hear.
    static void Write(IEnumerable<(string Path, object Value)> writes)
    {
        var calls = new List<(Action<DataSnapshot>, DataSnapshot)>();
        lock (gate)
        {
            long now = ServerTime;
            var list = writes.Select(w => (w.Path, Value: Resolve(w.Value, now))).ToList();
            var touched = listeners.Where(l => list.Any(w => Related(l.Path, w.Path))).ToList();
            var before = touched.Select(l => l.Path).Distinct().ToDictionary(p => p, p => Find(p)?.DeepClone());
            foreach (var w in list) Put(w.Path, w.Value);
            foreach (var l in touched)
            {
                JToken old = before[l.Path], cur = Find(l.Path);
                if (l.Kind == Kind.Value)
                {
                    if (!JToken.DeepEquals(old, cur)) calls.Add((l.Handler, new DataSnapshot(Last(l.Path), cur)));
                }
                else if (cur is JObject children)
                    calls.AddRange(children.Properties().Where(p => (old as JObject)?[p.Name] == null)
                        .Select(p => (l.Handler, new DataSnapshot(p.Name, p.Value))));
            }
        }
        foreach (var (handler, snap) in calls) Engine.Post(() => handler(snap));
    }

    static void Listen(string path, Kind kind, Action<DataSnapshot> handler, bool add)
    {
        lock (gate)
        {
            if (!add)
            {
                listeners.Remove(listeners.FirstOrDefault(l => l.Path == path && l.Kind == kind && l.Handler == handler));
                return;
            }
            listeners.Add(new Listener { Path = path, Kind = kind, Handler = handler });
            // As the client does: a new value listener hears the current value, a child-added one every present child.
            var node = Find(path);
            if (kind == Kind.Value) { var snap = new DataSnapshot(Last(path), node); Engine.Post(() => handler(snap)); }
            if (kind == Kind.Added && node is JObject o)
                foreach (var p in o.Properties()) { var snap = new DataSnapshot(p.Name, p.Value); Engine.Post(() => handler(snap)); }
        }
    }

    class Ref : IFirebase
    {
        readonly string path;
        public Ref(string path) { this.path = path; }
        public string Key => Last(path);
        public IFirebase Child(string p) => new Ref(Join(path, p));

        public IFirebase Push()
        {
            lock (gate)
            {
                long now = ServerTime;
                pushSeq = now == lastPush ? pushSeq + 1 : 0;
                lastPush = now;
                return Child(now.ToString("D13") + pushSeq.ToString("D4"));
            }
        }

        public void SetValue(object value) => Write(new[] { (path, value) });
        public void UpdateChildren(IDictionary<string, object> values) => Write(values.Select(kv => (Join(path, kv.Key), kv.Value)));
        public void RemoveValue() => Write(new[] { (path, (object)null) });

        public DataSnapshot GetValue()
        {
            lock (gate) return new DataSnapshot(Key, Find(path));
        }

        public event Action<DataSnapshot> ValueChanged { add => Listen(path, Kind.Value, value, true); remove => Listen(path, Kind.Value, value, false); }
        public event Action<DataSnapshot> ChildAdded { add => Listen(path, Kind.Added, value, true); remove => Listen(path, Kind.Added, value, false); }
    }
}
