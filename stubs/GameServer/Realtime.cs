// Stand-in of the game server's realtime side: parties and messages written into the shared realtime tree, and a plain matchmaker.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    const int Searching = 1, InBattle = 2, TeamSize = 4, StartDelay = 5000;
    readonly object matching = new object();
    Timer matchmaker;
    int lastMatch;

    static IFirebase Tree(string path) => FirebaseDatabase.Root.Child(path);

    void NewParty(Account owner) => Tree("parties/" + owner.Party).SetValue(new JObject
    {
        ["id"] = owner.Party, ["ownerId"] = owner.Id, ["status"] = 0,
        ["created"] = JToken.FromObject(ServerValue.Timestamp), ["lastServerUpdate"] = JToken.FromObject(ServerValue.Timestamp)
    });

    void Deliver(JObject message) => Tree("messages/" + (string)message["destination"]).Push().SetValue(message);

    /// <summary>Every half second: the searching parties of each match type are shared out between red and blue
    /// (fewest players first, four at most a side; bots fill the rest in battle) in a container starting a few seconds later.</summary>
    void Matchmake()
    {
        if (!Monitor.TryEnter(matching)) return;
        try
        {
            var searching = (Tree("parties").GetValue().Value as JObject)?.Properties().Select(p => (JObject)p.Value)
                .Where(p => (int?)p["status"] == Searching && p["mmcId"] == null && p["players"] is JObject players && players.HasValues)
                .OrderByDescending(p => p["players"].Count()).ToList() ?? new List<JObject>();
            foreach (var group in searching.GroupBy(p => (int?)p["matchType"] ?? 0))
            {
                var red = new JArray();
                var blue = new JArray();
                int Size(JArray team) => team.Sum(p => p["players"].Count());
                var placed = new List<string>();
                foreach (var party in group)
                {
                    var team = Size(red) <= Size(blue) ? red : blue;
                    if (Size(team) + party["players"].Count() > TeamSize) continue;
                    var entry = (JObject)party.DeepClone();
                    entry["players"] = new JArray(((JObject)party["players"]).Properties().Select(p => p.Value));
                    team.Add(entry);
                    placed.Add((string)party["id"]);
                }
                if (placed.Count == 0) continue;
                string id = "m:" + Interlocked.Increment(ref lastMatch);
                long now = FirebaseDatabase.ServerTime;
                Tree("mmc/" + id).SetValue(new JObject
                {
                    ["id"] = id, ["currentMatch"] = id, ["redTeam"] = red, ["blueTeam"] = blue, ["startTime"] = now + StartDelay, ["lastServerUpdate"] = now
                });
                foreach (string party in placed)
                    Tree("parties/" + party).UpdateChildren(new Dictionary<string, object> { ["mmcId"] = id, ["status"] = InBattle });
            }
        }
        finally { Monitor.Exit(matching); }
    }
}
