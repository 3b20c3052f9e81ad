// Stand-in of the game server's realtime side: parties and messages written into the shared realtime tree, and a plain matchmaker.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    const int Searching = 1, InBattle = 2, Terminated = 10, TeamSize = 4, StartDelay = 5000, FillWait = 999;
    readonly object matching = new object();
    Timer matchmaker;
    int lastMatch;
    string filling;

    /// <summary>The party the account is in now: the latest one listing it that is not terminated.</summary>
    string PartyOf(Account a) => (Tree("parties").GetValue().Value as JObject)?.Properties()
        .LastOrDefault(p => p.Value["players"]?[a.Id.ToString()] != null && (int?)p.Value["status"] != Terminated)?.Name;

    static IFirebase Tree(string path) => FirebaseDatabase.Root.Child(path);

    /// <summary>A new party listing its maker, with the entry the game's client writes for itself (PartyPlayer): the hero's
    /// id, class, level, worn skills (empty slots 0) and the items worn in each slot.</summary>
    void NewParty(Account owner, Hero hero) => Tree("parties/" + owner.Party).SetValue(new JObject
    {
        ["id"] = owner.Party, ["ownerId"] = owner.Id, ["status"] = 0,
        ["created"] = JToken.FromObject(ServerValue.Timestamp), ["lastServerUpdate"] = JToken.FromObject(ServerValue.Timestamp),
        ["players"] = new JObject
        {
            [owner.Id.ToString()] = new JObject
            {
                ["id"] = owner.Id, ["name"] = owner.Name, ["lastPing"] = JToken.FromObject(ServerValue.Timestamp),
                ["character"] = JObject.FromObject(new
                {
                    id = hero.Id, type = hero.Type, level = Level(hero.Exp), visibleSkills = hero.Worn.Concat(Enumerable.Repeat(0, SkillSlots)).Take(SkillSlots),
                    visibleItems = new[] { 0, 1 }.Select(slot => hero.Equipped.TryGetValue(slot, out int item) ? item : 0)
                })
            }
        }
    });

    void Deliver(JObject message) => Tree("messages/" + (string)message["destination"]).Push().SetValue(message);

    /// <summary>Every half second: the searching parties of each match type are shared out between red and blue
    /// (fewest players first, four at most a side; bots fill the rest in battle) in a container starting a few seconds later.
    /// A Clan War container is filled as parties search, four parties a side, a clan to a side; while it fills, its start
    /// stays under a second ahead (the client shows "Waiting for match fill!"), and once full it starts a few seconds later.</summary>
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
                bool war = group.Key == ClanWar;
                var open = war && filling != null ? (JObject)Tree("mmc/" + filling).GetValue().Value : null;
                var red = (JArray)open?["redTeam"] ?? new JArray();
                var blue = (JArray)open?["blueTeam"] ?? new JArray();
                int Weight(JToken p) => war ? 1 : p["players"].Count();
                int Size(JArray team) => team.Sum(Weight);
                int Clan(JToken p) => accounts.TryGetValue((int)p["ownerId"], out var owner) ? owner.Clan : 0;
                var placed = new List<string>();
                foreach (var party in group)
                {
                    var team = !war ? (Size(red) <= Size(blue) ? red : blue) : new[] { red, blue }.FirstOrDefault(t => t.Count == 0 || Clan(t[0]) == Clan(party));
                    if (team == null || Size(team) + Weight(party) > TeamSize) continue;
                    var entry = (JObject)party.DeepClone();
                    entry["players"] = new JArray(((JObject)party["players"]).Properties().Select(p => p.Value));
                    team.Add(entry);
                    placed.Add((string)party["id"]);
                }
                if (placed.Count == 0) continue;
                string id = open != null ? filling : "m:" + Interlocked.Increment(ref lastMatch);
                bool waiting = war && Size(red) + Size(blue) < 2 * TeamSize;
                filling = waiting ? id : war ? null : filling;
                long now = FirebaseDatabase.ServerTime;
                Tree("mmc/" + id).SetValue(new JObject
                {
                    ["id"] = id, ["currentMatch"] = id, ["redTeam"] = red, ["blueTeam"] = blue, ["startTime"] = now + (waiting ? FillWait : StartDelay), ["lastServerUpdate"] = now
                });
                foreach (string party in placed)
                    Tree("parties/" + party).UpdateChildren(new Dictionary<string, object> { ["mmcId"] = id, ["status"] = InBattle });
            }
        }
        finally { Monitor.Exit(matching); }
    }
}
