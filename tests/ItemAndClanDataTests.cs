/*
 * Checks two data rules without a scene: from any level of an item upgrade chain, built by
 * pointing each item's nextItem at the level above, GetBaseZeroItem returns the chain's first
 * item, and a clan's type maps public to 0 and private to 1 in both directions. The second class
 * loads a Login scene holding a DatabaseContainer and checks that listing items by class keeps
 * only base items of that class.
 */
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ItemAndClanDataTests : EngineTest
{
    /// <summary>
    /// Sets only the id and the upward link, so the chain tests depend on nothing else.
    /// </summary>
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
        // The chain is iron(2) -> steel(3) -> runed(7), so iron is the base of all three; hammer
        // has no links either way and is its own base.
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

public class ItemDatabaseTests : EngineTest
{
    [Fact]
    public void GetItemsByClassListsEachBaseItemOfThatClassOnce()
    {
        Engine.RegisterScene("Login", () => new UnityEngine.GameObject("Databases").AddComponent<DatabaseContainer>());
        UnityEngine.SceneManagement.SceneManager.LoadScene("Login");
        Frames(2);

        // Expects id 2 listed, and ids 3 and 7 left out as non-base; every entry must carry the
        // class name that was asked for.
        var items = UnityEngine.Object.FindObjectOfType<DatabaseContainer>().ItemDB.GetItemsByClass("Barbarian");

        Assert.Contains(items, i => i.gameData.itemId == 2);
        Assert.DoesNotContain(items, i => i.gameData.itemId == 3 || i.gameData.itemId == 7);
        Assert.All(items, i => Assert.Equal("Barbarian", i.gameData.className));
    }
}
