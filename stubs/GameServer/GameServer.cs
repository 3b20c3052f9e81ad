// Stand-in of the game's REST server: an HttpListener on a free local port, state in memory, served by path and query.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    class Refusal : Exception
    {
        public int Status, Id;
        public Refusal(int status, string message, int id = 0) : base(message) { Status = status; Id = id; }
    }

    class Req
    {
        public string Method, Path, Body, Base;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public NameValueCollection Headers;
        public JObject Json;
        public Account User;
        public Match M;
        public int Seg => int.Parse(M.Groups[1].Value);
        public string S(string key) => Json[key]?.Type == JTokenType.Null ? null : (string)Json[key];
        public string Q(string key) => Query.TryGetValue(key, out var v) ? v : null;
        public int I(string key)
        {
            var t = Json[key];
            if (t == null || t.Type != JTokenType.Integer) throw new Refusal(400, "missing or bad " + key);
            return (int)t;
        }
    }

    class Account
    {
        public int Id, Rubies, Clan, Hero, Match = -1;
        public string Key = "", Name = "", Email, Password, FbId, Party, Referral;
        public List<string> Devices = new List<string>();
        public List<int> Friends = new List<int>();
        public DateTime Seen;
    }

    class Hero
    {
        public int Id, User, Type, Gold, Exp, Kills, Deaths, Wins, Losses, Medals, Chests;
        public string Done;
        public List<int> Items = new List<int>(), Skills = new List<int>(), Worn = new List<int>();
        public Dictionary<int, int> Equipped = new Dictionary<int, int>();
    }

    static readonly object Ok = new { result = "success" };
    readonly List<(string Method, Regex Path, bool Auth, Func<Req, object> Handle)> routes = new List<(string, Regex, bool, Func<Req, object>)>();
    readonly Dictionary<int, Account> accounts = new Dictionary<int, Account>();
    readonly Dictionary<int, Hero> heroes = new Dictionary<int, Hero>();
    int lastId;
    HttpListener listener;

    public GameServer()
    {
        LoadData();
        DataRoutes();
        AccountRoutes();
        HeroRoutes();
        SocialRoutes();
    }

    /// <summary>Starts listening and returns the base URL, e.g. http://127.0.0.1:40123.</summary>
    public string Start()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // A wildcard host, because proxy-form requests ("GET http://other.host/...") are matched by their host;
        // Serve answers loopback clients only.
        listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        Task.Run(Loop);
        matchmaker = new System.Threading.Timer(_ => Matchmake(), null, 500, 500);
        return "http://127.0.0.1:" + port;
    }

    public void Stop() { listener?.Close(); matchmaker?.Dispose(); }

    async Task Loop()
    {
        while (true)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
            try { Serve(ctx); } catch (Exception e) { Console.WriteLine("[GameServer] " + e.Message); }
        }
    }

    void On(string method, string path, Func<Req, object> handle, bool auth = true) =>
        routes.Add((method, new Regex("^" + path.Replace("{id}", @"(\d+)") + "$"), auth, handle));

    int NewId() => ++lastId;

    void Serve(HttpListenerContext ctx)
    {
        var rq = ctx.Request;
        int status = 200;
        string text;
        try
        {
            if (!IPAddress.IsLoopback(rq.RemoteEndPoint.Address)) throw new Refusal(403, "local clients only");
            var r = new Req { Method = rq.HttpMethod, Path = rq.Url.AbsolutePath.TrimEnd('/'), Headers = rq.Headers, Base = "http://" + rq.Url.Host };
            foreach (string pair in rq.Url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                r.Query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            using (var reader = new StreamReader(rq.InputStream, Encoding.UTF8)) r.Body = reader.ReadToEnd().Trim();
            try { r.Json = r.Body.StartsWith("{") ? JObject.Parse(r.Body) : new JObject(); }
            catch (JsonException) { throw new Refusal(400, "body is not JSON"); }
            var hits = routes.Select(x => (x, m: x.Path.Match(r.Path))).Where(h => h.m.Success).ToList();
            if (hits.Count == 0) throw new Refusal(404, "no such path " + r.Path);
            var hit = hits.FirstOrDefault(h => h.x.Method == "*" || h.x.Method == r.Method);
            if (hit.x.Handle == null) throw new Refusal(405, r.Method + " is not served on " + r.Path);
            r.M = hit.m;
            r.User = Authenticate(rq.Headers["X-Authentication"]);
            if (hit.x.Auth && r.User == null) throw new Refusal(401, "not logged in");
            object result = hit.x.Handle(r);
            text = result as string ?? JsonConvert.SerializeObject(result);
        }
        catch (Refusal e) { status = e.Status; text = Error(e.Status, e.Id, e.Message); }
        catch (Exception e) { status = 500; text = Error(500, 0, e.Message); }
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = text.StartsWith("<") ? "application/rss+xml" : "application/json";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    static string Error(int status, int id, string message) =>
        JsonConvert.SerializeObject(new { className = "GameServer", httpStatusCode = status, errorId = id, errorMessage = message });

    Account Authenticate(string session)
    {
        string[] parts = (session ?? "").Split(',');
        if (parts.Length != 2 || !int.TryParse(parts[0], out int id) || !accounts.TryGetValue(id, out var a) || a.Key == "" || a.Key != parts[1])
            return null;
        a.Seen = DateTime.UtcNow;
        return a;
    }

    static bool Eq(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

    static string Hash(string s) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(s))).Substring(0, 32).ToLowerInvariant();

    static bool Online(Account a) => a.Key != "" && DateTime.UtcNow - a.Seen < TimeSpan.FromMinutes(5);

    Account ByName(string name) => accounts.Values.FirstOrDefault(a => a.Name != "" && Eq(a.Name, name));

    object UserOf(Account a) => new { id = a.Id, name = a.Name, online = Online(a) };

    Hero MyHero(Req r, int id)
    {
        if (!heroes.TryGetValue(id, out var h)) throw new Refusal(404, "no hero " + id);
        if (h.User != r.User.Id) throw new Refusal(403, "hero " + id + " is not yours");
        return h;
    }

    /// <summary>Level from experience, as the client counts it: level n starts above 750·n·(n−1).</summary>
    static int Level(int exp)
    {
        int level = 1;
        while (level < 100 && exp > 750 * (level + 1) * level) level++;
        return level;
    }
}
