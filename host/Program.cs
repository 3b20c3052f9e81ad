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
    // the component ("Type[label]" the first showing that text), as its button would; "ObjectName=text" types into that active
    // InputField. As a person would, each line waits until neither the line before nor the loading screen was on for a
    // second and its object is active, or is given up ten seconds later. Call once a frame.
    public static Action User(TextReader input)
    {
        var lines = new System.Collections.Concurrent.ConcurrentQueue<string>();
        new Thread(() => { for (string l; (l = input.ReadLine()) != null;) if (l.Trim() != "") lines.Enqueue(l.Trim()); }) { IsBackground = true }.Start();
        int frames = 0;
        return () =>
        {
            if (UnityEngine.Object.FindObjectOfType<GameUI.LoadScreen>() != null) frames = 0;
            if (!lines.TryPeek(out string line) || ++frames < 30) return;
            bool done = Do(line);
            if (!done && frames < 330) return;
            if (!done) Console.WriteLine("Host: nothing active for '" + line + "', line given up");
            lines.TryDequeue(out line);
            frames = 0;
        };
    }

    static bool Do(string line)
    {
        var typing = Regex.Match(line, @"^([^=\s\[]+)=(.*)$");
        if (typing.Success)
        {
            var field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == typing.Groups[1].Value);
            if (field == null) return false;
            Console.WriteLine("Host: " + line);
            field.text = typing.Groups[2].Value;
            return true;
        }
        var call = Regex.Match(line, @"^([\w.]+)(?:\[(.*)\])?\.(\w+)(?: (.*))?$");
        string typeName = call.Groups[1].Value, label = call.Groups[2].Success ? call.Groups[2].Value : null, arg = call.Groups[4].Success ? call.Groups[4].Value : null;
        Type type = typeof(EraDB).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
        var target = type == null ? null : UnityEngine.Object.FindObjectsOfType(type)
            .FirstOrDefault(o => label == null || ((Component)o).GetComponentsInChildren<Text>().Any(t => t.text == label));
        if (target == null) return false;
        var method = type.GetMethods().First(m => m.Name == call.Groups[3].Value && m.GetParameters().Count(p => !p.IsOptional) <= (arg == null ? 0 : 1));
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
