using System.Diagnostics;
using System.Linq;
using System.Threading;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start: the host's Login scene against the server stand-in, as `dotnet run --project host` runs it.
public class StartTests : EngineTest
{
    [Fact]
    public void LoginSceneChecksTheVersionLogsTheDeviceInAndShowsTheHeroCreationMenu()
    {
        var server = new GameServer();
        Program.StartServer(server);
        var log = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) log.Add(text); };
        try
        {
            Scenes.Register();
            SceneManager.LoadScene("Login");
            string[] classes = null;
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20; Thread.Sleep(5))
            {
                Frames(1);
                classes = Object.FindObjectsOfType<MenuClassBtn>().Select(b => b.CharClass.text).Where(t => t != "").ToArray();
                if (classes.Length == 3) break;
            }

            Assert.True(UIHeroCustomizeMenu.Instance.isLoggedIn);
            Assert.True(EraDB.GameDatabase.IsLogin());
            Assert.Equal(new[] { "Barbarian", "Huntress", "Mage" }, classes);
            Assert.Empty(log);
        }
        finally
        {
            server.Stop();
            System.Environment.SetEnvironmentVariable("GAME_API_URL", null);
            System.Environment.SetEnvironmentVariable("http_proxy", null);
        }
    }
}
