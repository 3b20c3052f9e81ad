/*
 * Drives the lobby's hero screen: it shows the main menu, posts character create, list and delete
 * requests to the game server as JSON, and fills the character and class scroller lists from the
 * replies. A single instance is kept through the static Instance property and Awake, which also
 * subscribes the experience and currency handlers that OnDestroy removes. A successful create or
 * delete ends by calling LoadCharacters. That reply builds the list data, which the LoadTextures
 * coroutine hands to the scroller a frame later; after a creation it also uses that data to select
 * the new hero. BrowseChar cycles activeIndex through the playable classes and refreshes the stats
 * and skill previews for the class it lands on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

namespace GameUI
{
	public class UIHeroCustomizeMenu : MonoBehaviour {
		/// <summary>
		/// Number of playable classes read by LoadCharacters and LoadClasses; both index
		/// GetPlayableClasses()[i] for i below this count, so the playable class list must hold at
		/// least this many entries.
		/// </summary>
		private const int CLASS_COUNT = 3;
		/// <summary>
		/// Base for every request here; each call appends its endpoint path, such as
		/// "character/list" or "character/remove".
		/// </summary>
		private const string OWNER_URL = "https://api.game-server.example/";

	    /// <summary>
	    /// Index into the playable class list; BrowseChar wraps it to stay within 0..Count-1, and
	    /// activeClass reads through it.
	    /// </summary>
	    public int activeIndex = 1;
        /// <summary>
        /// Re-reads the playable class list on each access, so it follows later changes to
        /// activeIndex; CreateCharacter reads it once when building the request and again when the
        /// reply arrives.
        /// </summary>
        public CharacterData activeClass {
            get {
                return DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[activeIndex];
            }
        }

        /// <summary>
        /// Id returned by the last successful create, or -1 when none is pending; LoadTextures
        /// searches the list buttons for it to select the new hero, then resets it to -1.
        /// </summary>
        private int lastCharCreatedID = -1;

        public bool isCustomUserName;
        public string customUserName;
        /// <summary>
        /// Allocated by the first LoadCharacters call and reset to -1 for every class on each call.
        /// </summary>
        public int[] classNamingMax;
        /// <summary>
        /// Maps each playable class name to its index 0..CLASS_COUNT-1; Dictionary.Add throws if
        /// two of those classes share a name.
        /// </summary>
        public Dictionary<string, int> playableClassIndex;

        #region UI Items
        [SerializeField]
        private GameObject lobbyMainMenu;
        [SerializeField]
        private GameObject lobbyMainMenuAccountWindow;
        [SerializeField]
        private GameObject lobbyMainMenuAccountStatus;
        [SerializeField]
        private GameObject lobbyMainMenuAccountLinkedOptions;
        [SerializeField]
        private GameObject lobbyMainMenuAccountNotLinkedOptions;

        [SerializeField]
        private GameObject charButtonPrefab;
        [SerializeField]
        private GameObject classButtonPrefab;

		[SerializeField]
		private ScrollerCharList charList;
        [SerializeField]
        private ScrollerClassList classList;
        public MenuCharBtnGroup charBtnGroup;
        public Text currentCharClassText;

        [SerializeField]
        private GameObject RTCameraPrefab;

        [SerializeField]
        private Button CreateCharacterButton;

        [SerializeField]
        private Text statusLbl;

        //Character Preview Objects
        [SerializeField]
        private Transform preview;
        [SerializeField]
        private Transform previewAll;
        [SerializeField]
        private Text characterName;
        [SerializeField]
        private Text characterDesc;
        public InputField PlayerName;
	    public InputField customUserNameField;

        //Details Pannel Objects
        [SerializeField]
        private Text userName;
        [SerializeField]
        private Text userInfo;
        [SerializeField]
        private Text goldText;
        [SerializeField]
        private Text levelText;
        [SerializeField]
        private Text levelPercentText;
        [SerializeField]
        private Text levelExpText;
        [SerializeField]
        private Text levelNextText;
        [SerializeField]
        private Slider levelProgressSlider;
        [SerializeField]
        private Image LevelProgressImage;
        [SerializeField]
        private Text userClass;
        [SerializeField]
        private Text userMedals;
        [SerializeField]
        private Text userKills;
        [SerializeField]
        private Text userDeaths;
        [SerializeField]
        private Text userMatchWon;
        [SerializeField]
        private Text userMatchPlayed;

        //Skill Preview Objects
        [SerializeField]
        private GameObject SkillPreviewObj;
        
        //Skillpoint Objects
        [SerializeField]
        private Transform[] classesPreview;
		[SerializeField]
		private Text[] classNames;
		[SerializeField]
		private Image[] classSrites;

		[SerializeField]
		private Text rubyCountText;
		[SerializeField]
		private Text goldCountText;
        public Text previewClassText;

        public GameObject characterPreview;
        public Sprite[] itemBadge;
        public Sprite[] itemSlot;       
        #endregion

        public bool isLoggedIn;
        public bool breakForLinking;

        private bool isClassesLoaded = false;
        private int currentPopulatedHeroes;
        /// <summary>
        /// Character rows built by the latest LoadCharacters reply; LoadTextures passes them to
        /// charList a frame later.
        /// </summary>
        private EnhancedUI.SmallList<Data> _listData;
        [SerializeField]
        private HeroDescription _heroDesc;
        [SerializeField]
        private Medals _medals;
        [SerializeField]
        private Reward _reward;

	    private static UIHeroCustomizeMenu instance;
	    /// <summary>
	    /// Returns the instance set in Awake, or searches the scene when none has been set yet; the
	    /// result is null if the scene holds no such menu.
	    /// </summary>
	    public static UIHeroCustomizeMenu Instance{
	        get {
	            if (instance == null) {
	                instance = GameObject.FindObjectOfType<UIHeroCustomizeMenu>();
	            }

	            return instance;
	        }
	    }

        private bool _isInit;
		/// <summary>
		/// The first instance claims the static slot, and any later copy destroys its GameObject
		/// and returns before subscribing, so the event handlers are attached only by the surviving
		/// instance. If the Instance getter already found this object, the checks fall through to
		/// the subscriptions.
		/// </summary>
		void Awake(){
            if (instance == null) {
                instance = this;
                _isInit = true;
            } else if (instance != this) {
                Destroy(gameObject);    
                return;
            }

            HeroData.OnExperienceChanged += OnExperienceChanged;
            CurrencyManager.OnGoldValueChanged += SetCurrencyLabels;
            CurrencyManager.OnRubyValueChanged += SetCurrencyLabels;
		}

        /// <summary>
        /// Removes the handlers added in Awake so the static events stop calling into a destroyed
        /// menu.
        /// </summary>
        void OnDestroy() {
            HeroData.OnExperienceChanged -= OnExperienceChanged;
            CurrencyManager.OnGoldValueChanged -= SetCurrencyLabels;
            CurrencyManager.OnRubyValueChanged -= SetCurrencyLabels;
        }

        #region UIManager
        /// <summary>
        /// Shows the menu and then runs PlayNowMainMenu, which hides it again.
        /// </summary>
        public void LoadMainMenu(){
            lobbyMainMenu.SetActive(true);
            PlayNowMainMenu();
        }

        /// <summary>
        /// Shows the account status area with one of the linked or not-linked option sets visible
        /// and the other hidden.
        /// </summary>
        public void UpdateMainMenuAccountOptions(bool linked){
            lobbyMainMenuAccountStatus.SetActive(true);
            lobbyMainMenuAccountLinkedOptions.SetActive(linked);
            lobbyMainMenuAccountNotLinkedOptions.SetActive(!linked);
        }

        public void DisableMainMenuLinking(){
            lobbyMainMenuAccountStatus.SetActive(false);
        }

        /// <summary>
        /// When not logged in, it refreshes item, skill and game data from the login path instead
        /// of loading heroes. Once logged in, it loads the list with isStart true, which also
        /// fetches currency and moves from login to the lobby.
        /// </summary>
        public void PlayNowMainMenu(){
            Mixpanel.SendEvent("PlayNow");
            breakForLinking = false;
            lobbyMainMenu.SetActive(false);
            
            if(!isLoggedIn){
                DatabaseContainer.Instance.ItemDB.UpdateItemDataFromLogin();
                DatabaseContainer.Instance.SkillDB.UpdateSkillDataFromLogin();
                GameDatabase.UpdateGameDataFromLogin();
            }else{
                LoadCharacters(true, false);
            }
        }

         /// <summary>
         /// Opens the account window over the menu and sets breakForLinking; unlike
         /// PlayNowMainMenu, it loads no heroes when already logged in.
         /// </summary>
         public void LinkAccountMainMenu(){
             Mixpanel.SendEvent("LinkAccount");
            MenuController.Instance.DisableCreationProcess();
            MainLobbyView.Instance().Activate(0);
            lobbyMainMenu.SetActive(true);
            lobbyMainMenuAccountWindow.SetActive(true);
            breakForLinking = true;

            if(!isLoggedIn){
                DatabaseContainer.Instance.ItemDB.UpdateItemDataFromLogin();
                DatabaseContainer.Instance.SkillDB.UpdateSkillDataFromLogin();
                GameDatabase.UpdateGameDataFromLogin();
            }
         }

 
        /// <summary>
        /// Posts a creation request for the current class. On an OK reply it records the new id and
        /// reloads the list with autoSelect, so LoadTextures can select that hero; error replies
        /// show a notification and clear the load screen.
        /// </summary>
        public void CreateCharacter() {

            LoadScreen.Instance.OnBar("Creating Character...", 2, -1);
            Mixpanel.SendEvent("CharacterCreated");

            //Create a character
            CharacterCreateRequest charData = new CharacterCreateRequest(activeClass.classID);
            string data = JsonConvert.SerializeObject(charData);
            // Time.time at the request, so the analytics event can report the round trip in
            // seconds.
            float startTime = Time.time;

            EraDB.GameDatabase.Post(OWNER_URL + "character", data, delegate(HTTP.Request response) {
                if(response.exception == null){
                    // A reply can arrive without an exception yet still carry an error body; only
                    // a message of "OK" is parsed as a created character.
                    if(response.response.message == "OK"){
                        CharacterCreateResponse charCreateResponse = JsonConvert.DeserializeObject<CharacterCreateResponse>(response.response.Text);
                        lastCharCreatedID = charCreateResponse.id;
                        MenuController.Instance.HeroCreationToBack();

                        LoadCharacters(false, true);
                        Mixpanel.SendEvent("CreateCharacter", new Dictionary<string, object>(){{"CharacterTypeID", activeClass.classID}, {"ResponseTime", (Time.time - startTime)}});
                        MainLobbyView.Instance().EnableAllButtons();
                    }else{
                        ErrorResponse errorResp = JsonConvert.DeserializeObject<ErrorResponse>(response.response.Text);
                        string error = "Character Creation failed! " + errorResp.errorMessage;

                        // Errors that mention a name open the rename window, so the player can
                        // retry with another name.
                        if(errorResp.errorMessage.Contains("name")){
                            MenuController.Instance.LobbyHeroClassRenamemWindow.SetActive(true);
                        }
                        UINotification.Add(error, Color.red);
                        LoadScreen.Instance.Off();
                    }
                }else{
                    string error = "Character Creation failed! " + response.exception.Message;
                    UINotification.Add(error, Color.red);
                    LoadScreen.Instance.Off();
                }

            }, false, false);
        }

        #region Requests
        /// <summary>
        /// Fetches the account's heroes and rebuilds the list. isStart also pulls currency and
        /// moves to the lobby, and autoSelect marks the first button as selected so LoadTextures
        /// can replace that choice with the button of lastCharCreatedID.
        /// </summary>
        public void LoadCharacters(bool isStart = false, bool autoSelect = false) {
            LoadScreen.Instance.OnBar("Loading heroes on this account...", -1, -1f);
            charList.gameObject.SetActive(false);
            currentPopulatedHeroes = 0;
            // Built once: the first call maps each of the first CLASS_COUNT playable class names
            // to its index.
            if(playableClassIndex == null){
                classNamingMax = new int[CLASS_COUNT];
                playableClassIndex = new Dictionary<string, int>();
                for(int i = 0; i < CLASS_COUNT; i++){
                    playableClassIndex.Add(DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[i].className, i);
                }
            }
            // Runs on every call, so each reload starts every class from -1.
            for (int i = 0; i < CLASS_COUNT; i++) {
                classNamingMax[i] = -1;
            }
            // The body is a single space; an OK reply is read as a JSON array of the account's
            // characters.
            EraDB.GameDatabase.Post(OWNER_URL + "character/list", " ", delegate(HTTP.Request hResp) {
                if(hResp.exception == null){
                    if(hResp.response.message == "OK") {
                        CharacterDataObj[] response = JsonConvert.DeserializeObject<CharacterDataObj[]>(hResp.response.Text);
                        int numChars;
                        // A null result, as from a JSON null body, counts as zero characters.
                        if(response != null){
                            numChars = response.Length;
                        }else{
                            numChars = 0;
                        }
                        LoginSceneController.SendEventForLoadingTime();
                        _listData = new EnhancedUI.SmallList<Data>();
                        // Each row shows one above the server's level: a server level of 0 appears
                        // as "<class> lvl 1". group_id is the row's position in the reply.
                        for (int i = 0; i <= (numChars - 1); i++) {
                            DataCharList data  = new DataCharList();
                            data.CharClass = DatabaseContainer.Instance.ClassDB.GetClass(response[i].characterType).className;
                            data.CharLevel = (response[i].level + 1).ToString();
                            data.CharName = data.CharClass + " lvl " + data.CharLevel;
                            data.CharSprite = DatabaseContainer.Instance.ClassDB.GetClass(response[i].characterType).CharacterAvatar;
                            data.type = response[i].characterType;
                            data.char_id = response[i].characterId;
                            data.group_id = i;
                            data.statusLbl = statusLbl;
                            _listData.Add(data);
                        }
                        // Stores whether the account has any hero, for later reads of the
                        // "hasCharacter" preference.
                        if(numChars == 0){
                            PlayerPrefsX.SetBool("hasCharacter", false);
                        }else{
                            PlayerPrefsX.SetBool("hasCharacter", true);
                        }
                        MainLobbyView.Instance().DisableOnNoChar();
                        if(isStart){
                            CurrencyManager.RetrieveCurrencyDataFromServer();
                            MenuController.Instance.LoginToLobby();
                        }
                        
                        // selectedButton 0 tells LoadTextures a selection is wanted; -1 makes it
                        // only clear the load screen.
                        if(numChars > 0 && autoSelect){
                            charBtnGroup.selectedButton = 0;
                        }else{
                            charBtnGroup.selectedButton = -1;
                        }
                        // With heroes, the load screen stays up until LoadTextures finishes; the
                        // coroutine runs on UILobbyController's instance.
                        if(numChars > 0){
                            UILobbyController.Instance.StartCoroutine(LoadTextures(isStart));
                        }else{
                            charList.gameObject.SetActive(true);
                            LoadScreen.Instance.Off();
                        }
                    }
                    else{
                        ErrorResponse response = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
                        PlayerPrefsX.SetBool("hasCharacter", false);
                        // Only this error id moves on to the lobby; other error replies leave the
                        // current screen and only clear the load screen.
                        if(response.errorId == 133){ // if no chars, go here
                            MenuController.Instance.LoginToLobby();
                        }
                        MainLobbyView.Instance().DisableOnNoChar();
                        string error = "Load heroes unsuccessful! " + response.errorMessage;
                        LoadScreen.Instance.Off();
                    }
                }else{
                    PlayerPrefsX.SetBool("hasCharacter", false);
                    MainLobbyView.Instance().DisableOnNoChar();
                    string error = "Load heroes unsuccessful! " + hResp.exception.Message;
                    UINotification.Add(error, Color.red);
                    LoadScreen.Instance.Off();
                }
            }, true, true);

            // Runs as soon as the request is sent, not in its callback: an account with no user
            // name gets a random name suggestion and the alias window.
            if(string.IsNullOrEmpty(EraDB.GameDatabase.CurrentUserName)){
                    Mixpanel.SendEvent("NewNameSelect");
                    MenuController.Instance.GetRandomName();
                MenuController.Instance.LobbyHeroAliasWindow.SetActive(true);
            }
        }

        /// <summary>
        /// Waits one frame before handing the scroller its data. When a selection is flagged and a
        /// created id is pending, it selects the button whose char_id matches, clears the pending
        /// id and triggers that button through ChooseChar; otherwise it only hides the load screen.
        /// </summary>
        IEnumerator LoadTextures(bool isStart) {
            yield return 0;
            charList.Data = _listData;
            charList.gameObject.SetActive(true);

            if(charBtnGroup.selectedButton >= 0 && lastCharCreatedID > -1){
                // Waits until the list's buttons exist before searching them for the new id.
                while (Array.IndexOf(charBtnGroup.buttons, null) >= 0) yield return 0;
                charBtnGroup.selectedButton = Array.FindIndex(charBtnGroup.buttons, delegate(MenuCharBtn btn) { return btn.char_id == lastCharCreatedID; });
                lastCharCreatedID = -1;

                ChooseChar();
            }else{
                LoadScreen.Instance.Off();
            }
        }

        #region OnInfoData
        /// <summary>
        /// Handles one info reply by unsubscribing itself, then requests the bought items and
        /// skills.
        /// </summary>
        public void OnGetInfoData(CharacterDataInfo data){
            // unsub this
            HeroData.OnGetInfoData -= OnGetInfoData;
            HeroInventory.Instance().GetBoughtItems(true);
            HeroInventory.Instance().GetBoughtSkills(true);
        }
        /// <summary>
        /// Removes itself on its first call and subscribes the equipped-items handler in its place,
        /// so the handlers fire in order: bought first, then equipped.
        /// </summary>
        private void OnGetBoughtItems(bool successful, Item[] items){
            // unsub this
            HeroInventory.OnGetBoughtItems -= OnGetBoughtItems;

            // sub new request
            HeroInventory.OnGetEquippedItems += OnGetEquippedItems;
        }
        /// <summary>
        /// Only a successful reply unsubscribes and chains to the equipped-skills handler; after a
        /// failure it stays subscribed for the next reply.
        /// </summary>
        private void OnGetBoughtSkills(bool successful, Skill[] skills){
            if(successful){
                // unsub this
                HeroInventory.OnGetBoughtSkills -= OnGetBoughtSkills;

                // sub new request
                HeroInventory.OnGetEquippedSkills += OnGetEquippedSkills;
            }
        }
        /// <summary>
        /// Removes itself on its first call, ending the items chain.
        /// </summary>
        private void OnGetEquippedItems(bool successful, Item[] items){
            // unsub this
            HeroInventory.OnGetEquippedItems -= OnGetEquippedItems;
        }
        /// <summary>
        /// Removes itself on its first call, ending the skills chain.
        /// </summary>
        private void OnGetEquippedSkills(bool successful, Skill[] skills){
            // unsub this
            HeroInventory.OnGetEquippedSkills -= OnGetEquippedSkills;
        }
        #endregion

        #endregion

        /// updates UI 
        public void SetCurrencyLabels() {
            // Called through Awake's subscriptions whenever gold or rubies change; both labels are
            // rewritten, whichever value changed.
            rubyCountText.text = CurrencyManager.Ruby.ToString();
            goldCountText.text = CurrencyManager.Gold.ToString();
        }

        #region GetCharInfo
        /// <summary>
        /// Moves activeIndex by dir and wraps at both ends: with three classes, 2 + 1 becomes 0 and
        /// 0 - 1 becomes 2. It then shows the stats and the skill preview for the class at the new
        /// index.
        /// </summary>
        public void BrowseChar(int dir){
            activeIndex += dir;
            if(activeIndex > DatabaseContainer.Instance.ClassDB.GetPlayableClasses().Count - 1)
			{
                activeIndex = 0;
			}
            else if(activeIndex < 0)
			{
                activeIndex = DatabaseContainer.Instance.ClassDB.GetPlayableClasses().Count - 1;
			}

            SelectChar(DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[activeIndex].classID);
            PreviewSkills(DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[activeIndex].classID);
        }

        /// <summary>
        /// Fires the selected list button's action; selectedButton must be a valid index into
        /// buttons.
        /// </summary>
        public void ChooseChar(){
            charBtnGroup.buttons[charBtnGroup.selectedButton].InputAction();
        }

        /// <summary>
        /// Writes the kill, death and win counts passed in, with matches played as wins plus losses
        /// (4 wins and 3 losses show 7), then refreshes the description and medal panels.
        /// </summary>
        public void SelectChar(int type, string name = "", string info = "", int level = 1, int expCarry = 0, int expNext = 0, int kills = 0, int deaths = 0, int wins = 0, int looses = 0, int medals = 0){
		    CharacterData classInfo = DatabaseContainer.Instance.ClassDB.GetClass(type);
			userDeaths.text = deaths.ToString();
			userKills.text = kills.ToString();
			userMatchWon.text = wins.ToString();
			userMatchPlayed.text = (wins+looses).ToString();

            _heroDesc.SetData();
            _medals.SetData();
        }

        /// <summary>
        /// Skips data whose experience is -1. Otherwise it refreshes the stats and, when a hero
        /// button is selected, rewrites that button's level text and its "&lt;class&gt; lvl N" name
        /// with data.level as given.
        /// </summary>
        private void OnExperienceChanged(HeroData data) 
        {
            if (data.experience != -1) {
                userDeaths.text = data.deaths.ToString();
                userKills.text = data.kills.ToString();
                userMatchWon.text = data.wins.ToString();
                userMatchPlayed.text = (data.wins + data.losses).ToString();
                if (charBtnGroup.selectedButton > -1) {
                    charBtnGroup.buttons[charBtnGroup.selectedButton].CharLevel.text = data.level.ToString();
                    charBtnGroup.buttons[charBtnGroup.selectedButton].CharName.text = charBtnGroup.buttons[charBtnGroup.selectedButton].CharClass.text + " lvl " + data.level.ToString();
                }
            }
        }
        #endregion

        /// <summary>
        /// Does nothing without a selected hero. It posts the selected button's char_id for
        /// removal; on success it clears the stored hero preferences if they belong to that hero,
        /// then reloads the list.
        /// </summary>
        public void DeleteChar() {
            Mixpanel.SendEvent("DeleteChar");
            if(charBtnGroup.selectedButton < 0){
                return;
            }
            MenuController.Instance.lobbyHeroDeleteConfirmWindow.SetActive(false);

            cIDRequest data = new cIDRequest(charBtnGroup.buttons[charBtnGroup.selectedButton].char_id);
            string ser_data = JsonConvert.SerializeObject(data);

            LoadScreen.Instance.OnBar("Deleting character. Please wait...", 2, -1);


            EraDB.GameDatabase.Post(OWNER_URL + "character/remove", ser_data, delegate(HTTP.Request resp) {
                if(resp.exception == null){
                    if(resp.response.message == "OK"){
                        // selectedButton is read again when the reply arrives, so the id compared
                        // is that of the button selected at that moment, against the stored
                        // char_id, with -1 when none is stored.
                        if(charBtnGroup.selectedButton > -1 && charBtnGroup.buttons[charBtnGroup.selectedButton].char_id == PlayerPrefs.GetInt("char_id", -1)){
                            //Delete all the PlayerPrefs as we deleted our character the player is using
                            PlayerPrefs.DeleteKey("char_id");
                            PlayerPrefs.DeleteKey("name");
                            PlayerPrefs.DeleteKey("class_id");

                            //Change the players avatar in the lobby back to default
                            MenuController.Instance.ChangeHeroAvatar(-1);
                        }
                        LoadCharacters();
                    }else{
                        ErrorResponse errorResp = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                        string error = "Character deletion failed! " + errorResp.errorMessage;
                        UINotification.Add(error, Color.red);
                        LoadScreen.Instance.Off();
                    }
                }
                else{
                    string error = "Character deletion failed! " + resp.exception.Message;
                    UINotification.Add(error, Color.red);
                    LoadScreen.Instance.Off();
                }
                LoadScreen.Instance.Off();

            }, false, false);
        }
        #endregion

        #region Skills
        /// <summary>
        /// Fills the i-th UISkillPreview child with the class's i-th skill name and icon, then
        /// fires the "preview" animator trigger; there must be at least as many preview children as
        /// class skills.
        /// </summary>
        public void PreviewSkills(int type){
            CharacterData activeClass = DatabaseContainer.Instance.ClassDB.GetClass(type);
            for (int i = 0; i < activeClass.classSkills.Length; i++) {
                UISkillPreview preview = SkillPreviewObj.GetComponentsInChildren<UISkillPreview>()[i];

                string name = activeClass.classSkills[i].skillData.name;
                // Drops a trailing "_" of the skill name.
                preview.Name.text = name.TrimEnd('_');
                preview.Icon.sprite = activeClass.classSkills[i].skillData.skillIcon;
            }
            SkillPreviewObj.GetComponent<Animator>().SetTrigger("preview");
        }
        #endregion

        /// <summary>
        /// Builds the class scroller once per instance; isClassesLoaded stops later calls. ClassId
        /// is the position in the playable list (0..CLASS_COUNT-1), not the class's classID, and
        /// the local list shadows the _listData field.
        /// </summary>
        public void LoadClasses(){
            if(isClassesLoaded){
                return;
            }
            isClassesLoaded = true;
            EnhancedUI.SmallList<Data> _listData = new EnhancedUI.SmallList<Data>();
            List<CharacterData> playableClasses = DatabaseContainer.Instance.ClassDB.GetPlayableClasses();
            for (int i = 0; i < CLASS_COUNT; i++) {
                CharacterData classInfo = DatabaseContainer.Instance.ClassDB.GetClass(playableClasses[i].classID);
                DataClassList data  = new DataClassList();
                data.CharClass = classInfo.className;
                data.CharSprite = classInfo.CharacterAvatar;
                data.ClassId = i;
                _listData.Add(data);
            }
            classList.Data = _listData;
        }

        /// <summary>
        /// Switches the lobby view to screen index 1.
        /// </summary>
        public void OnBattleNow(){
           MainLobbyView.Instance().ManualScreenSelect(1);
        }
	}
}
