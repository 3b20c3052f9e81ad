/*
 * Drives the character-select screen: browsing playable classes into a 3D preview, creating,
 * listing and deleting characters on the game server, and showing a class's skills. Each server
 * call goes through EraDB.GameDatabase.Post with a callback that checks first for a transport
 * exception, then for an "OK" message, and otherwise parses an ErrorResponse from the body. A
 * loading overlay is switched on before a request and switched off in its callback, or in
 * GetLevels, which LoadCharacters calls at its end. BrowseChar changes activeIndex, which decides
 * the class CreateCharacter sends, and SelectChar repaints the shared preview and text fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GameUI
{
    public class UICharacterMenu : MonoBehaviour
    {
        /// <summary>
        /// Cached by Instance on its first successful lookup; nothing else in this class assigns
        /// it.
        /// </summary>
        private static UICharacterMenu instance;

        [SerializeField] private GameObject charButtonPrefab;
        /// <summary>
        /// Parent of the per-character buttons; LoadCharacters empties and refills it, and
        /// GetLevels walks its children.
        /// </summary>
        [SerializeField] private Transform CharacterList;

        [SerializeField] private Button CreateCharacterButton;
        [SerializeField] private Text statusLbl;

        /// <summary>
        /// Holds the instantiated class model; SelectChar and DeleteChar remove a model only when
        /// this transform has more than one child.
        /// </summary>
        [SerializeField] private Transform preview;
        [SerializeField] private Transform previewAll;
        [SerializeField] private Text characterName;
        [SerializeField] private Text characterDesc;

        [SerializeField] private InputField PlayerName;
        [SerializeField] private Text userName;
        [SerializeField] private Text userInfo;
        [SerializeField] private Text goldText;
        [SerializeField] private Text levelText;
        [SerializeField] private Text levelProgressText;
        [SerializeField] private Slider levelProgressSlider;

        [SerializeField] private GameObject SkillPreviewObj;

        public GameObject characterPreview;

        static Action<HTTP.Request> ut;

        /// <summary>
        /// Re-read from the playable class list on every access, so it follows whatever activeIndex
        /// holds at that moment.
        /// </summary>
        public CharacterData activeClass //in the List<sensei>,after browsing,the activeSensei 
        {
            //is a value based on the slot you've chosen.then is used to instantiate.
            get { return DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[activeIndex]; }
        }

        public static UICharacterMenu Instance
        {
            get
            {
                // The scene search runs only while nothing is cached, so it repeats on each access
                // until a menu exists in the scene.
                if (instance == null)
                {
                    instance = FindObjectOfType<UICharacterMenu>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Starts at 1, so before any browsing the second playable class is the active one;
        /// BrowseChar keeps it within 0 to Count-1.
        /// </summary>
        private int activeIndex = 1;

        //this creates a new sensei : gathers stuff from the current setup. the new sensei is the active sensei.
        //when we create,we pass the user input - name.
        //when we create,the data is saved to the database.
        public void CreateCharacter()
        {
            // The request carries only the class ID of the browsed class; the typed player name is
            // used only locally after success.
            CharacterCreateRequest request = new CharacterCreateRequest(activeClass.classID);
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(request);

            LoadScreen.Instance.On("If this is your first time. Please be patient. ");

            // Time.time in seconds at send, used to report the round-trip time in the analytics
            // event.
            float startTime = Time.time;
            EraDB.GameDatabase.Post("https://api.game-server.example/character", json, (response) =>
            {
                // Transport failures arrive as response.exception; the server's message is read
                // only when that is null.
                if (response.exception == null)
                {
                    if (response.response.message == "OK")
                    {
                        //Load 2nd menu
                        MenuController.Instance.ShowSelectMenu();
                        //Populate 2nd menu with new character
                        SelectChar(activeClass.classID, PlayerName.text, activeClass.className, "0", "1", 0);
                        //update Inventory
                        UIMenuInventory.Instance.LoadInventory(activeClass);
                        // Sent only on success, with the class ID and the seconds since sending,
                        // e.g. 2.4 if sent at 10.0 and answered at 12.4.
                        Mixpanel.SendEvent("CreateCharacter", new System.Collections.Generic.Dictionary<string, object>() {
                            {"CharacterTypeID", activeClass.classID},
                            {"ResponseTime", Time.time - startTime},
                        });
                    }
                    else
                    {
                        // A non-OK reply body is parsed as an ErrorResponse and its errorMessage
                        // shown as a red notification.
                        ErrorResponse error = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorResponse>(response.response.Text);
                        string errorMsg = "Character Creation failed! " + error.errorMessage;
                        UINotification.Add(errorMsg, Color.red);
                    }
                }
                else
                {
                    string errorMsg = "Character Creation failed! " + response.exception.Message;
                    UINotification.Add(errorMsg, Color.red);
                }
                // Reached on every path through the callback, so the overlay turned on above is
                // cleared whatever the outcome.
                LoadScreen.Instance.Off();
            }, false, false);
        }

        //--------- getting user's saved characters----------

        //load the characters that the player has saved.
        //make buttons for each saved character. 
        //give a name to each button.
        //populate 2nd level menu with the saved char's info.
        public void LoadCharacters()
        {
            //UI to show loading state
            LoadScreen.Instance.On("If this is your first time. Please be patient. ");

            //Clear children under the char list
            ExtensionMethods.ClearChildren(CharacterList);

            // The list request sends a single space as its body; the buttons are built only once
            // the reply arrives.
            EraDB.GameDatabase.Post("https://api.game-server.example/character/list", " ", (hResp) =>
            {
                if (hResp.exception == null)
                {
                    if (hResp.response.message == "OK")
                    {
                        // Each element gives a characterType, looked up in the class DB for its
                        // name, and a characterId stored on its button.
                        CharacterDataObj[] charInfoArray = Newtonsoft.Json.JsonConvert.DeserializeObject<CharacterDataObj[]>(hResp.response.Text);

                        int numChars = charInfoArray.Length;
                        // Same as i < numChars; an empty array makes no buttons.
                        for (int i = 0; i <= numChars - 1; i++)
                        {
                            GameObject charButton = Instantiate(charButtonPrefab);
                            charButton.transform.SetParent(CharacterList);
                            charButton.transform.localPosition = Vector3.zero;
                            // Moves the list's lower edge down 50 units per button, so with three
                            // characters the last pass sets it to -100.
                            CharacterList.GetComponent<RectTransform>().offsetMin = new Vector2(0, -50 * i);
                            charButton.transform.localScale = Vector3.one;
                            charButton.GetComponent<MenuCharBtn>().CharClass.text = DatabaseContainer.Instance.ClassDB.GetClass(charInfoArray[i].characterType).className;
                            charButton.GetComponent<MenuCharBtn>().type = charInfoArray[i].characterType;
                            charButton.GetComponent<MenuCharBtn>().char_id = charInfoArray[i].characterId;
                            charButton.GetComponent<MenuCharBtn>().CharName.text = charButton.GetComponent<MenuCharBtn>().CharClass.text + "Lvl " + charButton.GetComponent<MenuCharBtn>().CharLevel.text;
                            // The character whose ID matches the saved char_id (default 0) is
                            // selected again through its button, and its name, class and IDs are
                            // written back to PlayerPrefs.
                            if (charInfoArray[i].characterId == PlayerPrefs.GetInt("char_id", 0))
                            {
                                charButton.GetComponent<MenuCharBtn>().InputAction();
                                PlayerPrefs.SetString("name", charButton.GetComponent<MenuCharBtn>().CharName.text);
                                PlayerPrefs.SetString("class_text", DatabaseContainer.Instance.ClassDB.GetClass(charInfoArray[i].characterType).className);
                                PlayerPrefs.SetInt("class_id", charInfoArray[i].characterType);
                                PlayerPrefs.SetInt("char_id", charInfoArray[i].characterId);
                            }
                        }

                    }
                    else
                    {
                        // Failures here go to the status label instead of the notification list.
                        ErrorResponse er = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
                        ExtensionMethods.PopStatus(statusLbl, Color.red, er.errorMessage);
                    }
                }
                else
                {
                    ExtensionMethods.PopStatus(statusLbl, Color.red, hResp.exception.Message);
                }
                // Called on every outcome, failures included, because GetLevels is where the
                // loading overlay is hidden.
                GetLevels();
            }, true, false);
        }

        /// <summary>
        /// Sends one request per listed button, keyed by its char_id, and hides the overlay right
        /// after sending them, before any reply has come back.
        /// </summary>
        public void GetLevels()
        {
            for (int i = 0; i < CharacterList.childCount; i++)
            {
                // Each child of CharacterList is expected to carry a MenuCharBtn, as
                // LoadCharacters builds them.
                MenuCharBtn charBtn = CharacterList.GetChild(i).GetComponent<MenuCharBtn>();
                var request = new IDRequest(charBtn.char_id);
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                EraDB.GameDatabase.Post("https://api.game-server.example/character", json, delegate (HTTP.Request dataResp)
                {
                    if (dataResp.exception == null)
                    {
                        if (dataResp.response.message == "OK")
                        {
                            CharacterDataInfo data = Newtonsoft.Json.JsonConvert.DeserializeObject<CharacterDataInfo>(dataResp.response.Text);

                            int exp = PlayerPrefs.GetInt(data.characterId.ToString() + "experience", 0);
                        }
                    }
                }, false, false);
            }
            LoadScreen.Instance.Off();

        }

        //Browse forwards or backwards
        public void BrowseChar(int dir)
        {
            activeIndex += dir;
            // Wraps at both ends: with four playable classes, index 3 plus 1 becomes 0 and index 0
            // minus 1 becomes 3.
            if (activeIndex > DatabaseContainer.Instance.ClassDB.GetPlayableClasses().Count - 1) { activeIndex = 0; }
            if (activeIndex < 0) { activeIndex = DatabaseContainer.Instance.ClassDB.GetPlayableClasses().Count - 1; }
            // Shows the browsed class with blank name and info, zero gold and level 1, then plays
            // its skill preview.
            SelectChar(DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[activeIndex].classID, string.Empty, string.Empty, "0", "1");
            PreviewSkills(DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[activeIndex].classID);
        }

        //loads character info into the second menu.

        //when selected from load menu, this function loads in the active character for its corresponding button in the first menu.
        //first, it checks to see if there is a character model. If so, it clears out the character model and makes room for the new character.
        //the type is the number of the corresponding character.
        public void SelectChar(int type, string name = "", string info = "", string gold = "0", string level = "1", int exp = 0)
        {
            //check to see if we have characters 
            if (preview.childCount > 1)
            {
                // Removes the previous model, found by its CharacterRotater component, before the
                // new one is added.
                Destroy(preview.GetComponentInChildren<CharacterRotater>().gameObject);
            }
            //create new character
            CharacterData currentClass = DatabaseContainer.Instance.ClassDB.GetClass(type);
            // The class model is instantiated under preview with zero offset and unit scale and
            // becomes the new characterPreview.
            characterPreview = Instantiate(currentClass.CharacterModel);
            characterPreview.transform.SetParent(preview);
            characterPreview.transform.localPosition = Vector3.zero;
            characterPreview.transform.localScale = Vector3.one;
            characterName.text = currentClass.className;
            string classDesc = string.Empty;
            // The description joins every class skill's text, each followed by a blank line.
            foreach (Skill skill in currentClass.classSkills)
            {
                classDesc += skill.skillData.description + "\n \n";
            }
            characterDesc.text = classDesc;
            goldText.text = "Gold: " + gold;
            levelText.text = "Level: " + level;
            // Bar and label show exp modulo 100: exp 250 sets the slider to 50 and reads 50/100,
            // while the level text comes only from the level argument.
            levelProgressSlider.value = exp % 100;
            levelProgressText.text = (exp % 100) + "/100";
            userName.text = name;
            userInfo.text = info;
        }

        //delete the active character. access through "delete" button.
        //Here, we first get the player pref for the character ID. Then, requests the DB delete it.
        //upon deletion, it clears out the second menu information, so the player can either 
        //select a new character or create a new one.
        //reloads the first menu afterwards.
        public void DeleteChar()
        {
            // The character to delete is read from the saved char_id, not from the on-screen
            // selection; without that key GetInt returns 0.
            cIDRequest request = new cIDRequest(PlayerPrefs.GetInt("char_id"));
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(request);
            LoadScreen.Instance.On("Deleting character. Please wait...");
            EraDB.GameDatabase.Post("https://api.game-server.example/character/remove", json, (resp) =>
            {
                if (resp.exception == null)
                {
                    if (resp.response.message == "OK")
                    {
                        // Fields and the saved char_id are cleared only when a model was on
                        // display; the list is reloaded either way.
                        if (preview.childCount > 1)
                        {
                            Destroy(preview.GetComponentInChildren<CharacterRotater>().gameObject);
                            goldText.text = string.Empty;
                            levelText.text = string.Empty;
                            userName.text = string.Empty;
                            userInfo.text = string.Empty;
                            PlayerPrefs.DeleteKey("char_id");
                        }
                        // LoadCharacters turns the overlay on again and its GetLevels call turns
                        // it off, so this path does not call Off itself.
                        LoadCharacters();
                    }
                    else
                    {
                        ErrorResponse error = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                        string errorMsg = "Character deletion failed! " + error.errorMessage;
                        UINotification.Add(errorMsg, Color.red);
                        LoadScreen.Instance.Off();
                    }
                }
                else
                {
                    string errorMsg = "Character deletion failed! " + resp.exception.Message;
                    UINotification.Add(errorMsg, Color.red);
                    LoadScreen.Instance.Off();
                }
            }, false, false);
        }

        public void PreviewSkills(int type)
        {
            CharacterData currentClass = DatabaseContainer.Instance.ClassDB.GetClass(type);

            // Fills the preview slots in child order, one per class skill, so SkillPreviewObj
            // needs at least as many UISkillPreview children as the class has skills.
            for (int i = 0; i < currentClass.classSkills.Length; i++)
            {
                UISkillPreview skillPreview = SkillPreviewObj.GetComponentsInChildren<UISkillPreview>()[i];
                //Get skill name minus last character which is a _
                string name = currentClass.classSkills[i].skillData.name;
                // TrimEnd removes every trailing underscore, e.g. "Dash_" becomes "Dash".
                skillPreview.Name.text = name.TrimEnd('_');

                skillPreview.Icon.sprite = currentClass.classSkills[i].skillData.skillIcon;
            }

            // The animator's "preview" trigger fires once all slots are filled.
            SkillPreviewObj.GetComponent<Animator>().SetTrigger("preview");
        }
    }
}
