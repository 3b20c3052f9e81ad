/*
 * Keeps the client's social state. It holds the list of clans last fetched, the player's own clan
 * with its label, and the clan message channel kept in step with it. FindTopData queries the
 * backend by the current SocialMode and optional search text, replaces the clan list, and raises
 * updateRequired for UI code to pick up. Other calls search for a single clan and show it in the
 * social panel, or post a clan invite message per selected user. One instance is kept across
 * scenes: Awake destroys duplicates.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClanManager : MonoBehaviour
{
    public enum SocialMode
    {
        Clan,
        Players,
        Friends
    };

    /// <summary>
    /// 0 means no clan. Both the playerClanId and playerClan setters update it together with
    /// _playerClan.
    /// </summary>
    private int _playerClanId = 0;
    private Clan _playerClan = null;
    public SocialMode currentMode = SocialMode.Clan;

    /// <summary>
    /// Filled on first access to Instance through a scene search.
    /// </summary>
    static private ClanManager instance;
    public static ClanManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ClanManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Set to true after each successful FindTopData so UI code can notice new data. Nothing here
    /// clears it.
    /// </summary>
    public bool updateRequired = false;

    private List<Clan> _clanList = new List<Clan>();
    /// <summary>
    /// The getter returns a new array each time. The setter replaces the whole list rather than
    /// merging.
    /// </summary>
    public Clan[] clanList { get { return _clanList.ToArray(); } set { _clanList.Clear(); _clanList.AddRange(value); } }

    /// <summary>
    /// 0 is ignored and leaves the current clan in place. Any other id must match a clan in
    /// _clanList, or both id and clan are cleared. The label and the message channel are not
    /// touched here.
    /// </summary>
    public int playerClanId { get { return _playerClanId; } set { if (value != 0) { Clan foundClan = Instance.FindClan(value); if (foundClan != null) { _playerClan = foundClan; _playerClanId = value; } else { _playerClanId = 0; _playerClan = null; } } } }
    public Clan playerClan
    {
        get { return _playerClan; }
        // Null clears the player's clan: no label, and the clan channel stopped.
        set
        {
            if (value != null)
            {
                // The id comes from the clan's description, so playerClanId below reflects the
                // clan just assigned.
                _playerClanId = value.description.id;
                _playerClan = value;

                if (myClanText != null)
                {
                    if (value.description.ownerId == EraDB.GameDatabase.CurrentUserID)
                    {
                        myClanText.text = "Might owner of " + value.description.name;
                    }
                    else
                    {
                        myClanText.text = "Member of " + value.description.name;
                    }
                }

                // A clan with an id below 1 counts as no channel, so the clan channel is stopped
                // rather than subscribed.
                if(playerClanId < 1)
                {
                    FirebaseGW.StopClanChannel();
                }
                else
                {
                    FirebaseGW.SetClanChannel(playerClanId);
                    FirebaseGW.ListenToClanMessages();
                }
            }
            else
            {
                _playerClanId = 0;
                _playerClan = null;
                if (myClanText != null)
                {
                    myClanText.text = string.Empty;
                }
                FirebaseGW.StopClanChannel();
            }
        }
    }

    [SerializeField]
    private Text myClanText;

    [SerializeField]
    private InviteClanMember clanInviteScreen;

    public bool buttonUpdateRequired = false;

    private void Awake()
    {
        // The first instance claims _instance and persists. Any later copy, such as one from
        // reloading the scene, destroys its own GameObject.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            UILobbyController.Instance.dontDestroyObjects.Add(gameObject);
        }
        else
            Destroy(gameObject);
    }

    private void Start()
    {
    }

    private void Update()
    {

    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    static ClanManager _instance = null;

    public void AddClan(Clan theClan)
    {
        _clanList.Add(theClan);
    }

    /// <summary>
    /// Searches only the locally loaded list. It returns null when no clan has that id.
    /// </summary>
    public Clan FindClan(int id)
    {
        return _clanList.Find(p => p.description.id == id);
    }

    /// <summary>
    /// Coroutine that waits for the request to finish and then yields either the response text or
    /// "fail" as its next value.
    /// </summary>
    IEnumerator BlockingClanRequest()
    {
        WWW www = new WWW(@"http://someurl");
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // store fetched data
            yield return www.text;
        }
        else
        {
            // deal with error
            yield return "fail";
        }
    }


    /// <summary>
    /// Searches the backend with type 4 and the given text. For each result, it switches the social
    /// panel to the clan description and shows that clan, so with several results the last one
    /// stays on screen. The clan reaches the panel from the callback, and the method itself returns
    /// null.
    /// </summary>
    public Clan FindClan(string clanId, SocialInboxSection parentObject)
    {
        string url = @"https://api.game-backend.example/clans";
        url += "?type=4&search=" + clanId;

        List<Clan> tempClanList = new List<Clan>();
        EraDB.GameDatabase.Get(url, (resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    ScoreData[] scoreArray = JsonConvert.DeserializeObject<ScoreData[]>(resp.response.Text);

                    foreach (ScoreData sd in scoreArray)
                    {
                        Clan newClan = new Clan();
                        newClan.description = sd;
                        newClan.members = new ClanMemberRankItem[0];
                        
                        parentObject.parentPanel.activeSocial = SocialSectionType.CLAN_SECTION;
                        parentObject.clanSection.sectionType = ClanSectionType.DESCRIPTION;
                        parentObject.clanSection.clanDescription.descType = ClanDescriptionType.OTHER_CLAN;
                        parentObject.clanSection.clanDescription.SetData(newClan);

                    }
                }
            }
        }, false);
        return null;
    }

    public int ClanCount()
    {
        return _clanList.Count;
    }

    public void RequestClanData()
    {
        FindTopData();
    }

    public void RequestPlayerData()
    {
        FindTopData();
    }

    public void RequestFriendData()
    {
        FindTopData();
    }

    /// <summary>
    /// Sends one CLAN_INVITE message per selected user. The payload carries "userId:" plus the user
    /// id and the player's clan as "id,name", so playerClan must be set. Failures show a red
    /// notification, and success shows nothing.
    /// </summary>
    public void AddMembersFromInviteDialog(User[] data)
    {
        Mixpanel.SendEvent("ClanInvite");
        for (int i = 0; i < data.Length; i++)
        {
            string clanData = (JsonConvert.SerializeObject(new Message(Message.MessageType.CLAN_INVITE, "userId:" + data[i].id, playerClan.description.id + "," + playerClan.description.name, EraDB.GameDatabase.CurrentUserID, EraDB.GameDatabase.CurrentUserName)));

            EraDB.GameDatabase.Post(@"https://api.game-backend.example/message", clanData, (resp) =>
            {
                if (resp.exception == null)
                {
                    if (resp.response.message == "OK")
                    {
                        string Log =("Message request sent " + resp.response.Text);
                    }
                    else
                    {
                        ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                        string small = ("Message Failed! " + error.errorMessage);
                        UINotification.Add(small, Color.red);
                    }
                }
                else
                {
                    string m = ("Clan finding failed." + resp.exception.Message);
                    UINotification.Add(m, Color.red);
                }
            }, false);
        }
    }

    /// <summary>
    /// The optional username is passed to the invite screen's input field after the screen is
    /// activated.
    /// </summary>
    public void ShowClanInviteScreen(string username = null)
    {
        clanInviteScreen.gameObject.SetActive(true);
        clanInviteScreen.SetInputField(username);
    }

    /// <summary>
    /// The query type follows currentMode: Clan is 0, Players is 1, Friends is 2. A username adds a
    /// search filter. The Request methods all land here, so the mode set beforehand decides what is
    /// fetched.
    /// </summary>
    public void FindTopData(string username = null)
    {
        string url = @"https://api.game-backend.example/clans";
        if (currentMode == SocialMode.Clan)
        {
            url += "?type=0";
        }
        else if (currentMode == SocialMode.Players)
        {
            url += "?type=1";
        }
        else if (currentMode == SocialMode.Friends)
        {
            url += "?type=2";
        }

        if (username != null)
        {
            url += "&search=" + username;
        }

        List<Clan> tempClanList = new List<Clan>();
        EraDB.GameDatabase.Get(url, (resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    ScoreData[] scoreArray = JsonConvert.DeserializeObject<ScoreData[]>(resp.response.Text);

                    foreach (ScoreData sd in scoreArray)
                    {
                        Clan newClan = new Clan();
                        newClan.description = sd;
                        // Members are not part of this response. Each clan gets the empty array
                        // from TestMembers.
                        newClan.members = TestMembers();

                        tempClanList.Add(newClan);
                    }
                    // The list is replaced only on an OK response, and a failed request leaves the
                    // previous list in place.
                    clanList = tempClanList.ToArray();
                    updateRequired = true;

                }
            }
        }, false);
    }

    public ClanMemberRankItem[] TestMembers()
    {
        return new ClanMemberRankItem[0];
    }


}
