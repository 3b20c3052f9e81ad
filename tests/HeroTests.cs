/*
 * Plays the hero lifecycle through the Login scene's menus. Accounts are logged in and named
 * through the alias window, and heroes are created either by direct server calls or through the
 * menus. Assertions read on-screen texts, PlayerPrefs and server state. The helpers chain
 * together: LoginAndName yields a session user, ListWith makes heroes and opens the list, and
 * Select picks one and waits until its stats reach the top panel.
 */
using System.Linq;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Hero jobs in the host's Login scene against the server stand-in: list, create, browse, select, delete, level.
public class HeroTests : GameTest
{
    static MenuController Menu => MenuController.Instance;

    /// <summary>
    /// Several texts can share a name, so the last match is taken; the result is null when none
    /// exists.
    /// </summary>
    static string Shown(string name) => Object.FindObjectsOfType<Text>().Where(t => t.name == name).Select(t => t.text).LastOrDefault();
    /// <summary>
    /// GameObject.Find returns only active objects, so this also serves as a visibility check.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Buttons with empty names are left out, so only filled entries are counted.
    /// </summary>
    static string[] HeroButtons() => Object.FindObjectsOfType<MenuCharBtn>().Select(b => b.CharName.text).Where(t => t != "").ToArray();

    // The game's static events outlive the engine's objects: each test starts them empty.
    public override void Dispose()
    {
        HeroData.OnExperienceChanged = a => { }; HeroData.OnGetInfoData = a => { }; HeroData.OnLevelUp = a => { };
        HeroInventory.OnGetBoughtItems = HeroInventory.OnGetEquippedItems = delegate { };
        HeroInventory.OnGetBoughtSkills = HeroInventory.OnGetEquippedSkills = delegate { };
        base.Dispose();
    }

    // The new device's account, named through the alias window as the player does; another client's view of it for Call.
    User LoginAndName()
    {
        StartLogin();
        // The wait ends once the alias field holds text, so LoginAliasToContinue submits a filled
        // name.
        Until(() => Object.FindObjectsOfType<InputField>().Any(f => f.name == "LobbyHeroAliasInputField" && f.text != ""));
        Menu.LoginAliasToContinue();
        Until(() => !string.IsNullOrEmpty(EraDB.GameDatabase.CurrentUserName));
        // The session string has the form "id,key", so "7,abc" gives a user with Id 7 and Key
        // "abc".
        var session = EraDB.GameDatabase.CurrentSession.Split(',');
        return new User { Id = int.Parse(session[0]), Key = session[1] };
    }

    // Heroes made by the server for this account, then the hero list the player opens.
    MenuCharBtn[] ListWith(User u, params int[] classes)
    {
        foreach (int c in classes) Call(u, "POST", "/character", new { type = c });
        Menu.ShowSelectMenu();
        var group = UIHeroCustomizeMenu.Instance.charBtnGroup;
        // The count is a lower bound rather than an exact match because the account may already
        // hold heroes; every button in the group must also exist before the list is read.
        Until(() => HeroButtons().Length >= classes.Length && group.buttons.All(b => b != null));
        return Object.FindObjectsOfType<MenuCharBtn>().Where(b => b.CharName.text != "").ToArray();
    }

