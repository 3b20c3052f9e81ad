using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ItemAndClanDataTests : EngineTest
{
    static Item NewItem(int id, Item next)
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        item.gameData.itemId = id;
        item.nextItem = next;
        return item;
    }

    [Fact]
    public void EveryLevelOfAnUpgradeChainLeadsBackToItsBaseZeroItem()
    {
        Item runed = NewItem(7, null), steel = NewItem(3, runed), iron = NewItem(2, steel), hammer = NewItem(9, null);

        Assert.Same(iron, runed.GetBaseZeroItem());
        Assert.Same(iron, steel.GetBaseZeroItem());
        Assert.Same(iron, iron.GetBaseZeroItem());
        Assert.Same(hammer, hammer.GetBaseZeroItem());
    }

    [Fact]
    public void ClanTypeRoundTripsPublicAndPrivateWithTheNumbersTheServerUses()
    {
        ScoreData clan = JsonConvert.DeserializeObject<ScoreData>("{\"id\":4,\"name\":\"Wolves\",\"type\":1}");
        Assert.False(clan.IsPublic());

        foreach (bool isPublic in new[] { true, false })
        {
            clan.type = ScoreData.SetPublic(isPublic);
            Assert.Equal(isPublic, clan.IsPublic());
            Assert.Equal(isPublic ? 0 : 1, clan.type);
        }
    }
}
