/*
 * Persistent singleton holding the signed-in character's profile and progress. Init restores the
 * character from PlayerPrefs and fills a static experience table. SetData fetches stats over HTTP
 * while HeroInventory loads bought and then equipped items and skills, and the load screen hides
 * once both equipped responses have arrived. Setting experience recomputes level, carried
 * experience and the span to the next level from the table, and IsLevelUp compares level with
 * lastLevel to fire OnLevelUp.
 */
using UnityEngine;
using Newtonsoft.Json;

public class HeroData : MonoBehaviour
{
    /// <summary>
    /// One-shot listeners: GetInfoData calls them after a successful fetch and resets the action to
    /// a no-op on every outcome.
    /// </summary>
    public static System.Action<CharacterDataInfo> OnGetInfoData = (a) => { };

    private const int MAX_LEVEL = 100;
    private const int LEVEL_INCREMENT = 1000;
    private const float LEVEL_MULTIPLIER = 1.5f;

    public static System.Action<int> OnLevelUp = (a) => { };

    /// <summary>
    /// Cumulative experience needed to reach each level, with index 0 for level 1; filled by
    /// generateExpTable.
    /// </summary>
    private static int[] expForLevels = new int[MAX_LEVEL];

    private bool _isInit;
    private bool _isSettingData;

    public string charName = string.Empty;
    public int charId = -1;
    public int classId = -1;
    private CharacterData _data;
    private int _experience;
    public int gold;
    public int kills;
    public int deaths;
    public int wins;
    public int losses;
    public int medals;

    private int _level;
    private int _expCarry;
    private int _expToNext;
    private int _lastLevel;

    private bool _isItemInventoryRetrieving;
    private bool _isSkillInventoryRetrieving;

    public bool isRetrieveItemSkillData
    {
        // True while either inventory request is pending. The setter marks both at once.
        get { return _isItemInventoryRetrieving || _isSkillInventoryRetrieving; }
        set 
        {
            _isItemInventoryRetrieving = value;
            _isSkillInventoryRetrieving = value;
        }
    }

    public CharacterData data
    {
        get { return _data; }
    }

    /// <summary>
    /// Assigning experience -1 sets level, carry and next span to -1 and still raises
    /// OnExperienceChanged.
    /// </summary>
    public void Reset()
    {
        charName = string.Empty;
        charId = -1;
        classId = -1;

        experience = -1;
        gold = 0;
        kills = 0;
        deaths = 0;
        wins = 0;
        losses = 0;
        medals = 0;
    }

    public int experience
    {
        get
        {
            return _experience;
        }
        set
        {
            _experience = value;
            if (value == -1)
            {
                _level = -1;
                _expCarry = -1;
                _expToNext = -1;
            }
            else
            {
                // The order matters: carry and next span both read the level just computed.
                CalculateLevel();
                CalculateExpCarry();
                CalculateExpToNext();
            }

            // Listeners hear every assignment, including the -1 reset.
            OnExperienceChanged(this);
        }
    }

    public int level
    {
        get
        {
            return _level;
        }
    }

    public int lastLevel
    {
        get
        {
            return _lastLevel;
        }
        set
        {
            _lastLevel = value;
        }
    }

    public int expCarry
    {
        get
        {
            return _expCarry;
        }
    }

    public int expToNext
    {
        get
        {
            return _expToNext;
        }
    }

    private static HeroData _instance = null;

    public static bool Exists()
    {
        return _instance != null;
    }

    public static HeroData Instance
    {
        get
        {
            if (!Exists())
            {
                // This calls the class's own helper, which builds a new GameObject and adds the
                // component; its OnEnable then registers it as the instance.
                return Instantiate();
            }
            return _instance;
        }
    }

    private static HeroData Instantiate()
    {
        GameObject gameObject = new GameObject("HeroData");
        return gameObject.AddComponent<HeroData>();
    }

