// Stand-in of the game server's social paths: parties, match join and counts, clans, messages, news, daily challenges and chests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    const int MatchTypes = 3, ClanWar = 1, MaxMembers = 30;
    const int InviteToClan = 3, RequestToJoinClan = 4, JoinedClan = 5;
    static readonly (int Type, int Count, string Text, string Stat)[] Challenges =
    {
        (1, 10, "Defeat 10 opponents", "Opponents defeated: {current}/10"),
        (2, 3, "Play 3 matches", "Matches played: {current}/3"),
        (3, 2, "Win 2 matches", "Matches won: {current}/2"),
    };

    class Clan
    {
        public int Id, Owner, Type;
        public string Name, Motto;
        public List<int> Members = new List<int>();
    }

    readonly Dictionary<int, Clan> clans = new Dictionary<int, Clan>();

    /// <summary>Messages sent through /message, by destination ("userId:7", "global:all", "clan:3", "party:p:5").</summary>
    public readonly Dictionary<string, List<JObject>> Messages = new Dictionary<string, List<JObject>>();

    int Medals(Account a) => heroes.Values.Where(h => h.User == a.Id).Sum(h => h.Medals);
    int Medals(Clan c) => c.Members.Sum(m => Medals(accounts[m]));
    List<Clan> ClanBoard() => clans.Values.OrderByDescending(Medals).ThenBy(c => c.Id).ToList();
    List<Account> PlayerBoard() => accounts.Values.Where(a => a.Name != "").OrderByDescending(Medals).ThenBy(a => a.Id).ToList();

    object Score(Clan c) => new
    {
        id = c.Id, name = c.Name, motto = c.Motto, rank = ClanBoard().IndexOf(c) + 1, medals = Medals(c),
        members = c.Members.Count, maxMembers = MaxMembers, ownerId = c.Owner, type = c.Type
    };

    object Score(Account a, int rank) => new
    {
        id = a.Id, name = a.Name, motto = clans.TryGetValue(a.Clan, out var c) ? c.Name : "", rank, medals = Medals(a),
        members = 0, maxMembers = 0, ownerId = a.Id, type = 0
    };

    Clan MyClan(Req r) => clans.TryGetValue(r.User.Clan, out var c) ? c : throw new Refusal(409, "you are not in a clan");

    void Send(int type, string destination, string content, Account from)
    {
        var message = JObject.FromObject(new
        {
            handled = 0, createdAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), type, fromName = from.Name, fromId = from.Id, content, destination
        });
        if (Messages.TryGetValue(destination, out var list)) list.Add(message);
        else Messages[destination] = new List<JObject> { message };
        Deliver(message);
    }

    void SocialRoutes()
    {
        On("POST", "/party", r =>
        {
            var hero = MyHero(r, r.I("character_id"));
            r.User.Party = "p:" + NewId();
            NewParty(r.User, hero);
            return new { party_key = r.User.Party };
        });

        On("GET", "/party", r =>
        {
            var a = ByName(r.Q("username")) ?? throw new Refusal(404, "no player named " + r.Q("username"));
            return PartyOf(a) is string party ? new { party_key = party } : throw new Refusal(404, a.Name + " is in no party");
        });

        On("POST", "/match/selectgamemode", r =>
        {
            MyHero(r, r.I("id"));
            int mode = r.I("gamemode");
            if (mode < 0 || mode >= MatchTypes) throw new Refusal(400, "no match type " + mode);
            if (mode == ClanWar && !clans.ContainsKey(r.User.Clan)) throw new Refusal(403, "clan wars need a clan");
            string party = PartyOf(r.User) ?? throw new Refusal(409, "you are in no party");
            r.User.Match = mode;
            // The party searches this mode and is put into a match before the answer, so the client has its container.
            lock (matching)
            {
                Tree("parties/" + party).UpdateChildren(new Dictionary<string, object> { ["matchType"] = mode, ["status"] = Searching, ["mmcId"] = null });
                Matchmake();
            }
            return Ok;
        });

        On("GET", "/stats/playercountmatch", r =>
        {
            var online = accounts.Values.Where(Online).ToList();
            return new
            {
                players = online.Count, lobbyPlayers = online.Count(a => a.Match < 0), matchPlayers = online.Count(a => a.Match >= 0),
                forumPlayers = 0,
                playersFromClanPlayingClanwars = online.Count(a => a.Match == ClanWar && a.Clan != 0 && a.Clan == r.User.Clan),
                playersPerMatchType = Enumerable.Range(0, MatchTypes).Select(t => online.Count(a => a.Match == t)).ToArray()
            };
        });

        On("GET", "/clans", r =>
        {
            string search = r.Q("search");
            bool Matches(string name) => string.IsNullOrEmpty(search) || name.Contains(search, StringComparison.OrdinalIgnoreCase);
            switch (r.Q("type"))
            {
                case "0": return ClanBoard().Where(c => Matches(c.Name)).Select(Score).ToList();
                case "1": return PlayerBoard().Select((a, i) => (a, i)).Where(x => Matches(x.a.Name)).Select(x => Score(x.a, x.i + 1)).ToList();
                case "2":
                    return PlayerBoard().Where(a => a == r.User || r.User.Friends.Contains(a.Id)).Select((a, i) => (a, i))
                        .Where(x => Matches(x.a.Name)).Select(x => Score(x.a, x.i + 1)).ToList();
                case "3": return clans.Values.Where(c => c.Id == r.User.Clan).Select(Score).ToList();
                case "4": return clans.Values.Where(c => c.Id.ToString() == search || Eq(c.Name, search)).Select(Score).ToList();
                default: throw new Refusal(400, "no clan list of type " + r.Q("type"));
            }
        });

        On("POST", "/clans", r =>
        {
            if (clans.ContainsKey(r.User.Clan)) throw new Refusal(409, "you are already in a clan");
            var c = new Clan { Id = NewId(), Owner = r.User.Id };
            EditClan(c, r);
            c.Members.Add(r.User.Id);
            clans[c.Id] = c;
            r.User.Clan = c.Id;
            return Score(c);
        });

        On("POST", "/clans/update", r =>
        {
            var c = MyClan(r);
            if (c.Owner != r.User.Id) throw new Refusal(403, "only the clan's owner can edit it");
            EditClan(c, r);
            return Score(c);
        });

        On("GET", "/clans/{id}/members", r =>
        {
            if (!clans.TryGetValue(r.Seg, out var c)) throw new Refusal(404, "no clan " + r.Seg);
            var board = PlayerBoard();
            return c.Members.Select(m => accounts[m])
                .Select(a => new { id = a.Id, name = a.Name, medals = Medals(a), globalRank = board.IndexOf(a) + 1, online = Online(a) }).ToList();
        });

        On("POST", "/clans/requestinvite", r =>
        {
            if (!clans.TryGetValue(r.I("clan_id"), out var c)) throw new Refusal(404, "no clan " + r.I("clan_id"));
            if (clans.ContainsKey(r.User.Clan)) throw new Refusal(409, "you are already in a clan");
            if (c.Members.Count >= MaxMembers) throw new Refusal(409, c.Name + " is full");
            bool invited = Messages.TryGetValue("userId:" + r.User.Id, out var inbox)
                && inbox.Any(m => (int)m["type"] == InviteToClan && ((string)m["content"]).StartsWith(c.Id + ","));
            if (c.Type != 0 && !invited)
            {
                Send(RequestToJoinClan, "userId:" + c.Owner, r.User.Name, r.User);
                return new { result = "request_sent" };
            }
            c.Members.Add(r.User.Id);
            r.User.Clan = c.Id;
            Send(JoinedClan, "clan:" + c.Id, r.User.Name + " joined " + c.Name, r.User);
            return new { result = "joined_succesfully" };
        });

        On("POST", "/clans/leave", r =>
        {
            var c = MyClan(r);
            c.Members.Remove(r.User.Id);
            r.User.Clan = 0;
            if (c.Members.Count == 0) clans.Remove(c.Id);
            else if (c.Owner == r.User.Id) c.Owner = c.Members[0];
            return Ok;
        });

        On("POST", "/message", r =>
        {
            string to = r.S("destination") ?? "";
            var m = Regex.Match(to, @"^(userId:(\d+)|clan:(\d+)|global:all|party:.+)$");
            if (!m.Success) throw new Refusal(400, "unknown destination " + to);
            if (m.Groups[2].Success && !accounts.ContainsKey(int.Parse(m.Groups[2].Value))) throw new Refusal(404, "no such user");
            if (m.Groups[3].Success && !clans.ContainsKey(int.Parse(m.Groups[3].Value))) throw new Refusal(404, "no such clan");
            Send(r.I("type"), to, r.S("content") ?? "", r.User);
            return Ok;
        });

        On("GET", "/announce", r =>
        {
            var post = news.Last;
            return new { title = (string)post["title"], announcement = (string)post["text"], imageLink = "", link = r.Base + PostPath(news.Count - 1) };
        }, false);

        On("GET", "/index.php", r => r.Query.Keys.Any(k => k.EndsWith(".rss")) ? Feed(r.Base) : throw new Refusal(404, "no such page"), false);

        On("GET", "/rewards", r =>
        {
            var h = MyHero(r, int.TryParse(r.Q("charId"), out int id) ? id : throw new Refusal(400, "missing charId"));
            var (task, challenge, left) = Today(h);
            bool done = h.Done == task;
            return new
            {
                currentChallenge = done ? null : (object)new
                {
                    type = challenge.Type, taskId = task, secondsLeft = left, count = challenge.Count,
                    description = challenge.Text, statDescription = challenge.Stat
                },
                availableChests = h.Chests, secondsUntilNextTask = done ? left : 0
            };
        });

        On("POST", "/rewards/complete", r =>
        {
            var h = MyHero(r, r.I("charId"));
            string task = Today(h).Task;
            if (r.S("taskId") != task) throw new Refusal(404, "task " + r.S("taskId") + " is not today's task");
            if (h.Done == task) throw new Refusal(409, "task " + task + " is already completed");
            h.Done = task;
            h.Chests++;
            return new { availableChests = h.Chests };
        });

        On("POST", "/rewards/open", r =>
        {
            var h = MyHero(r, r.I("charId"));
            if (h.Chests == 0) throw new Refusal(409, "no chest to open");
            int level = Level(h.Exp), gold = 100 * level, exp = 250 * level, rubies = 1 + level / 5;
            h.Chests--;
            h.Gold += gold;
            h.Exp += exp;
            r.User.Rubies += rubies;
            return new { rubiesGiven = rubies, goldGiven = gold, expGiven = exp };
        });

        On("POST", "/rewards/delete", r =>
        {
            var h = MyHero(r, r.I("charId"));
            h.Chests = 0;
            h.Done = null;
            return Ok;
        });
    }

    void EditClan(Clan c, Req r)
    {
        string name = (r.S("clan_name") ?? "").Trim();
        int type = r.I("type");
        if (name.Length < 3 || name.Length > 24) throw new Refusal(400, "a clan name has 3 to 24 characters");
        if (clans.Values.Any(x => x != c && Eq(x.Name, name))) throw new Refusal(409, "the clan name " + name + " is taken");
        if (type != 0 && type != 1) throw new Refusal(400, "a clan is public (0) or private (1)");
        c.Name = name;
        c.Motto = r.S("clan_motto") ?? "";
        c.Type = type;
    }

    /// <summary>Today's challenge of a hero: one a day, its task id naming the day and the hero.</summary>
    static (string Task, (int Type, int Count, string Text, string Stat) Challenge, long Left) Today(Hero h)
    {
        var now = DateTime.UtcNow;
        long day = (long)(now.Date - DateTime.UnixEpoch).TotalDays;
        return (day + "-" + h.Id, Challenges[(day + h.Id) % Challenges.Length], (long)(now.Date.AddDays(1) - now).TotalSeconds);
    }

    static string PostPath(int index) => "/index.php?threads/post." + (index + 1);

    string Feed(string site)
    {
        XNamespace dc = "http://purl.org/dc/elements/1.1/", content = "http://purl.org/rss/1.0/modules/content/";
        string Date(JToken post) => ((DateTime)post["date"]).ToUniversalTime().ToString("r");
        return new XElement("rss", new XAttribute("version", "2.0"),
            new XAttribute(XNamespace.Xmlns + "dc", dc), new XAttribute(XNamespace.Xmlns + "content", content),
            new XElement("channel",
                new XElement("title", "Developer blog"), new XElement("link", site + "/index.php?forums/developer-blog.8/"),
                new XElement("description", "News from the developers"), new XElement("lastBuildDate", Date(news.Last)),
                news.Select((p, i) => new XElement("item",
                    new XElement("title", (string)p["title"]), new XElement("link", site + PostPath(i)),
                    new XElement(dc + "creator", (string)p["author"]), new XElement("author", (string)p["author"]),
                    new XElement("guid", site + PostPath(i)), new XElement("pubDate", Date(p)),
                    new XElement(content + "encoded", (string)p["text"]))))).ToString();
    }
}
