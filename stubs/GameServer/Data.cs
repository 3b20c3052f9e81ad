// Stand-in of the game server's tables: configs, news, and the item, skill and class tables read from the game's data files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
    Dictionary<int, JObject> items, skills, classes;
    readonly Dictionary<int, int> baseOf = new Dictionary<int, int>();
    string itemTable, skillTable, configs;
    JArray news;

    void LoadData()
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "GameServer");
        JToken Read(string file) => JToken.Parse(File.ReadAllText(Path.Combine(dir, file)));
        items = Read("ItemDatabase.json")["Items"].ToDictionary(i => (int)i["gameData"]["itemId"], i => (JObject)i);
        skills = Read("SkillDatabase.json")["Skills"].ToDictionary(s => (int)s["skillData"]["id"], s => (JObject)s);
        classes = Read("ClassDatabase.json")["Classes"].ToDictionary(c => (int)c["classID"], c => (JObject)c);
        configs = Read("GameConfigs.json").ToString(Formatting.None);
        news = (JArray)Read("News.json");

        foreach (int id in items.Keys.Where(id => !items.Values.Any(i => Next((int)i["gameData"]["itemId"]) == id)))
            for (int i = id; i > 0; i = Next(i)) baseOf[i] = id;

        itemTable = JsonConvert.SerializeObject(items.Values.Select(i =>
        {
            var g = (JObject)i["gameData"].DeepClone();
            foreach (var p in ((JObject)i["merchandiseData"]).Properties().Where(p => p.Name != "itemIcon")) g[p.Name] = p.Value;
            int id = (int)g["itemId"], next = Next(id);
            g["upgradeItemId"] = next;
            g["upgradeItemName"] = next > 0 ? items[next]["gameData"]["itemName"] : null;
            g["baseItemId"] = baseOf[id];
            g["baseItemName"] = items[baseOf[id]]["gameData"]["itemName"];
            return g;
        }));
        skillTable = JsonConvert.SerializeObject(skills.Values.Select(s =>
        {
            var d = (JObject)s["skillData"].DeepClone();
            var effect = d["effect"] as JObject;
            d.Remove("effect");
            d.Remove("skillIcon");
            if (effect != null) foreach (var p in effect.Properties()) d[p.Name] = p.Value;
            return d;
        }));
    }

    int Next(int item) => (int?)items[item]["nextItem"] ?? 0;
    int Merch(int item, string field) => (int)items[item]["merchandiseData"][field];
    int Skill(int skill, string field) => (int?)skills[skill]["skillData"][field] ?? 0;
    int[] ClassList(int type, string field) => classes[type][field].Select(t => (int)t).ToArray();

    void DataRoutes()
    {
        On("GET", "/game/configs/all", r => configs, false);
        On("GET", "/data/item/all", r => itemTable, false);
        On("GET", "/data/skill/all", r => skillTable, false);
    }
}
