/*
 * Dialog for creating a clan or editing the player's clan, with the mode choosing the title,
 * description and button text. SetData supplies the clan whose fields prefill the inputs, plus the
 * SocialClanDescription to refresh after an edit. OnSave sends the name, motto and public flag to
 * the server. On an OK reply, the response becomes a new member-less Clan set as ClanManager's
 * playerClan, followed by a clan data request. The loading screen is shown while the request runs
 * and turned off on every reply path, and the dialog closes either way.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class CreateEditClanDialog : MonoBehaviour
{
    /// <summary>
    /// The three arrays run in parallel: entry 0 holds the create wording and entry 1 the edit
    /// wording.
    /// </summary>
    private static readonly string[] TITLE_STRINGS = new string[] { "Create Clan", "Edit Clan" };
    private static readonly string[] DESC_STRINGS = new string[] { "Enter your clan's details and press the 'Create Clan' button.", "Edit your clan's details and press the 'Edit Clan' button." };
    private static readonly string[] BUTTON_STRINGS = new string[] { "Create Clan", "Edit Clan" };

    private CreateEditMode _mode;
    private Clan _currentClan;
    private SocialClanDescription _clanDescription;

    [SerializeField]
    private Text _titleText;

    [SerializeField]
    private Text _descText;

    [SerializeField]
    private InputField _clanNameText;

    [SerializeField]
    private InputField _clanMottoText;

    [SerializeField]
    private Toggle _publicToggle;

    [SerializeField]
    private Toggle _privateToggle;

    [SerializeField]
    private Button _createEditButton;

    public CreateEditMode mode
    {
        get
        {
            return _mode;
        }

        set
        {
            _mode = value;
            // The enum's integer value indexes all three arrays, so only values 0 and 1 are in
            // range.
            var i = (int)value;

            _titleText.text = TITLE_STRINGS[i];
            _descText.text = DESC_STRINGS[i];
            _createEditButton.GetComponentInChildren<Text>().text = BUTTON_STRINGS[i];

        }
    }

    public Clan currentClan
    {
        get
        {
            return _currentClan;
        }

        set
        {
            _currentClan = value;
            // Requires a non-null clan with a description.
            _clanNameText.text = currentClan.description.name;
            _clanMottoText.text = currentClan.description.motto;
            // Goes through isPublic so that both toggles are set to opposite values.
            isPublic = currentClan.description.IsPublic();
        }
    }

    public bool isPublic
    {
        get
        {
            return _publicToggle.isOn;
        }

        set
        {
            _publicToggle.isOn = value;
            _privateToggle.isOn = !value;
        }
    }

    public bool isPrivate
    {
        get
        {
            // Derived from the public toggle alone, so it matches isPublic even if the private
            // toggle was changed on its own.
            return !_publicToggle.isOn;
        }

        set
        {
            _publicToggle.isOn = !value;
            _privateToggle.isOn = value;
        }
    }

    // Use this for initialization
    void Start()
    {

    }
	
    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(SocialClanDescription clanDescriptionInput, Clan clanInput)
    {
        _clanDescription = clanDescriptionInput;
        // Assigning through the property rather than the field is what fills the name, motto and
        // visibility inputs.
        currentClan = clanInput;
    }

    public void OnSave()
    {
        // Any other mode value saves nothing.
        switch (mode)
        {
            case CreateEditMode.CREATE:
                OnSaveCreate();
                break;

            case CreateEditMode.EDIT:
                OnSaveEdit();
                break;
        }
    }

    public void OnSaveCreate()
    {
        // The dialog is hidden first; the request callback also deactivates it on every outcome.
        gameObject.SetActive(false);
        CreateClan(_clanNameText.text, _clanMottoText.text);
    }

    /// <summary>
    /// The edit changes the local Clan object, refreshes _clanDescription and posts it to the server.
    /// </summary>
    public void OnSaveEdit()
    {
        // The request is only sent here. The local fields below change right away, before any
        // reply arrives.
        EditClan(_clanNameText.text, _clanMottoText.text);
        currentClan.description.name = _clanNameText.text;
        currentClan.description.motto = _clanMottoText.text;
        currentClan.description.type = ScoreData.SetPublic(isPublic);
        _clanDescription.SetData(currentClan);
        gameObject.SetActive(false);
    }


    private void CreateClan(string clanName, string clanMotto)
    {
        GameUI.LoadScreen.Instance.On("Creating a clan...");

        // Visibility goes to the server as 0 for public and 1 for private.
        string clanString = JsonConvert.SerializeObject(new ClanCreateRequest(clanName, clanMotto, isPublic ? 0 : 1));
        string url = "https://api.game-backend.example/clans";
        EraDB.GameDatabase.Post(url, clanString, (HTTP.Request hResp) =>
            {
                // A transport exception is checked first; the response is read only when there is
                // none.
                if (hResp.exception == null)
                {
                    if (hResp.response.message == "OK")
                    {
                        string message = "Create clan successful..." + hResp.response.Text;
                        // The reply body is parsed as ScoreData and used as the new clan's
                        // description.
                        ScoreData data = JsonConvert.DeserializeObject<ScoreData>(hResp.response.Text);
                        Clan clan = new Clan();
                        clan.description = data;
                        // Members start empty, and RequestClanData is called right after.
                        clan.members = new ClanMemberRankItem[0];
						GameUI.LoadScreen.Instance.Off();
                        ClanManager.Instance.playerClan = clan;
                        ClanManager.Instance.RequestClanData();
                        ClanManager.Instance.buttonUpdateRequired = true;

                        gameObject.SetActive(false);
                    }
                    else
                    {
                        GameUI.LoadScreen.Instance.Off();
                        // Any non-OK reply is parsed as an ErrorResponse, and its errorMessage is
                        // shown in red.
                        ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
                        string message = "Create clan failed! " +error.errorMessage;
                        UINotification.Add(message, Color.red);
                        gameObject.SetActive(false);
                    }
                    
                }
            else
            {
                // Shows the exception's message when the post itself fails.
                string message = "Create clans failed..." + hResp.exception.Message;
                UINotification.Add(message, Color.red);
                GameUI.LoadScreen.Instance.Off();
                gameObject.SetActive(false);

            }
        });


    }

    private void EditClan(string clanName, string clanMotto)
    {
        GameUI.LoadScreen.Instance.On("Creating a clan...");

        // Builds the same request as CreateClan and handles the reply the same way. A successful
        // edit therefore also replaces playerClan with a new clan that has an empty member list.
        string clanString = JsonConvert.SerializeObject(new ClanCreateRequest(clanName, clanMotto, isPublic ? 0 : 1));
        string url = "https://api.game-backend.example/clans/update";
        EraDB.GameDatabase.Post(url, clanString, (HTTP.Request hResp) =>
            {
                if (hResp.exception == null)
                {
                    if (hResp.response.message == "OK")
                    {
                        string message = "Create clan successful..." + hResp.response.Text;
                        ScoreData data = JsonConvert.DeserializeObject<ScoreData>(hResp.response.Text);
                        Clan clan = new Clan();
                        clan.description = data;
                        clan.members = new ClanMemberRankItem[0];
						GameUI.LoadScreen.Instance.Off();
                        ClanManager.Instance.playerClan = clan;
                        ClanManager.Instance.RequestClanData();
                        ClanManager.Instance.buttonUpdateRequired = true;

                        gameObject.SetActive(false);
                    }
                    else
                    {
                        GameUI.LoadScreen.Instance.Off();
                        ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
                        string message = "Create clan failed! " +error.errorMessage;
                        UINotification.Add(message, Color.red);
                        gameObject.SetActive(false);
                    }
                    
                }
            else
            {
                string message = "Create clans failed..." + hResp.exception.Message;
                UINotification.Add(message, Color.red);
                GameUI.LoadScreen.Instance.Off();
                gameObject.SetActive(false);

            }
        });


    }
}
