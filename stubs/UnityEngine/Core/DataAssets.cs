// Stand-in of Unity's data assets: each ScriptableObject type with a Resources/<TypeName>.json beside the game's assembly is
// one asset, loaded once with the others; in the files a number stands for the asset of that id, a name for a resource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static partial class Engine
    {
        static Dictionary<Type, ScriptableObject> dataAssets;
        static Dictionary<(Type, long), ScriptableObject> assetsById;
        static List<ScriptableObject> loadedAssets;

        internal static ScriptableObject DataAsset(Type type)
        {
            if (dataAssets == null) LoadData(type.Assembly);
            return dataAssets.TryGetValue(type, out var a) ? a : null;
        }

        // The stand-in's own API: the data asset of that type and id (as the data files refer to it), for the host's scenes.
        public static ScriptableObject DataAsset(Type type, long id)
        {
            if (dataAssets == null) LoadData(type.Assembly);
            return assetsById.TryGetValue((type, id), out var a) ? a : null;
        }

        static void LoadData(Assembly assembly)
        {
            dataAssets = new Dictionary<Type, ScriptableObject>();
            assetsById = new Dictionary<(Type, long), ScriptableObject>();
            loadedAssets = new List<ScriptableObject>();
            string dir = Path.Combine(Path.GetDirectoryName(assembly.Location), "Resources");
            var serializer = JsonSerializer.Create(new JsonSerializerSettings { ContractResolver = new SerializedFields(), Converters = { new AssetConverter() } });
            foreach (string file in Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json") : new string[0])
            {
                Type t = assembly.GetType(Path.GetFileNameWithoutExtension(file));
                if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t)) continue;
                var asset = NewAsset(t);
                asset.name = t.Name;
                using (var reader = new JsonTextReader(File.OpenText(file))) serializer.Populate(reader, asset);
                dataAssets[t] = asset;
            }
            foreach (var so in loadedAssets) FillFields(so, null, null, 0);
            foreach (var so in loadedAssets) AddScriptable(so);
        }

        static ScriptableObject NewAsset(Type t)
        {
            var so = (ScriptableObject)Create(t);
            loadedAssets.Add(so);
            return so;
        }

        static ScriptableObject AssetById(Type type, long id, Type concrete)
        {
            if (!assetsById.TryGetValue((type, id), out var a)) assetsById[(type, id)] = a = NewAsset(concrete);
            return a;
        }

        // Unity also reads the non-public fields marked [SerializeField].
        class SerializedFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var list = base.GetSerializableMembers(t);
                for (; t != null && t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.IsDefined(typeof(SerializeField), false)));
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                if (m.IsDefined(typeof(SerializeField), false)) p.Writable = true;
                return p;
            }
        }

        // A string is a resource path; a number the asset of that id; an object an asset whose id is its first "...id" number
        // and whose "type", when it names a subclass, is its class.
        class AssetConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

            public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.String) return LoadResource((string)token, type);
                if (!typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                if (token.Type == JTokenType.Integer) return AssetById(type, (long)token, type);
                if (!(token is JObject o)) return null;
                Type concrete = o["type"]?.Type == JTokenType.String ? type.Assembly.GetType((string)o["type"]) : null;
                if (concrete == null || !type.IsAssignableFrom(concrete)) concrete = type;
                if (concrete.IsAbstract) { Debug.LogError("Data: no class " + o["type"] + " for " + type.Name); return null; }
                var id = o.Descendants().OfType<JProperty>()
                    .FirstOrDefault(p => p.Name.EndsWith("id", StringComparison.OrdinalIgnoreCase) && p.Value.Type == JTokenType.Integer);
                var asset = id != null ? AssetById(type, (long)id.Value, concrete) : NewAsset(concrete);
                using (var r = o.CreateReader()) serializer.Populate(r, asset);
                return asset;
            }
        }
    }
}
