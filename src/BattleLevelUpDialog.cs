/*
 * Shows a level-up dialog. It lists the class gear and skills that unlock at the hero's current
 * level as centered icons. Show() turns the dialog on only when HeroData reports a level-up, and
 * that runs OnEnable. OnEnable fills _unlockedItems through HasUnlockedItems and then creates one
 * BattleLevelUpIcon per entry under _iconContainer. OnDisable clears the list and the icons and
 * drops the BattleRecap parent, so every showing rebuilds from scratch. The two buttons either
 * open lobby screen 2 or call back to the parent's Lobby() before the dialog hides itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One unlocked reward as handed to BattleLevelUpIcon.SetData: whether it is gear or a skill, its
/// database id, and the icon to draw.
/// </summary>
[Serializable]
public class UnlockedItem
{
    public LevelUpIconType type;
    public int id;
    public Sprite sprite;
}

public class BattleLevelUpDialog : MonoBehaviour
{

    [SerializeField]
    private BattleLevelUpIcon _levelUpIconPrefab;
    [SerializeField]
    private Text _levelText;
    [SerializeField]
    private Text _congratsText;
    [SerializeField]
    private Transform _iconContainer;
    [SerializeField]
    private Button _visitShopButton;
    [SerializeField]
    private Button _continueButton;

    /// <summary>
    /// Filled as a side effect of HasUnlockedItems, TestUnlocked and the Add methods, and read by
    /// OnEnable to lay out icons.
    /// </summary>
    private List<UnlockedItem> _unlockedItems = new List<UnlockedItem>();

    /// <summary>
    /// Set by the owner before showing. OnContinue only returns to the lobby through it when it is
    /// non-null, and OnDisable resets it.
    /// </summary>
    public BattleRecap parent { get; set; }

    void OnEnable()
    {
        // HasUnlockedItems appends to the list rather than replacing it, so the list is emptied
        // first to avoid duplicate icons.
        _unlockedItems.Clear();
        bool hasUnlocked = HasUnlockedItems();
        _congratsText.gameObject.SetActive(false);

        // The label is set whether or not anything was unlocked. Only the congratulations text and
        // the icons depend on unlocks.
        _levelText.text = "Level " + HeroData.Instance.level;

        if (hasUnlocked)
        {
            float itemWidth = 220f;
            float spaceBetween = 40f;
            // Row start for icons 220 wide with 40 between them, centered on a 200-wide span. With
            // two items the row is 220*2+40 = 480 wide and the start is (200-480)/2 = -140.
            float startingPosX = (200f - (1f * (itemWidth * _unlockedItems.Count + spaceBetween * (_unlockedItems.Count - 1)))) / 2f;
            _congratsText.gameObject.SetActive(true);
            for (int i = 0; i < _unlockedItems.Count; ++i)
            {
                // Each icon steps 260 to the right, so two icons land at -140 and 120.
                float posX = startingPosX + (itemWidth + spaceBetween) * i;
                GameObject tempObj = Instantiate(_levelUpIconPrefab.gameObject) as GameObject;
                BattleLevelUpIcon newIcon = tempObj.GetComponent<BattleLevelUpIcon>();
                RectTransform rt = newIcon.transform.rectTransform();
                // Assigning the parent this way keeps the world transform, so local position and
                // scale are set right after it and are not inherited from the prefab's placement.
                rt.parent = _iconContainer;
                rt.localPosition = new Vector3(posX, 0f, 0f);
                rt.localScale = Vector3.one;
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.anchorMax = new Vector2(0.5f, 0.5f);
                // The icon only stores the type and id and displays the sprite.
                newIcon.SetData(_unlockedItems[i].type, _unlockedItems[i].id, _unlockedItems[i].sprite);
            }
        }
    }

    /// <summary>
    /// Destroys the icons built in OnEnable so the next showing starts with an empty container.
    /// </summary>
    void OnDisable()
    {
        _unlockedItems.Clear();
        _iconContainer.ClearChildren();
        parent = null;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Adds rewards without checking levels: the first item after the start of each class gear
    /// chain (the loop breaks on its first pass), plus every class skill. Entries build up in
    /// _unlockedItems like those from HasUnlockedItems.
    /// </summary>
    public void TestUnlocked()
    {
        CharacterData heroClass = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId);

        for (int i = 0; i < heroClass.classItems.Length; ++i)
        {
            Item currentItem = heroClass.classItems[i].nextItem;
            while (currentItem != null)
            {
                AddUnlockedGear(currentItem);
                break;
            }
        }

        for (int i = 0; i < heroClass.classSkills.Length; ++i)
        {
            var currentSkill = heroClass.classSkills[i];
            AddUnlockedSkill(currentSkill);
        }
    }

    /// <summary>
    /// Looks up the hero's class and collects rewards whose required level equals the current level
    /// exactly. It returns true if any were found and adds each one to _unlockedItems as it goes.
    /// </summary>
    public bool HasUnlockedItems()
    {
        int currentLevel = HeroData.Instance.level;
        bool hasUnlocked = false;

        CharacterData heroClass = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId);

        for (int i = 0; i < heroClass.classItems.Length; ++i)
        {
            // Each gear chain is walked from the item after classItems[i], following nextItem
            // links until the chain ends.
            Item currentItem = heroClass.classItems[i].nextItem;
            while (currentItem != null)
            {
                // Only an exact match counts, so items for lower levels are not listed again after
                // a later level-up.
                if (currentItem.merchandiseData.requiredLevel == currentLevel)
                {
                    hasUnlocked = true;
                    AddUnlockedGear(currentItem);
                    break; //only 1 per level obviously.
                }
                currentItem = currentItem.nextItem;
            }
        }

        // Skills are checked one by one with no early exit, so several skills at the same level
        // are all added.
        for (int i = 0; i < heroClass.classSkills.Length; ++i)
        {
            var currentSkill = heroClass.classSkills[i];
            if (currentSkill.skillData.requiredLevel == currentLevel)
            {
                hasUnlocked = true;
                AddUnlockedSkill(currentSkill);
            }
        }

        return hasUnlocked;
    }

    /// <summary>
    /// Turns a gear Item into an UnlockedItem, taking the id from its game data and the icon from
    /// its merchandise data.
    /// </summary>
    public void AddUnlockedGear(Item gear)
    {
        UnlockedItem newUnlockedItem = new UnlockedItem();
        newUnlockedItem.type = LevelUpIconType.GEAR;
        newUnlockedItem.id = gear.gameData.itemId;
        newUnlockedItem.sprite = gear.merchandiseData.itemIcon;
        _unlockedItems.Add(newUnlockedItem);
    }

    public void AddUnlockedSkill(Skill skill)
    {
        UnlockedItem newUnlockedItem = new UnlockedItem();
        newUnlockedItem.type = LevelUpIconType.SKILL;
        newUnlockedItem.id = skill.skillData.id;
        newUnlockedItem.sprite = skill.skillData.skillIcon;
        _unlockedItems.Add(newUnlockedItem);
    }

    /// <summary>
    /// Activating triggers OnEnable and the icon build, and deactivating triggers OnDisable's
    /// cleanup. The return value tells the caller whether the dialog is now visible.
    /// </summary>
    public bool Show()
    {
        bool leveledUp = HeroData.Instance.IsLevelUp();
        if (leveledUp)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
        return leveledUp;
    }

    /// <summary>
    /// Switches the lobby to screen index 2 and then closes, which clears the icons through
    /// OnDisable.
    /// </summary>
    public void OnVisitButton()
    {
        MainLobbyView.Instance().ManualScreenSelect(2);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The parent is notified before the dialog hides, because OnDisable sets parent to null.
    /// </summary>
    public void OnContinue()
    {
        if (parent != null)
        {
            parent.Lobby();
        }
        gameObject.SetActive(false);
    }
}
