// Stand-in of the game server's account paths: version check, device login, linking, names, friends, referral, reports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public partial class GameServer
{
    static readonly Version ClientVersion = new Version("1.0.60"), OldestVersion = new Version("1.0.0");
    static readonly string[] NameStarts = { "Swift", "Brave", "Silent", "Iron", "Wild", "Storm", "Shadow", "Ember" };
    static readonly string[] NameEnds = { "Wolf", "Hawk", "Blade", "Fang", "Arrow", "Rune", "Bear", "Viper" };
    readonly Random random = new Random();
    readonly List<string> reports = new List<string>();
    const int FriendAdded = 2;
    public IReadOnlyList<string> Reports => reports;

    void AccountRoutes()
    {
        On("POST", "/version", r =>
        {
            if (!Version.TryParse(r.S("version") ?? "", out var v)) throw new Refusal(400, "bad version");
            if (v >= ClientVersion) return new { };
            throw v >= OldestVersion ? new Refusal(426, "a newer version is available") : new Refusal(410, "this version is no longer supported");
        }, false);

        On("POST", "/uuid/generate", r =>
        {
            string device = r.S("unity_uuid");
            if (string.IsNullOrEmpty(device)) throw new Refusal(400, "missing unity_uuid");
            string hash = Hash(device);
            return new { hash, status = accounts.Values.Any(a => a.Devices.Contains(hash)) ? "existing" : "new" };
        }, false);

        On("POST", "/users/uuid", r =>
        {
            string hash = r.S("uuid");
            if (string.IsNullOrEmpty(hash)) throw new Refusal(400, "missing uuid");
            int userId = (int?)r.Json["user_id"] ?? -1;
            var a = accounts.TryGetValue(userId, out var linked) && linked.Devices.Contains(hash)
                ? linked : accounts.Values.FirstOrDefault(x => x.Devices.Contains(hash));
            if (a == null)
            {
                a = new Account { Id = NewId() };
                a.Devices.Add(hash);
                accounts[a.Id] = a;
            }
            a.Key = Guid.NewGuid().ToString("N");
            a.Seen = DateTime.UtcNow;
            return new { key = a.Key, name = a.Name, user_id = a.Id, expires = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds() };
        }, false);

        On("POST", "/users/uuid/update", r =>
        {
            string name = r.S("name"), password = r.S("password") ?? "";
            if (r.I("type") == 2)
            {
                string fb = password.Split(':')[0];
                if (fb == "") throw new Refusal(400, "missing Facebook id");
                if (accounts.Values.Any(a => a != r.User && a.FbId == fb)) throw new Refusal(409, "Facebook account already linked");
                r.User.FbId = fb;
                return Ok;
            }
            CheckPassword(password);
            SetEmail(r.User, name);
            r.User.Password = password;
            return Ok;
        });

        On("POST", "/users/uuid/link", r =>
        {
            string name = r.S("name"), password = r.S("password") ?? "";
            Account a = r.I("type") == 2
                ? accounts.Values.FirstOrDefault(x => x.FbId != null && x.FbId == name)
                : accounts.Values.FirstOrDefault(x => x.Email != null && Eq(x.Email, name));
            if (a == null) throw new Refusal(404, "Account not found");
            if (!PasswordOk(a, password)) throw new Refusal(401, "Wrong password/account combination");
            string device = r.S("uuid");
            if (string.IsNullOrEmpty(device))
            {
                string id = (r.Headers["Device-Info"] ?? "").Split(',')[0];
                if (id == "") throw new Refusal(400, "no device id");
                device = Hash(id);
            }
            foreach (var other in accounts.Values) other.Devices.Remove(device);
            a.Devices.Add(device);
            return new { userId = a.Id };
        }, false);

        On("*", "/users/uuid/linked", r => new { hasUUID = r.User.Email != null || r.User.FbId != null ? "true" : "false" });

        On("GET", "/users", r =>
        {
            string q = (r.Q("q") ?? "").Trim();
            return accounts.Values.Where(a => q != "" && a != r.User && a.Name.Contains(q, StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => !Eq(a.Name, q)).ThenBy(a => a.Name.Length).Take(20).Select(UserOf).ToList();
        });

        On("POST", "/users/{id}", r =>
        {
            if (r.Seg != r.User.Id) throw new Refusal(403, "not your account");
            string email = r.S("email"), newPass = r.S("new_pass");
            if (r.Json["name"] != null) SetName(r.User, r.S("name"));
            if (email == null && newPass == null) return Ok;
            if (!PasswordOk(r.User, r.S("current_pass") ?? "")) throw new Refusal(401, "Wrong password/account combination");
            if (email != null) SetEmail(r.User, email);
            if (newPass != null) r.User.Password = CheckPassword(newPass);
            return Ok;
        });

        On("GET", "/users/{id}/friends", r =>
            accounts.TryGetValue(r.Seg, out var a) ? a.Friends.Select(f => UserOf(accounts[f])).ToList() : throw new Refusal(404, "no such user"));

        On("POST", "/users/{id}/friends", r =>
        {
            if (r.Seg != r.User.Id) throw new Refusal(403, "not your account");
            if (r.S("action") != "friend") throw new Refusal(400, "unknown action " + r.S("action"));
            if (!accounts.TryGetValue(r.I("friendId"), out var friend)) throw new Refusal(404, "no such user");
            if (friend == r.User) throw new Refusal(400, "you cannot befriend yourself");
            if (r.User.Friends.Contains(friend.Id)) throw new Refusal(409, "already friends with " + friend.Name);
            r.User.Friends.Add(friend.Id);
            Send(FriendAdded, "userId:" + friend.Id, r.User.Name, r.User);
            return Ok;
        });

        On("GET", "/randomnames", r => Enumerable.Range(0, 100)
            .Select(_ => NameStarts[random.Next(NameStarts.Length)] + NameEnds[random.Next(NameEnds.Length)] + random.Next(10, 100))
            .Distinct().Where(n => ByName(n) == null).Take(10).ToArray());

        On("POST", "/refer", r =>
        {
            var referrer = ByName(r.S("referral")) ?? throw new Refusal(404, "no player named " + r.S("referral"));
            if (referrer == r.User) throw new Refusal(400, "you cannot refer yourself");
            if (r.User.Referral != null) throw new Refusal(409, "referral already set");
            r.User.Referral = referrer.Name;
            return Ok;
        });

        On("POST", "/game/bug", r =>
        {
            if (string.IsNullOrEmpty(r.S("bugtitle")) || string.IsNullOrEmpty(r.S("bug"))) throw new Refusal(400, "title and text are required");
            reports.Add(r.Body);
            return Ok;
        }, false);

        On("POST", "/report/unity/error", r =>
        {
            reports.Add(r.S("error") ?? throw new Refusal(400, "missing error"));
            return Ok;
        }, false);
    }

    void SetName(Account a, string name)
    {
        name = (name ?? "").Trim();
        if (!Regex.IsMatch(name, "^[A-Za-z0-9_]{3,16}$")) throw new Refusal(400, "a name has 3 to 16 letters, digits or _");
        if (ByName(name) is Account other && other != a) throw new Refusal(409, "the name " + name + " is taken");
        a.Name = name;
    }

    void SetEmail(Account a, string email)
    {
        if (!Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw new Refusal(400, "Invalid email address");
        if (accounts.Values.Any(x => x != a && Eq(x.Email, email))) throw new Refusal(409, "Email already in use");
        a.Email = email.Trim();
    }

    static string CheckPassword(string password) =>
        password.Length >= 6 && password.Length <= 32 ? password : throw new Refusal(400, "Password too small or too long");

    static bool PasswordOk(Account a, string password) =>
        a.Password != null && a.Password == password || a.FbId != null && password.StartsWith("fb:" + a.FbId + ":");
}
