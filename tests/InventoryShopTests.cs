/*
 * Plays the inventory, equipment, shop and in-app purchase paths after picking a hero in the Login
 * scene. PlayHero makes its server-side changes to gold, experience and items before the game
 * starts, so the login loads them. It then selects the hero and waits until the weapon is equipped
 * and shown. Shop sections open through the same input lines a player sends. Results are checked
 * on screen and by reading the account back from the server with the user's refreshed key.
 */
using System.Linq;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Inventory, equip and shop jobs: the player picks a hero in the Login scene and plays the lobby against the server stand-in.
public class InventoryShopTests : GameTest
{
    /// <summary>
    /// Barbarian and Mage are class IDs, while IronAxe, SteelAxe and WarHammer are item IDs, so
    /// equal values such as Mage and IronAxe are unrelated.
    /// </summary>
    const int Barbarian = 0, Mage = 2, IronAxe = 2, SteelAxe = 3, WarHammer = 9;

    public override void Dispose()
    {
        // Currency is held in static fields, which would otherwise carry over into the next test.
        CurrencyManager.Gold = CurrencyManager.Ruby = 0;
        base.Dispose();
    }

    // This device's account, named and with a hero, as an earlier session left it; then the game starts and the player picks the hero.
    User PlayHero(int classId, int gold = -1, int exp = 0, System.Action<User> setup = null)
    {
        var u = ThisDevice("Tess", classId);
        // A gold of -1 leaves the account's starting gold as it is.
        if (gold >= 0) Call(u, "POST", "/test/setgold", new { id = u.Hero, gold });
        // The update call also writes gold, so it sends 100 when no gold was given and repeats the
        // given amount otherwise.
        if (exp > 0) Call(u, "POST", "/character/data/update", new { id = u.Hero, experience = exp, gold = gold < 0 ? 100 : gold, kills = 0, deaths = 0, wins = 0, losses = 0, medals = 0 });
        setup?.Invoke(u);
        StartLogin();
        MenuCharBtn hero = null;
        // The hero's button is found by its char_id, which ties the list entry to the server's
        // hero.
        Until(() => (hero = Object.FindObjectsOfType<MenuCharBtn>().FirstOrDefault(b => b.char_id == u.Hero)) != null);
        hero.InputAction();
        // Login opens a new session, so the key is refreshed for the server calls that follow.
        u.Key = EraDB.GameDatabase.CurrentSession.Split(',')[1];
        Until(() => HeroInventory.Instance().EquippedItems[0] != null && UIHeroInventory.Instance.equippedWepIcon.sprite != null);
        return u;
    }

