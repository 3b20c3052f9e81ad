using System.Linq;
using GameUI;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class InventoryShopTests : GameTest
{
    readonly ITestOutputHelper output;
    public InventoryShopTests(ITestOutputHelper o) { output = o; }

    // This device's account on the server, named and with a hero, as an earlier session of the game left it.
    User DeviceUser(string name, int classId = 1)
    {
        string hash = (string)Call(null, "POST", "/uuid/generate", new { unity_uuid = SystemInfo.deviceUniqueIdentifier })["hash"];
        var login = Call(null, "POST", "/users/uuid", new { uuid = hash });
        var u = new User { Id = (int)login["user_id"], Key = (string)login["key"], Name = name };
        Call(u, "POST", "/users/" + u.Id, new { name });
        u.Hero = (int)Call(u, "POST", "/character", new { type = classId })["id"];
        return u;
    }

    [Fact]
    public void Probe()
    {
        var log = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (text, stack, type) => log.Add(type + ": " + text + (type == LogType.Exception ? stack : ""));
        var u = DeviceUser("Tess");
        Engine.ShowScreen = true;
        StartLogin();
        MenuCharBtn btn = null;
        try {
        Until(() => (btn = Object.FindObjectsOfType<MenuCharBtn>().FirstOrDefault(b => b.char_id == u.Hero)) != null);
        btn.InputAction();
        Until(() => HeroInventory.Exists() && HeroInventory.Instance().EquippedItems.Any(i => i != null), 15); Frames(30); }
        finally { foreach (var l in log) output.WriteLine(l); }
    }
}
