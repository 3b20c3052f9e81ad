// Stand-in of the game server's hero paths: heroes, stats, gold and rubies, owned and equipped items and skills, the shop.
using System.Linq;

public partial class GameServer
{
    const int StartGold = 100, GoldPerRuby = 10, SkillSlots = 3;
    readonly System.Collections.Generic.Dictionary<string, int> paid = new System.Collections.Generic.Dictionary<string, int>();

    /// <summary>What a store reports as paid, for a test only: the purchase token of a product worth the given rubies, credited once.</summary>
    public void MarkPaid(string productId, string token, int rubies) => paid[productId + "/" + token] = rubies;

    object DataOf(Hero h) => new
    {
        characterId = h.Id, gold = h.Gold, experience = h.Exp, kills = h.Kills, deaths = h.Deaths,
        wins = h.Wins, losses = h.Losses, medals = h.Medals
    };

    static void Pay(Hero h, int price)
    {
        if (h.Gold < price) throw new Refusal(402, "not enough gold: " + price + " needed, " + h.Gold + " owned");
        h.Gold -= price;
    }

    static void NeedLevel(Hero h, int level)
    {
        if (Level(h.Exp) < level) throw new Refusal(403, "level " + level + " required");
    }

    void HeroRoutes()
    {
        On("POST", "/character", r =>
        {
            if (r.Json["type"] == null && r.Json["id"] != null) return DataOf(MyHero(r, r.I("id")));
            if (r.User.Name == "") throw new Refusal(400, "choose a user name first");
            int type = r.I("type");
            if (!classes.TryGetValue(type, out var c)) throw new Refusal(404, "no hero class " + type);
            if ((bool)c["locked"]) throw new Refusal(403, c["className"] + " is locked");
            var h = new Hero { Id = NewId(), User = r.User.Id, Type = type, Gold = StartGold };
            h.Items.AddRange(ClassList(type, "classItems").Where(i => Merch(i, "goldValue") == 0 && Merch(i, "requiredLevel") <= 1));
            h.Skills.AddRange(ClassList(type, "classSkills").Where(s => Skill(s, "goldValue") == 0 && Skill(s, "requiredLevel") <= 1));
            heroes[h.Id] = h;
            return new { id = h.Id };
        });

        On("POST", "/character/list", r =>
        {
            var list = heroes.Values.Where(h => h.User == r.User.Id)
                .Select(h => new { userId = h.User, characterId = h.Id, characterType = h.Type, level = Level(h.Exp) - 1 }).ToList();
            return list.Count > 0 ? list : throw new Refusal(404, "no heroes", 133);
        });

        On("POST", "/character/remove", r =>
        {
            heroes.Remove(MyHero(r, r.I("character_id")).Id);
            return Ok;
        });

        On("GET", "/character/{id}/data", r =>
        {
            var h = MyHero(r, r.Seg);
            r.User.Hero = h.Id;
            return DataOf(h);
        });

        On("POST", "/character/data/update", r =>
        {
            var h = MyHero(r, r.I("id"));
            h.Exp = r.I("experience");
            h.Gold = r.I("gold");
            h.Kills = r.I("kills");
            h.Deaths = r.I("deaths");
            h.Wins = r.I("wins");
            h.Losses = r.I("losses");
            h.Medals = r.I("medals");
            r.User.Match = -1;
            return Ok;
        });

        On("*", "/character/currency", r =>
        {
            int id = (int?)r.Json["id"] ?? (int.TryParse(r.Q("id") ?? r.Q("charId"), out int q) ? q : r.User.Hero);
            return new { rubies = r.User.Rubies, gold = heroes.ContainsKey(id) ? MyHero(r, id).Gold : 0 };
        });

        On("POST", "/test/setgold", r =>
        {
            MyHero(r, r.I("id")).Gold = r.I("gold") >= 0 ? r.I("gold") : throw new Refusal(400, "gold below 0");
            return Ok;
        });

        On("POST", "/test/setrubies", r =>
        {
            r.User.Rubies = r.I("rubies") >= 0 ? r.I("rubies") : throw new Refusal(400, "rubies below 0");
            return Ok;
        });

        On("GET", "/character/getinventory/{id}", r =>
        {
            var h = MyHero(r, r.Seg);
            return h.Items.Select(i => new { characterId = h.Id, itemId = i }).ToList();
        });
        On("GET", "/character/skill/{id}", r => new { ids = MyHero(r, r.Seg).Skills });
        // Nothing equipped is an empty body: the client then equips its first item.
        On("GET", "/character/equipeditems/{id}", r =>
        {
            var h = MyHero(r, r.Seg);
            return h.Equipped.Count == 0 ? "" : h.Equipped.Select(e => new { itemId = e.Value, slot = e.Key }).ToList();
        });
        On("GET", "/character/skill/worn/{id}", r => new { ids = MyHero(r, r.Seg).Worn });

        On("POST", "/character/wearitem", r =>
        {
            var h = MyHero(r, r.I("id"));
            int item = r.I("itemid");
            if (!h.Items.Contains(item)) throw new Refusal(404, "item " + item + " is not owned");
            int slot = (int)items[item]["gameData"]["itemSlot"];
            if (r.I("slot") != slot) throw new Refusal(400, "item " + item + " belongs in slot " + slot);
            h.Equipped[slot] = item;
            return Ok;
        });

        On("POST", "/character/skill/equip", r =>
        {
            var h = MyHero(r, r.I("id"));
            int skill = r.I("abilityid");
            if (!h.Skills.Contains(skill)) throw new Refusal(404, "skill " + skill + " is not owned");
            if (h.Worn.Contains(skill)) throw new Refusal(409, "skill " + skill + " is already equipped");
            if (h.Worn.Count >= SkillSlots) throw new Refusal(409, "all skill slots are full");
            h.Worn.Add(skill);
            return Ok;
        });

        On("POST", "/character/skill/unequip", r =>
        {
            var h = MyHero(r, r.I("id"));
            return h.Worn.Remove(r.I("abilityid")) ? Ok : throw new Refusal(409, "skill " + r.I("abilityid") + " is not equipped");
        });

        On("POST", "/character/skill/buy", r =>
        {
            var h = MyHero(r, r.I("id"));
            int skill = r.I("abilityid");
            if (!ClassList(h.Type, "classSkills").Contains(skill)) throw new Refusal(403, "skill " + skill + " is not for this class");
            if (h.Skills.Contains(skill)) throw new Refusal(409, "skill " + skill + " is already owned");
            NeedLevel(h, Skill(skill, "requiredLevel"));
            int weapon = Skill(skill, "weaponBinding");
            if (weapon > 2 && !h.Items.Any(i => (int)items[i]["gameData"]["categoryId"] == weapon))
                throw new Refusal(403, "skill " + skill + " needs a weapon of category " + weapon);
            Pay(h, Skill(skill, "goldValue"));
            h.Skills.Add(skill);
            return new { gold = h.Gold };
        });

        On("POST", "/character/iapp/weapon/buy", r =>
        {
            var h = MyHero(r, r.I("id"));
            int item = r.I("weapon");
            if (!ClassList(h.Type, "classItems").Contains(item)) throw new Refusal(403, "item " + item + " is not sold to this class");
            if (h.Items.Any(i => baseOf[i] == item)) throw new Refusal(409, "item " + item + " is already owned");
            NeedLevel(h, Merch(item, "requiredLevel"));
            Pay(h, Merch(item, "goldValue"));
            h.Items.Add(item);
            return new { gold = h.Gold };
        });

        On("POST", "/character/upgrades/upgradeitem", r =>
        {
            var h = MyHero(r, r.I("id"));
            int item = r.I("itemid");
            int index = h.Items.IndexOf(item), next = index < 0 ? 0 : Next(item);
            if (index < 0) throw new Refusal(404, "item " + item + " is not owned");
            if (next == 0) throw new Refusal(409, "item " + item + " is at its highest grade");
            NeedLevel(h, Merch(next, "requiredLevel"));
            Pay(h, Merch(item, "upgradeCost"));
            h.Items[index] = next;
            foreach (int slot in h.Equipped.Where(e => e.Value == item).Select(e => e.Key).ToList()) h.Equipped[slot] = next;
            return new { itemId = next, gold = h.Gold };
        });

        On("POST", "/character/iapp/confirm", r =>
        {
            if (!paid.Remove(r.S("productid") + "/" + r.S("token"), out int rubies)) throw new Refusal(402, "purchase not verified: the store reports no payment");
            r.User.Rubies += rubies;
            return new { rubies = r.User.Rubies };
        });
        On("POST", "/character/iapp/buyrubies", r => throw new Refusal(402, "purchase not verified: the store reports no payment"));

        On("POST", "/character/iapp/buygold", r =>
        {
            var h = MyHero(r, r.I("id"));
            int gold = r.I("goldbought"), cost = (gold + GoldPerRuby - 1) / GoldPerRuby;
            if (gold <= 0) throw new Refusal(400, "goldbought must be above 0");
            if (r.User.Rubies < cost) throw new Refusal(402, "not enough rubies: " + cost + " needed");
            r.User.Rubies -= cost;
            h.Gold += gold;
            return new { rubies = r.User.Rubies, gold = h.Gold };
        });
    }
}