    static void Select(MenuCharBtn button)
    {
        button.Selected();
        button.OnClick();
        // Selection counts as finished when the kills text is filled and the top panel is active.
        Until(() => Shown("userKills") != "" && TopPanel.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void ANewAccountEntersTheCreationMenuWithLockedTabsAndTheListShowsEachHeroAsClassAndLevel()
    {
        var u = LoginAndName();
        Assert.True(Active("LobbyHeroCreationWindow"));
        // Reading with a default of true and getting false shows the flag was written as false,
        // not merely absent.
        Assert.False(PlayerPrefsX.GetBool("hasCharacter", true));
        // Four LobbyToggle controls stay locked for an account without heroes.
        Assert.Equal(4, Object.FindObjectsOfType<LobbyToggle>().Count(t => !t.interactable));

        var mage = (int)Call(u, "POST", "/character", new { type = 2 })["id"];
        Call(u, "POST", "/character/data/update", new { id = mage, experience = 3000, gold = 100, kills = 0, deaths = 0, wins = 0, losses = 0, medals = 0 });
        ListWith(u, 1);
        // The Mage was created first with 3000 experience and reads level 2; the Huntress from
        // class 1 reads level 1.
        Assert.Equal(new[] { "Mage lvl 2", "Huntress lvl 1" }, HeroButtons());
        Assert.True(PlayerPrefsX.GetBool("hasCharacter", false));
    }

    [Fact]
    public void CreatingAHeroSelectsItInTheReloadedListAndARefusalShowsTheServersMessage()
    {
        StartLogin();
        Until(() => Object.FindObjectsOfType<MenuClassBtn>().Count(b => b.CharClass.text != "") == 3);
        UIHeroCreationWindow.Instance.ChooseClass();
        // Creating a hero before any alias is set is refused, the server's message appears in the
        // notification, and the rename window opens.
        Until(() => Shown("_notificationMessage") == "Character Creation failed! choose a user name first");
        Assert.True(Menu.LobbyHeroClassRenamemWindow.activeSelf);

        Menu.LoginAliasToContinue();
        Until(() => !string.IsNullOrEmpty(EraDB.GameDatabase.CurrentUserName));
        UIHeroCreationWindow.Instance.ChooseClass();
        // Half-second frames, as a slow device draws them: the list's buttons come after the wait for them began.
        Until(() => PlayerPrefs.GetInt("char_id", -1) > -1 && Active("LobbyHeroDetailsWindow"), frame: 0.5f);
        Assert.Equal(new[] { "Barbarian lvl 1" }, HeroButtons());
        Assert.False(Active("LobbyHeroCreationWindow"));
        // The stored name is the same "class lvl n" label the hero button shows.
        Assert.Equal("Barbarian lvl 1", PlayerPrefs.GetString("name"));
    }

    [Fact]
    public void BrowsingClassesShowsEachClassesSkillsAndThePreviewToggles()
    {
        Select(ListWith(LoginAndName(), 1)[0]);
        Menu.ShowCreateMenuNEW();
        Frames(2);
        var heroes = UIHeroCustomizeMenu.Instance;
        heroes.BrowseChar(1);
        // Browsing forward wraps around: the index goes to 2 and then back to 0.
        Assert.Equal(2, heroes.activeIndex);
        heroes.BrowseChar(1);
        Assert.Equal(0, heroes.activeIndex);
        // Only the first previews, one per class skill, are compared in order against the class's
        // icons and names.
        var skills = Object.FindObjectsOfType<UISkillPreview>().Take(heroes.activeClass.classSkills.Length).ToArray();
        Assert.Equal(heroes.activeClass.classSkills.Select(s => s.skillData.skillIcon), skills.Select(s => s.Icon.sprite));
        Assert.Equal(heroes.activeClass.classSkills.Select(s => s.skillData.name), skills.Select(s => s.Name.text));

        var carousel = UIHeroesPreviewer.Instance;
        Menu.LoginToHeroSelection();
        carousel.NextHero();
        Assert.Equal("Huntress", Shown("characterName"));
        carousel.SelectHero();
        carousel.PrevHero();
        carousel.SelectHero();
        // Selecting again after stepping back leaves only HeroModel0's rotator enabled, so only
        // one model rotates at a time.
        Assert.Equal(new[] { "HeroModel0" }, Object.FindObjectsOfType<CharacterRotater>().Where(r => r.enabled && r.name.StartsWith("HeroModel")).Select(r => r.name));
        carousel.PrevHero();
        Assert.Equal("Mage", Shown("characterName"));

        string before = Shown("previewButtonText");
        UIHeroCreationWindow.Instance.TogglePreview();
        Assert.NotEqual(before, Shown("previewButtonText"));
        var shownClass = Object.FindObjectsOfType<MenuClassBtn>().First(b => b.charPreview.activeSelf);
        shownClass.HidePreview();
        Assert.False(shownClass.charPreview.activeSelf);
    }

    [Fact]
    public void SelectingAHeroShowsItsStatsAndLevelAndStoresIt()
    {
        var u = LoginAndName();
        var huntress = ListWith(u, 1)[0];
        Call(u, "POST", "/character/data/update", new { id = huntress.char_id, experience = 3000, gold = 250, kills = 7, deaths = 3, wins = 2, losses = 1, medals = 5 });
        Select(huntress);

        // Matches played is wins plus losses, 2 + 1 = 3, and 3000 experience gives level 2.
        Assert.Equal(new[] { "7", "3", "2", "3" }, new[] { Shown("userKills"), Shown("userDeaths"), Shown("userMatchWon"), Shown("userMatchPlayed") });
        Assert.Equal("Lvl. 2", Shown("_levelText"));
        Assert.Equal(huntress.char_id, PlayerPrefs.GetInt("char_id"));
        Assert.Equal(1, PlayerPrefs.GetInt("class_id"));
        // The inventory arrives after selection, so the test waits for it instead of asserting at
        // once.
        Until(() => HeroInventory.Instance().itemList != null && HeroInventory.Instance().itemList.Length > 0);
    }

    [Fact]
    public void DeletingTheSelectedHeroClearsItsStoredSelectionAndReloadsTheList()
    {
        var u = LoginAndName();
        // Classes 0 and 2 list as Barbarian and Mage; the first button, the Barbarian, is selected
        // and then deleted.
        var buttons = ListWith(u, 0, 2);
        Select(buttons[0]);
        buttons[0].DeleteChar();
        Menu.confirmPanel.transform.Find("btnConfirm").GetComponent<Button>().onClick.Invoke();
        Until(() => HeroButtons().Length == 1);
        Assert.Equal(new[] { "Mage lvl 1" }, HeroButtons());
        // Deleting the selected hero removes the stored char_id key entirely rather than clearing
        // its value.
        Assert.False(PlayerPrefs.HasKey("char_id"));
    }

    [Fact]
    public void NewExperienceMovesTheLevelOnTheTopPanelAndTheHeroButton()
    {
        var u = LoginAndName();
        Select(ListWith(u, 2)[0]);
        // Setting experience updates both labels within the same call, since no frame passes
        // before the asserts; 9001 experience reads level 4.
        HeroData.Instance.experience = 9001;
        Assert.Equal("Lvl. 4", Shown("_levelText"));
        Assert.Equal(new[] { "Mage lvl 4" }, HeroButtons());
    }

    [Fact]
    public void TheOlderCharacterMenuCreatesListsSelectsAndDeletesThroughTheSamePaths()
    {
        LoginAndName();
        var legacy = UICharacterMenu.Instance;
        legacy.CreateCharacter();
        // With no class chosen, CreateCharacter here produces a level 1 Huntress in the same hero
        // button list.
        Until(() => HeroButtons().SequenceEqual(new[] { "Huntress lvl 1" }));

        legacy.LoadCharacters();
        Until(() => legacy.GetComponentsInChildren<MenuCharBtn>().Length == 1);
        var button = legacy.GetComponentInChildren<MenuCharBtn>();
        // InputAction reaches the same end state as Select, with stats shown on the top panel.
        button.InputAction();
        Until(() => Shown("userKills") != "" && TopPanel.Instance.gameObject.activeSelf);
        Assert.Equal(button.char_id, PlayerPrefs.GetInt("char_id"));

        legacy.DeleteChar();
        // Once the only hero is gone, the status label reads "no heroes" and no buttons remain.
        Until(() => legacy.GetComponentsInChildren<Text>().Any(t => t.name == "statusLbl" && t.text == "no heroes"));
        Assert.Empty(legacy.GetComponentsInChildren<MenuCharBtn>());
    }
}
