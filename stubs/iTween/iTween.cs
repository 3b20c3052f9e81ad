// Stand-in of iTween: a component on the object that moves its value linearly over frames and calls "onupdate"/"oncomplete" by name on the target.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop }
    public enum EaseType { linear }

    string kind;
    Hashtable args;
    float delay, duration, elapsed;
    bool begun, stopped, looping;
    Vector3 from3, to3;
    Quaternion rot0;
    float fromF, toF;
    Color fromC, toC;
    Component colored;
    PropertyInfo colorProp;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, "move");
    public static void RotateBy(GameObject target, Hashtable args) => Launch(target, args, "rotate");
    public static void ScaleFrom(GameObject target, Hashtable args) => Launch(target, args, "scale");
    public static void ColorTo(GameObject target, Hashtable args) => Launch(target, args, "color");
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, args, "value");

    public static void Stop(GameObject target)
    {
        foreach (var t in target.GetComponents<iTween>()) { t.stopped = true; Destroy(t); }
    }

    public static int Count(GameObject target)
    {
        int n = 0;
        foreach (var t in target.GetComponents<iTween>()) if (!t.stopped) n++;
        return n;
    }

    static void Launch(GameObject target, Hashtable given, string kind)
    {
        var h = new Hashtable();
        foreach (DictionaryEntry e in given) h[e.Key.ToString().ToLowerInvariant()] = e.Value;
        foreach (var old in target.GetComponents<iTween>()) if (old.kind == kind && !old.stopped) { old.stopped = true; Destroy(old); }
        var tw = target.AddComponent<iTween>();
        tw.kind = kind; tw.args = h;
        tw.delay = F(h, "delay", 0); tw.duration = F(h, "time", 1);
        tw.looping = h["looptype"]?.ToString() == "loop";
        if (tw.delay <= 0 && tw.duration <= 0) tw.Advance(0);
    }

    static float F(Hashtable h, string key, float otherwise) => h[key] == null ? otherwise : Convert.ToSingle(h[key]);

    void Update() { if (!stopped) Advance(Time.deltaTime); }

    void Advance(float dt)
    {
        elapsed += dt;
        if (elapsed < delay) return;
        if (!begun) { begun = true; Begin(); }
        // Progress is linear in time whatever "easetype" says, unlike iTween, whose default ease
        // is easeOutExpo.
        float p = duration <= 0 ? 1 : (elapsed - delay) / duration;
        if (looping && p >= 1) { p -= Mathf.Floor(p); elapsed = delay + p * duration; }
        p = Mathf.Clamp01(p);
        switch (kind)
        {
            case "move": transform.position = Vector3.Lerp(from3, to3, p); break;
            case "rotate": transform.localRotation = rot0 * Quaternion.Euler(to3 * p); break;
            case "scale": transform.localScale = Vector3.Lerp(from3, to3, p); break;
            case "color": colorProp?.SetValue(colored, Color.Lerp(fromC, toC, p)); break;
        }
        if (kind == "value") Message("onupdate", Mathf.Lerp(fromF, toF, p));
        if (p >= 1 && !looping)
        {
            stopped = true;
            Destroy(this);
            // Unlike iTween, no "oncompleteparams" value is passed along.
            Message("oncomplete");
        }
    }

    void Begin()
    {
        switch (kind)
        {
            case "move":
                from3 = transform.position;
                // Only x, y and z count here; iTween also moves to a "position" argument, which
                // this stub ignores.
                to3 = new Vector3(F(args, "x", from3.x), F(args, "y", from3.y), F(args, "z", from3.z));
                break;
            case "rotate":
                rot0 = transform.localRotation;
                to3 = new Vector3(F(args, "x", 0), F(args, "y", 0), F(args, "z", 0)) * 360f;
                break;
            case "scale":
                to3 = transform.localScale;
                from3 = args["scale"] is Vector3 s ? s : to3;
                break;
            case "color":
                foreach (var c in GetComponents<Component>())
                {
                    var prop = c.GetType().GetProperty("color", typeof(Color));
                    if (prop != null && prop.CanWrite) { colored = c; colorProp = prop; fromC = (Color)prop.GetValue(c); break; }
                }
                toC = args["color"] is Color col ? col : fromC;
                break;
            case "value":
                fromF = F(args, "from", 0); toF = F(args, "to", 0);
                break;
        }
    }

    // SendMessage-like: the named method on every script of the target ("…target" argument, else this object).
    void Message(string key, params object[] values)
    {
        string method = args[key] as string;
        if (string.IsNullOrEmpty(method)) return;
        var target = args[key + "target"] as GameObject ?? gameObject;
        if (!target) return;
        foreach (var mb in target.GetComponents<MonoBehaviour>()) Engine.Send(mb, method, values);
    }
}