    // A section of the shop screen, opened as the user picks it.
    static T Open<T>() where T : Component
    {
        Line("MainLobbyView.ManualScreenSelect 2");
        Line("open " + typeof(T).Name);
        // The first instance found is returned, so only one section of each type is expected.
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Inactive children are searched too, and a missing name makes First throw.
    /// </summary>
    static string Text(Component under, string name) => under.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;

    static ShopWeaponItem Cell(string itemName) =>
        Object.FindObjectsOfType<ShopWeaponItem>().FirstOrDefault(c => c.item != null && c.item.gameData.itemName == itemName);

    static string[] Grid() => UIHeroInventory.Instance.GetComponentsInChildren<UIItemButton>().Select(b => b.slotNameText.text).ToArray();

    [Fact]
    public void PickingAHeroLoadsItsInventoryAndEquipsItsFirstWeapon()
    {
        var u = PlayHero(Barbarian);

        // The Barbarian starts with the Iron Axe alone.
        Assert.Equal(new[] { "Iron Axe" }, Grid());
        Item axe = DatabaseContainer.Instance.ItemDB.GetItem(IronAxe);
        Assert.Same(axe.merchandiseData.itemIcon, UIHeroInventory.Instance.equippedWepIcon.sprite);
        // The server's record is polled with Until, since it can lag behind the screen.
        Until(() => Call(u, "GET", "/character/equipeditems/" + u.Hero).FirstOrDefault()?["itemId"]?.ToObject<int>() == IronAxe);
        // The preview weapon is parented to the preview hero, so it follows the model.
        Assert.Same(UIHeroInventory.Instance.previewHero.transform, UIHeroInventory.Instance.previewHeroWeapon.transform.parent);
    }

    [Fact]
    public void AnInventorySlotOpensItsItemDetails()
    {
        PlayHero(Barbarian);
        var slot = UIHeroInventory.Instance.GetComponentsInChildren<UIItemButton>().Single();
        slot.OnInfo();
        Assert.Equal("Iron Axe", Text(UIItemDetails.Instance, "itemName"));
        Assert.Same(slot, UIItemDetails.Instance.selectButton);
    }

    [Fact]
    public void TheHeroCreationListShowsAnItemsMiniPopupAndAKeyClosesIt()
    {
        StartLogin();
        UIItemButtonMini mini = null;
        Until(() => (mini = Object.FindObjectsOfType<UIItemButtonMini>().FirstOrDefault(m => m._item?.gameData.itemName == "War Hammer")) != null);
        mini.OnClick();
        var popup = Object.FindObjectOfType<UIItemDetailsMiniPopup>();
        Assert.Equal("War Hammer", Text(popup, "itemName"));
        // The stats text lists attack, defence and level on separate lines.
        Assert.Equal("Attack 26\nDefence 4\nLevel 1", Text(popup, "itemStats"));
        Input.PressKey(KeyCode.Alpha1);
        Frames(2);
        // Alpha1 closes the popup, which shows as a scale of zero two frames later.
        Assert.Equal(Vector3.zero, popup.transform.localScale);
    }

    [Fact]
    public void WeaponShopListsItsStatesRefusesABuyWithoutGoldAndSellsWithIt()
    {
        var u = PlayHero(Barbarian);
        var section = Open<ShopWeaponSection>();
        Until(() => Cell("War Hammer") != null);
        Assert.Equal("Purchase Cost", Text(Cell("War Hammer"), "_titleText"));
        // War Hammer's purchase cost is 500, while the owned Iron Axe shows a level requirement.
        Assert.Equal("500", Text(Cell("War Hammer"), "_priceText"));
        Assert.Equal("Level 3", Text(Cell("Iron Axe"), "_levelRequiredText"));

        // 100 gold: the server refuses and the NoGold dialog leads to the shop's gold section.
        Cell("War Hammer").OnBuyButton();
        // Confirming sends the purchase, and the refusal arrives later, hence the wait for the
        // dialog.
        Object.FindObjectOfType<ShopWeaponBuyConfirm>().OnBuyButton();
        NoGoldDialog noGold = null;
        Until(() => (noGold = Object.FindObjectOfType<NoGoldDialog>()) != null);
        noGold.OnYes();
        Assert.True(MainLobbyView.GetScreenGameObject(LobbyScreenType.SHOP).activeInHierarchy);
        Assert.True(GameObject.Find("GoldSection").activeInHierarchy);
        // After the detour to the gold section the weapon list is unchanged.
        Assert.Contains("War Hammer", section.items.Select(i => i.gameData.itemName));

        Call(u, "POST", "/test/setgold", new { id = u.Hero, gold = 600 });
        Cell("War Hammer").OnBuyButton();
        Object.FindObjectOfType<ShopWeaponBuyConfirm>().OnBuyButton();
        var top = Object.FindObjectOfType<TopPanel>();
        // 600 gold less the 500 price leaves 100 on the top panel, and the hammer joins the grid.
        Until(() => Text(top, "_goldText") == "100" && Grid().Contains("War Hammer"));
        Assert.Equal("Next upgrade at:", Text(Cell("War Hammer"), "_nextLevelAtText"));
        // The server's inventory keeps purchase order: Iron Axe, then War Hammer.
        Assert.Equal(new[] { IronAxe, WarHammer }, Call(u, "GET", "/character/getinventory/" + u.Hero).Select(i => (int)i["itemId"]));
    }

    [Fact]
    public void AWeaponWithoutAHigherGradeIsSoldAndThenShownMaxed()
    {
        PlayHero(Mage, gold: 500);
        Open<ShopWeaponSection>();
        Until(() => Cell("Crystal Wand") != null);
        Assert.Equal("Purchase Cost", Text(Cell("Crystal Wand"), "_titleText"));

        Cell("Crystal Wand").OnBuyButton();
        Object.FindObjectOfType<ShopWeaponBuyConfirm>().OnBuyButton();
        // Crystal Wand has no higher grade, so after the purchase its cell turns MAXED and shows a
        // maxed label.
        Until(() => Cell("Crystal Wand")?.type == ShopWeaponItemType.MAXED);
        Assert.True(Cell("Crystal Wand").GetComponentsInChildren<Text>().Any(t => t.name == "_maxedText"));
    }

    [Fact]
    public void UpgradingAWeaponOwnsAndEquipsTheNextGrade()
    {
        // 5000 experience makes the Iron Axe cell offer an upgrade instead of a level requirement,
        // and 1000 gold pays for it.
        var u = PlayHero(Barbarian, gold: 1000, exp: 5000);
        Open<ShopWeaponSection>();
        Until(() => Cell("Iron Axe") != null);
        Assert.Equal("Upgrade Cost", Text(Cell("Iron Axe"), "_titleText"));

        Cell("Iron Axe").OnUpgradeButton();
        Object.FindObjectOfType<ShopWeaponUpgradeConfirm>().OnUpgradeClick();
        Until(() => HeroInventory.Instance().EquippedItems[0]?.gameData.itemId == SteelAxe && Cell("Steel Axe") != null);
        // The upgrade replaces the Iron Axe, so only the Steel Axe is left in the grid.
        Assert.Equal(new[] { "Steel Axe" }, Grid());
        Assert.Equal(SteelAxe, (int)Call(u, "GET", "/character/equipeditems/" + u.Hero)[0]["itemId"]);
        // 1000 less 700 shows the upgrade cost 300.
        Assert.Equal(700, (int)Call(u, "GET", "/character/currency?id=" + u.Hero)["gold"]);
    }

    static UISkillButton SkillButton(string name) =>
        UIHeroInventory.Instance.GetComponentsInChildren<UISkillButton>().FirstOrDefault(b => b.slotNameText.text == name);

    [Fact]
    public void SkillShopSellsASkillAndADropOnASlotEquipsIt()
    {
        var u = PlayHero(Barbarian, gold: 1000, exp: 5000);
        Open<ShopSkillSection>();
        ShopSkillItem cell(string name) => Object.FindObjectsOfType<ShopSkillItem>().FirstOrDefault(c => c.skill?.skillData.name == name);
        Until(() => cell("Recover") != null);
        // The Barbarian already owns Backlash, and Earth Breaker needs gear first.
        Assert.Equal("Purchased!", Text(cell("Backlash"), "_levelText"));
        Assert.Equal("Gear required:", Text(cell("Earth Breaker"), "_nextLevelAtText"));
        Assert.Equal(ShopSkillItemType.BUY, cell("Recover").type);

        cell("Recover").OnBuyButton();
        Object.FindObjectOfType<ShopSkillBuyConfirm>().OnBuyButton();
        // Gold dropping from 1000 to 600 puts the price of Recover at 400.
        Until(() => cell("Recover")?.type == ShopSkillItemType.BOUGHT && SkillButton("Recover") != null && Text(Object.FindObjectOfType<TopPanel>(), "_goldText") == "600");

        // Dragged onto the first skill slot.
        var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        var slot = UIHeroInventory.Instance.equippedSkillDropTargets[0];
        // The calls follow a real drag's order: begin on the skill, enter the slot, drop, then
        // end.
        SkillButton("Recover").OnBeginDrag(drag);
        slot.OnPointerEnter(drag);
        slot.OnDrop(drag);
        SkillButton("Recover").OnEndDrag(drag);
        // Skill ID 4 is Recover, and the server's worn list then holds only that ID.
        Skill recover = DatabaseContainer.Instance.SkillDB.GetSkill(4);
        Until(() => HeroInventory.Instance().EquippedSkills.Contains(recover));
        Assert.Same(recover.skillData.skillIcon, UIHeroInventory.Instance.equippedSkillIcons[0].sprite);
        Assert.Equal(new[] { 4 }, Call(u, "GET", "/character/skill/worn/" + u.Hero)["ids"].Select(i => (int)i));
    }

    [Fact]
    public void DraggingFromAnEmptySlotAfterADropOffTheSlotsEquipsNothing()
    {
        PlayHero(Barbarian);
        var empty = UIHeroInventory.Instance.equippedSkillDropTargets[0].GetComponent<UIEquipIcon>();
        Until(() => SkillButton("Backlash") != null && empty.GetComponent<UIDropTarget>().equippedSkill == null);
        var drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        SkillButton("Backlash").OnBeginDrag(drag);
        // This drag ends off every slot, so nothing is dropped, and the following drag from the
        // empty slot must not equip the skill either.
        SkillButton("Backlash").OnEndDrag(drag);
        empty.OnBeginDrag(drag);
        empty.OnEndDrag(drag);
        Assert.False(SkillButton("Backlash").equipped);
    }

    [Fact]
    public void EquippingAnotherWeaponPostsItAndUnequipsTheSkills()
    {
        // Before login, the setup gives the hero a bought War Hammer, puts the Iron Axe in slot 0
        // and equips skill 1.
        var u = PlayHero(Barbarian, gold: 500, setup: h =>
        {
            Call(h, "POST", "/character/iapp/weapon/buy", new { id = h.Hero, weapon = WarHammer });
            Call(h, "POST", "/character/wearitem", new { id = h.Hero, itemid = IronAxe, slot = 0 });
            Call(h, "POST", "/character/skill/equip", new { id = h.Hero, abilityid = 1 });
        });
        Until(() => HeroInventory.Instance().EquippedSkills.Any(s => s != null));

        UIHeroInventory.Instance.GetComponentsInChildren<UIItemButton>().First(b => b.slotNameText.text == "War Hammer").OnEquip();
        // Equipping the War Hammer clears every worn skill, both locally and on the server.
        Until(() => HeroInventory.Instance().EquippedItems[0]?.gameData.itemId == WarHammer && Call(u, "GET", "/character/skill/worn/" + u.Hero)["ids"].Count() == 0);
        Assert.All(HeroInventory.Instance().EquippedSkills, s => Assert.Null(s));
        // Cleared slots show the empty-slot icon.
        Assert.Same(UIHeroInventory.Instance.emptySlotIcon, UIHeroInventory.Instance.equippedSkillIcons[0].sprite);
        Assert.Equal(WarHammer, (int)Call(u, "GET", "/character/equipeditems/" + u.Hero)[0]["itemId"]);
    }

    // A store's purchase event with Google's receipt layout: the payload holds the purchase data as a JSON string.
    static UnityEngine.Purchasing.PurchaseEventArgs Purchase(string productId, string token)
    {
        // The purchase data is serialized first and embedded as a string inside the payload, which
        // is itself a string inside the receipt.
        var data = Newtonsoft.Json.JsonConvert.SerializeObject(new { orderId = "order-" + token, packageName = "arena", productId, purchaseTime = 0, purchaseState = 0, purchaseToken = token });
        var receipt = Newtonsoft.Json.JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "order-" + token,
            Payload = Newtonsoft.Json.JsonConvert.SerializeObject(new { json = data, signature = "" }) });
        // Product and PurchaseEventArgs are created with CreateInstance(type, true), which reaches
        // non-public constructors, and their receipt and purchased product are set through
        // reflection.
        var product = (UnityEngine.Purchasing.Product)System.Activator.CreateInstance(typeof(UnityEngine.Purchasing.Product), true);
        typeof(UnityEngine.Purchasing.Product).GetProperty("receipt").SetValue(product, receipt);
        var args = (UnityEngine.Purchasing.PurchaseEventArgs)System.Activator.CreateInstance(typeof(UnityEngine.Purchasing.PurchaseEventArgs), true);
        typeof(UnityEngine.Purchasing.PurchaseEventArgs).GetProperty("purchasedProduct").SetValue(args, product);
        return args;
    }

    [Fact]
    public void InAppPurchaseCreditsRubiesOnlyWhenTheStoreReportsItPaid()
    {
        PlayHero(Barbarian);
        var top = Object.FindObjectOfType<TopPanel>();
        var verifier = new AndroidPurchaseVerifier();
        verifier.Set(Purchase("rubies_100", "token-1"));
        verifier.Verify();
        // Before the server marks the token paid, verification fails with a notification and
        // credits no rubies.
        Until(() => Text(Object.FindObjectOfType<UINotification>(), "_notificationMessage").StartsWith("Purchase failed! purchase not verified"), 30);
        Assert.Equal(0, CurrencyManager.Ruby);

        // The same verifier runs again without a new Set, so it checks the earlier purchase.
        Server.MarkPaid("rubies_100", "token-1", 100);
        verifier.Verify();
        // Both the top panel and the customize menu show the 100 credited rubies.
        Until(() => Text(top, "_rubyText") == "100" && Text(UIHeroCustomizeMenu.Instance, "rubyCountText") == "100");
    }
}
