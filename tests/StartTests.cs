/*
 * Runs the Login scene until the hero creation menu shows its class buttons. It then checks that
 * the menu and the game database both report a login, and that no exception was logged along the
 * way.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start: the host's Login scene against the server stand-in, as `dotnet run --project host` runs it.
public class StartTests : GameTest
{
    [Fact]
    public void LoginSceneChecksTheVersionLogsTheDeviceInAndShowsTheHeroCreationMenu()
    {
        var log = new System.Collections.Generic.List<string>();
        // Only messages of type Exception are kept, so warnings and errors do not fail the test.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) log.Add(text); };
        StartLogin();
        string[] classes = null;
        // Waits until exactly three class buttons have non-empty labels, capturing them for the
        // ordered comparison below.
        Until(() => (classes = Object.FindObjectsOfType<MenuClassBtn>().Select(b => b.CharClass.text).Where(t => t != "").ToArray()).Length == 3);

        Assert.True(UIHeroCustomizeMenu.Instance.isLoggedIn);
        Assert.True(EraDB.GameDatabase.IsLogin());
        Assert.Equal(new[] { "Barbarian", "Huntress", "Mage" }, classes);
        Assert.Empty(log);
    }
}
