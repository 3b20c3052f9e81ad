// The start: the server stand-in on 127.0.0.1, the game's scenes registered, "Login" loaded, 30 frames a second until
// Application.Quit or --seconds N; the screen's texts and the log go to the console.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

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
        var clock = Stopwatch.StartNew();
        for (int frame = 1; !Engine.QuitRequested && frame <= seconds * 30; frame++)
        {
            Engine.Step(1f / 30);
            var wait = TimeSpan.FromSeconds(frame / 30.0) - clock.Elapsed;
            if (wait > TimeSpan.Zero) Thread.Sleep(wait);
        }
        server.Stop();
        Directory.Delete(Engine.PersistentDataPath, true);
    }
}