    void OnEnable()
    {
        if (!_isInit)
        {
            // The first instance claims the singleton and survives scene loads, and a later copy
            // destroys its own GameObject.
            if (_instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
                UILobbyController.Instance.dontDestroyObjects.Add(gameObject);
                Init();
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _isInit = true;
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Init()
    {
        charId = PlayerPrefs.GetInt("char_id", -1);
        charName = PlayerPrefs.GetString("name", string.Empty);
        classId = PlayerPrefs.GetInt("class_id", -1);

        // Class data loads only when a character was saved before.
        if (charId > -1)
        {
            CreateCurrentData();
        }

        // The table is refilled on each Init, and expForLevel reads from it.
        generateExpTable();
    }

    public static System.Action<HeroData> OnExperienceChanged = (a) => { };

    public void SetData(int characterId, string characterName, int characterType)
    {
        // _isSettingData stays true until one of the equipped lists arrives successfully.
        _isSettingData = true;

        GetInfoData(characterId);
        SetLoginData(characterId, characterName, characterType);
        SetPlayerPrefsData();
    }

    public void SetPlayerPrefsData()
    {
        PlayerPrefs.SetInt("char_id", charId);
        PlayerPrefs.SetString("name", charName);
        PlayerPrefs.SetInt("class_id", classId);
    }

    public void SetLoginData(int characterId, string characterName, int characterType)
    {
        charId = characterId;
        charName = characterName;
        // Class data reloads only when the class type changes.
        if (classId != characterType)
        {
            CreateData(characterType);
        }
        classId = characterType;

        // The handlers unsubscribe themselves when called, so each login registers them for one
        // response.
        HeroInventory.OnGetBoughtItems += OnGetBoughtItems;
        HeroInventory.OnGetBoughtSkills += OnGetBoughtSkills;

        HeroInventory.Instance().GetBoughtItems(true);
        HeroInventory.Instance().GetBoughtSkills(true);
    }

    public void CalculateLevel()
    {
        int i = 1;
        // Advances while experience strictly exceeds the next level's threshold, capped at
        // MAX_LEVEL. With thresholds 0, 1500 and 4500, 2000 experience stops at level 2, while
        // exactly 1500 stays at level 1.
        for (; i < MAX_LEVEL && experience > expForLevel(i + 1); i++) { }
        _level = i;
    }

    public void CalculateExpCarry()
    {
        // For example, 2000 experience at level 2 carries 500 past the 1500 threshold.
        _expCarry = experience - expForLevel(level);
    }

    public void CalculateExpToNext()
    {
        // At level 2 this is 4500 minus 1500, so 3000; at MAX_LEVEL both lookups hit the last
        // entry and the span is 0.
        _expToNext = expForLevel(level + 1) - expForLevel(level);
    }

    public void OnGetBoughtItems(bool isSuccess, Item[] itemList)
    {
        HeroInventory.OnGetBoughtItems -= OnGetBoughtItems;

        // Equipped items are requested only after the bought items succeed.
        if (isSuccess)
        {
            HeroInventory.OnGetEquippedItems += OnGetEquippedItems;
            HeroInventory.Instance().GetEquippedItems();
        }
    }

    public void OnGetBoughtSkills(bool isSuccess, Skill[] skillList)
    {
        HeroInventory.OnGetBoughtSkills -= OnGetBoughtSkills;

        if (isSuccess)
        {
            HeroInventory.OnGetEquippedSkills += OnGetEquippedSkills;
            HeroInventory.Instance().GetEquippedSkills();
        }
    }

    public void OnGetEquippedItems(bool isSuccess, Item[] items)
    {
        HeroInventory.OnGetEquippedItems -= OnGetEquippedItems;

        if (isSuccess)
        {
            _isSettingData = false;
        }

        // A failed request is no longer pending either, so the screen waits for the other one alone.
        _isItemInventoryRetrieving = false;
        if (!isRetrieveItemSkillData)
        {
            GameUI.LoadScreen.Instance.Off();
        }
    }

    public void OnGetEquippedSkills(bool isSuccess, Skill[] skills)
    {
        HeroInventory.OnGetEquippedSkills -= OnGetEquippedSkills;

        if (isSuccess)
        {
            _isSettingData = false;
        }

        // A failed request is no longer pending either, so the screen waits for the other one alone.
        _isSkillInventoryRetrieving = false;
        if (!isRetrieveItemSkillData)
        {
            GameUI.LoadScreen.Instance.Off();
        }
    }

    public void OnPartyCreated()
    {
        PartyManager.OnPartyCreated -= OnPartyCreated;
        GameUI.LoadScreen.Instance.Off();
    }

    public void GetInfoData(int characterId)
    {
        GameUI.LoadScreen.Instance.OnBar("Getting the hero data...", 1, -1);
        string URL = "https://api.hero-game.example/character/" + characterId + "/data";

        // Both pending flags go up before the requests start, and each equipped handler clears its
        // own.
        isRetrieveItemSkillData = true;

        EraDB.GameDatabase.Get(URL, (dataResp) =>
        {
            if (dataResp.exception == null)
            {
                // Success needs both no exception and an OK message; otherwise the error is shown
                // and the load screen hides.
                if (dataResp.response.message == "OK")
                {
                    CharacterDataInfo mCharacterDataInfo = JsonConvert.DeserializeObject<CharacterDataInfo>(dataResp.response.Text);

                    Instance.SetInfoData(
                        mCharacterDataInfo.experience,
                        mCharacterDataInfo.kills,
                        mCharacterDataInfo.deaths,
                        mCharacterDataInfo.wins,
                        mCharacterDataInfo.losses,
                        mCharacterDataInfo.gold,
                        mCharacterDataInfo.medals
                    );
                    CurrencyManager.RetrieveCurrencyDataFromServer();
                    OnGetInfoData(mCharacterDataInfo);
                    OnGetInfoData = (a) => { };
                }
                else
                {
                    ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(dataResp.response.Text);
                    string message = "Getting the hero data unsuccessful! " + errorResponse.errorMessage;
                    UINotification.Add(message, Color.red);
                    GameUI.LoadScreen.Instance.Off();

                    OnGetInfoData = (a) => { };
                }
            }
            else
            {
                string message = "Getting the hero data unsuccessful! " + dataResp.exception.Message;
                UINotification.Add(message, Color.red);
                GameUI.LoadScreen.Instance.Off();

                OnGetInfoData = (a) => { };
            }

        }, true);
    }

    public void SetInfoData(int heroExp, int heroKills, int heroDeaths, int heroWins, int heroLosses, int heroGold, int medalsInput)
    {
        experience = heroExp;
        kills = heroKills;
        deaths = heroDeaths;
        wins = heroWins;
        losses = heroLosses;
        gold = heroGold;
        medals = medalsInput;
        // Aligning lastLevel with the loaded data keeps the fetch itself from counting as a level
        // up.
        lastLevel = level;

        GameUI.MenuController.Instance.ChangeHeroAvatar(classId);

        // Outside a party, the lobby switches to its first screen.
        if (PartyManager.currentParty == null)
        {
            MainLobbyView.Instance().ManualScreenSelect(0);
        }
    }

    public void CreateCurrentData()
    {
        CreateData(classId);
    }

    public void CreateData(int classTypeID)
    {
        _data = null;
        _data = DatabaseContainer.Instance.ClassDB.GetClass(classTypeID);
    }

    public bool IsLevelUp()
    {
        // lastLevel is synced after a rise, so OnLevelUp fires once per increase and receives the
        // new level.
        bool isLevelUp = (level > lastLevel);

        if (isLevelUp)
        {
            lastLevel = level; 
            OnLevelUp(lastLevel);
        }
        
        return isLevelUp;
    }

    private static void generateExpTable()
    {
        // Each step adds 1500 times its step number, so levels 1 to 4 need 0, 1500, 4500 and 9000.
        var tempInc = 1;
        var expCap = 0;
        for (int i = 1; i < expForLevels.Length + 1; i++)
        {
            expForLevels[i - 1] = expCap;
            expCap += (int)(LEVEL_INCREMENT * (tempInc * LEVEL_MULTIPLIER));
            tempInc += 1;
        }
    }

    public static int expForLevel(int level)
    {
        // Level 0 is read as 1, and any level above MAX_LEVEL gets the last entry.
        level = level == 0 ? 1 : level;

        if (level <= MAX_LEVEL)
            return expForLevels[level - 1];
        else {
            return expForLevels[99];
        }
    }
}
