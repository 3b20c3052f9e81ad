// The start: the server stand-in on 127.0.0.1, the game's scenes registered, "Login" loaded, 30 frames a second until
// Application.Quit or --seconds N; the screen's texts and the log go to the console.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // Starts the server stand-in and points the game's requests (GAME_API_URL) and plain-http traffic (the proxy) at it.
    public static string StartServer(GameServer server)
    {
        string url = server.Start();
        Environment.SetEnvironmentVariable("GAME_API_URL", url);
        Environment.SetEnvironmentVariable("http_proxy", url);
        HttpClient.DefaultProxy = new WebProxy(url) { BypassProxyOnLocal = true };
        return url;
    }

    // The user's part, read from lines: "Type.Method [argument]" calls that public method of the first active object holding
    // the component ("Type[label]" the first showing that text, "Type(name)" the one on that object or at that place among
    // its kind), as its button would; "ObjectName=text" types into that active InputField; "open Name" and "close Name" show
    // or hide that object as a scene button does; "press Label" clicks the active Button showing that text or so named (else
    // the first beside such a text, as a list row's); "toggle Name on|off" switches that Toggle; "key KeyCode" presses a key;
    // "joystick x,y seconds" holds the move joystick of the player's hero; "drag Name x,y seconds" holds that ability button
    // dragged that way (a fraction of its radius) and releases it; "pause" and "resume" send the app's pause;
    // "Name> METHOD /path {json}" plays another user (made on first use with a hero) through the server, where "$me" is this
    // device's user id and "$field" a field of that user's earlier replies; "Name> SET path {json}" is that user's client
    // writing into the realtime tree. As a person would, each line waits until neither
    // the line before nor the loading screen was on for a second and its object is active, or is given up ten seconds later.
    // Call once a frame.
    public static Action User(TextReader input)
    {
        var lines = new System.Collections.Concurrent.ConcurrentQueue<string>();
        new Thread(() => { for (string l; (l = input.ReadLine()) != null;) if (l.Trim() != "") lines.Enqueue(l.Trim()); }) { IsBackground = true }.Start();
        int frames = 0;
        return () =>
        {
            if (UnityEngine.Object.FindObjectOfType<GameUI.LoadScreen>() != null) frames = 0;
            if (held > 0 && --held == 0) release();
            if (held > 0) frames = 0;
            if (!lines.TryPeek(out string line) || ++frames < 30) return;
            bool done = Do(line);
            if (!done && frames < 330) return;
            if (!done) Console.WriteLine("Host: nothing active for '" + line + "', line given up");
            lines.TryDequeue(out line);
            frames = 0;
        };
    }

    static int held;
    static Action release;
    static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });
    static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>> others =
        new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>();

    // The move joystick set to a direction (zero lets go), as a thumb on it would.
    static void Joystick(Vector2 to)
    {
        ETCInput.SetAxis("Horizontal", to.x);
        ETCInput.SetAxis("Vertical", to.y);
        (to == Vector2.zero ? UIManager.Instance.MoveJoystick.onMoveEnd : UIManager.Instance.MoveJoystick.onMoveStart).Invoke();
    }

    // Another user's request to the server, sent as that user's client would; its reply's fields are kept for later lines.
    // "SET path {json}" writes the value into the realtime tree instead, as that user's client would ("$now" is the server time).
    static void Other(string name, string method, string path, string body)
    {
        if (!others.TryGetValue(name, out var vars))
        {
            others[name] = vars = new System.Collections.Generic.Dictionary<string, string>();
            Other(name, "POST", "/users/uuid", "{\"uuid\":\"device-" + name + "\"}");
            Other(name, "POST", "/users/$user_id", "{\"name\":\"" + name + "\"}");
            Other(name, "POST", "/character", "{\"type\":1}");
            vars["hero"] = vars["id"];
        }
        vars["me"] = EraDB.GameDatabase == null ? "0" : EraDB.GameDatabase.CurrentUserID.ToString();
        vars["now"] = FirebaseDatabase.ServerTime.ToString(CultureInfo.InvariantCulture);
        string Fill(string text) => Regex.Replace(text ?? "", @"\$(\w+)", m => vars.TryGetValue(m.Groups[1].Value, out var v) ? v : m.Value);
        if (method == "SET")
        {
            Console.WriteLine("Host: " + name + " SET " + Fill(path) + " " + Fill(body));
            FirebaseDatabase.Root.Child(Fill(path)).SetValue(Newtonsoft.Json.Linq.JToken.Parse(Fill(body)));
            return;
        }
        var request = new HttpRequestMessage(new HttpMethod(method), Environment.GetEnvironmentVariable("GAME_API_URL") + Fill(path));
        if (vars.ContainsKey("key")) request.Headers.Add("X-Authentication", vars["user_id"] + "," + vars["key"]);
        if (body != null) request.Content = new StringContent(Fill(body), System.Text.Encoding.UTF8, "application/json");
        var answer = http.Send(request);
        string text = answer.Content.ReadAsStringAsync().Result;
        Console.WriteLine("Host: " + name + " " + method + " " + Fill(path) + " -> " + (int)answer.StatusCode + " " + text);
        var reply = Newtonsoft.Json.Linq.JToken.Parse(text == "" ? "null" : text);
        if ((reply is Newtonsoft.Json.Linq.JArray list && list.Count > 0 ? list[0] : reply) is Newtonsoft.Json.Linq.JObject fields)
            foreach (var f in fields.Properties()) if (f.Value is Newtonsoft.Json.Linq.JValue v) vars[f.Name] = v.ToString(CultureInfo.InvariantCulture);
    }

    // Every object of the scene, shown or hidden.
    static System.Collections.Generic.IEnumerable<Transform> All() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(t => t.GetComponentsInChildren<Transform>(true));

    public static bool Do(string line)
    {
        var word = Regex.Match(line, @"^(open|close|press|toggle|key|joystick|drag|pause|resume) ?(.*)$");
        if (word.Success)
        {
            string what = word.Groups[2].Value;
            switch (word.Groups[1].Value)
            {
                case "open":
                case "close":
                    var shown = All().FirstOrDefault(t => t.name == what);
                    if (shown == null) return false;
                    Console.WriteLine("Host: " + line);
                    shown.gameObject.SetActive(word.Groups[1].Value == "open");
                    return true;
                case "press":
                    var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.interactable).ToArray();
                    var button = buttons.FirstOrDefault(b => b.name == what || b.GetComponentsInChildren<Text>().Any(t => t.text == what))
                        ?? buttons.FirstOrDefault(b => b.transform.parent != null && b.transform.parent.GetComponentsInChildren<Text>().Any(t => t.text == what));
                    if (button == null) return false;
                    Console.WriteLine("Host: " + line);
                    button.onClick.Invoke();
                    return true;
                case "toggle":
                    var parts = what.Split(' ');
                    var toggle = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == parts[0]);
                    if (toggle == null) return false;
                    Console.WriteLine("Host: " + line);
                    toggle.isOn = parts.Last() == "on";
                    return true;
                case "key":
                    Console.WriteLine("Host: " + line);
                    Input.PressKey(Enum.Parse<KeyCode>(what));
                    return true;
                case "joystick":
                case "drag":
                    if (Hero.LocalHero == null || UIManager.Instance == null) return false;
                    var drag = word.Groups[1].Value == "drag" ? what.Split(' ')[0] : null;
                    var ability = UnityEngine.Object.FindObjectsOfType<UIAbilityButton>().FirstOrDefault(b => b.name == drag);
                    if (drag != null && ability == null) return false;
                    var xy = what.Substring(drag?.Length ?? 0).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    Console.WriteLine("Host: " + line);
                    if (ability == null)
                    {
                        Joystick(new Vector2(xy[0], xy[1]));
                        release = () => Joystick(Vector2.zero);
                    }
                    else
                    {
                        ability.OnPointerDown();
                        ability.OnDrag(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = ability.startPos + new Vector2(xy[0], xy[1]) * ability.joystickRadius });
                        release = ability.OnPointerUp;
                    }
                    held = Math.Max(1, (int)(xy[2] * 30));
                    return true;
                default:
                    Console.WriteLine("Host: " + line);
                    Engine.Broadcast("OnApplicationPause", word.Groups[1].Value == "pause");
                    return true;
            }
        }
        var other = Regex.Match(line, @"^(\w+)> (\w+) (\S+)(?: (.*))?$");
        if (other.Success)
        {
            Other(other.Groups[1].Value, other.Groups[2].Value, other.Groups[3].Value, other.Groups[4].Success ? other.Groups[4].Value : null);
            return true;
        }
        var typing = Regex.Match(line, @"^([^=\s\[]+)=(.*)$");
        if (typing.Success)
        {
            var field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == typing.Groups[1].Value);
            if (field == null) return false;
            Console.WriteLine("Host: " + line);
            field.text = typing.Groups[2].Value;
            return true;
        }
        var call = Regex.Match(line, @"^([\w.]+)(?:\[(.*)\]|\((.*)\))?\.(\w+)(?: (.*))?$");
        string typeName = call.Groups[1].Value, label = call.Groups[2].Success ? call.Groups[2].Value : null, arg = call.Groups[5].Success ? call.Groups[5].Value : null;
        string at = call.Groups[3].Success ? call.Groups[3].Value : null;
        Type type = typeof(EraDB).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
        var found = type == null ? new UnityEngine.Object[0] : UnityEngine.Object.FindObjectsOfType(type)
            .Where(o => (label == null || ((Component)o).GetComponentsInChildren<Text>().Any(t => t.text == label)) && (at == null || int.TryParse(at, out _) || o.name == at)).ToArray();
        var target = at != null && int.TryParse(at, out int place) ? found.ElementAtOrDefault(place) : found.FirstOrDefault();
        if (target == null) return false;
        var method = type.GetMethods().FirstOrDefault(m => m.Name == call.Groups[4].Value && m.GetParameters().Count(p => !p.IsOptional) <= (arg == null ? 0 : 1));
        if (method == null)
        {
            Console.WriteLine("Host: " + typeName + " has no public method " + call.Groups[4].Value + ", line skipped");
            return true;
        }
        var args = method.GetParameters().Select((p, i) => i == 0 && arg != null
            ? (p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, arg) : Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture))
            : p.DefaultValue).ToArray();
        Console.WriteLine("Host: " + line);
        try { method.Invoke(target, args); }
        catch (System.Reflection.TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
        return true;
    }

    static void Main(string[] args)
    {
        int at = Array.IndexOf(args, "--seconds");
        double seconds = at >= 0 && at + 1 < args.Length ? double.Parse(args[at + 1], CultureInfo.InvariantCulture) : double.PositiveInfinity;
        var server = new GameServer();
        StartServer(server);
        // The server keeps its accounts in memory, so each run is a new device with its own PlayerPrefs.
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "arena-host", Guid.NewGuid().ToString("N"));
        Engine.ShowScreen = true;
        Scenes.Register();
        SceneManager.LoadScene("Login");
        var user = User(Console.IsInputRedirected ? Console.In : TextReader.Null);
        var clock = Stopwatch.StartNew();
        for (int frame = 1; !Engine.QuitRequested && frame <= seconds * 30; frame++)
        {
            Engine.Step(1f / 30);
            user();
            var wait = TimeSpan.FromSeconds(frame / 30.0) - clock.Elapsed;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }
        server.Stop();
        Directory.Delete(Engine.PersistentDataPath, true);
    }
}
