using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Base of the job tests: a fresh engine, the server stand-in on 127.0.0.1 with the game pointed at it as the host does,
// an empty realtime tree; Until runs frames until the player would see the result; Call plays a second user through the
// server's own paths.
public abstract class GameTest : EngineTest
{
    protected readonly GameServer Server = new GameServer();
    protected readonly string Url;
    readonly IWebProxy proxy = HttpClient.DefaultProxy;
    static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });

    protected class User { public int Id, Hero; public string Key, Name; }

    protected GameTest()
    {
        FirebaseDatabase.Reset();
        Url = Program.StartServer(Server);
    }

    public override void Dispose()
    {
        Server.Stop();
        HttpClient.DefaultProxy = proxy;
        Environment.SetEnvironmentVariable("GAME_API_URL", null);
        Environment.SetEnvironmentVariable("http_proxy", null);
        FirebaseDatabase.Reset();
        // The other users the input lines played belong to this test's server.
        ((System.Collections.IDictionary)typeof(Program).GetField("others", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
        // Popups a test's messages left queued would show first in the next test.
        ((System.Collections.Generic.Queue<Message>)typeof(SocialPopupNotification)
            .GetField("_queue", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
        base.Dispose();
    }

    // The host's scenes, starting at "Login" as the start command does.
    protected static void StartLogin()
    {
        Scenes.Register();
        SceneManager.LoadScene("Login");
    }

    protected static void Until(Func<bool> done, int seconds = 20, float frame = 1f / 30)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            Frames(1, frame);
            System.Threading.Thread.Sleep(5);
        }
    }

    // A user's input line, played as the host plays it (host/Program.cs) once its object is there.
    protected static void Line(string line) => Until(() => Program.Do(line));

    protected JToken Call(User u, string method, string path, object body = null)
    {
        var rq = new HttpRequestMessage(new HttpMethod(method), Url + path);
        if (u != null) rq.Headers.Add("X-Authentication", u.Id + "," + u.Key);
        if (body != null) rq.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        var resp = http.Send(rq);
        string text = resp.Content.ReadAsStringAsync().Result;
        Assert.True(resp.IsSuccessStatusCode, path + ": " + text);
        return JToken.Parse(text);
    }

    // A device account with a name and a hero of the given class, made through the server as another client would.
    protected User NewUser(string name, int classId = 1)
    {
        var login = Call(null, "POST", "/users/uuid", new { uuid = "device-" + name });
        var u = new User { Id = (int)login["user_id"], Key = (string)login["key"], Name = name };
        Call(u, "POST", "/users/" + u.Id, new { name });
        u.Hero = (int)Call(u, "POST", "/character", new { type = classId })["id"];
        return u;
    }

    // This device's own account, as its login will find it: named, with a hero of the class.
    protected User ThisDevice(string name, int classId)
    {
        string hash = (string)Call(null, "POST", "/uuid/generate", new { unity_uuid = SystemInfo.deviceUniqueIdentifier })["hash"];
        var login = Call(null, "POST", "/users/uuid", new { uuid = hash });
        var me = new User { Id = (int)login["user_id"], Key = (string)login["key"], Name = name };
        Call(me, "POST", "/users/" + me.Id, new { name });
        me.Hero = (int)Call(me, "POST", "/character", new { type = classId })["id"];
        return me;
    }

    protected void EquipThreeSkills(User me)
    {
        foreach (var s in Call(me, "GET", "/character/skill/" + me.Hero)["ids"].Take(3))
            Call(me, "POST", "/character/skill/equip", new { id = me.Hero, abilityid = (int)s });
    }

    // This device's account whose hero wears its first weapon (or Weapon, when set, bought before the skills) and three
    // skills: its first three, or the ones given, bought at the level and with the gold they need.
    protected int Weapon;
    protected User ThisDeviceWithAHero(string name, int classId, params int[] skills)
    {
        var me = ThisDevice(name, classId);
        Call(me, "POST", "/character/wearitem", new { id = me.Hero, itemid = (int)Call(me, "GET", "/character/getinventory/" + me.Hero)[0]["itemId"], slot = 0 });
        if (skills.Length == 0) EquipThreeSkills(me);
        else Call(me, "POST", "/character/data/update", new { id = me.Hero, experience = LevelsXP.ExpForLevel(16) + 1, gold = 100000, kills = 0, deaths = 0, wins = 0, losses = 0, medals = 0 });
        if (Weapon > 0)
        {
            Call(me, "POST", "/character/iapp/weapon/buy", new { id = me.Hero, weapon = Weapon });
            Call(me, "POST", "/character/wearitem", new { id = me.Hero, itemid = Weapon, slot = 0 });
        }
        var owned = Call(me, "GET", "/character/skill/" + me.Hero)["ids"].Select(s => (int)s).ToArray();
        foreach (var s in skills)
        {
            if (!owned.Contains(s)) Call(me, "POST", "/character/skill/buy", new { id = me.Hero, abilityid = s });
            Call(me, "POST", "/character/skill/equip", new { id = me.Hero, abilityid = s });
        }
        return me;
    }
}
