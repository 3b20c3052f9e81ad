/*
 * Holds the logged-in user's session and sends backend requests, each through a coroutine that
 * adds the session and device headers and can repeat failed sends. Auth stores the session and
 * starts the stats, friends and clan loads, all of them through Get; EndSession clears the session
 * again. Requests that keep failing join a retry queue that Update counts down, re-sends with
 * their original callbacks and reports on the loading screen. The friend lists, battle flags and
 * auth events are static.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Meant to exist once: Awake destroys any later copy, and the first copy survives scene loads and
/// is reached through GameDatabase.
/// </summary>
public class EraDB : MonoBehaviour
{
    /// <summary>
    /// Each message kind has a positive code and an _EXPANDED twin that is its negation, so
    /// INVITE_TO_BATTLE 1 pairs with -1; DEFAULT_MESSAGE 0 has no twin.
    /// </summary>
    public const int DEFAULT_MESSAGE = 0;

    public const int INVITE_TO_BATTLE = 1;
    public const int INVITE_TO_BATTLE_EXPANDED = -1;

    public const int ADD_FRIEND = 2;
    public const int ADD_FRIEND_EXPANDED = -2;

    public const int INVITE_TO_JOIN_CLAN = 3;
    public const int INVITE_TO_JOIN_CLAN_EXPANDED = -3;

    public const int REQUEST_TO_JOIN_CLAN = 4;
    public const int REQUEST_TO_JOIN_CLAN_EXPANDED = -4;

    public const int JOINED_CLAN = 5;
    public const int JOINED_CLAN_EXPANDED = -5;

    // Addresses
    public const string ApiBase = "https://api.arena-backend.example";
    /// <summary>
    /// Some addresses share a path, such as CharacterAddress with CharacterDataAddress, ClanRequest
    /// with ClanCreateAddress, and PlayerCountRewquest with MatchPlayerNumberGetAddress.
    /// </summary>
    public const string LoginAddress = ApiBase + "/users/auth";
    public const string UsersAddress = ApiBase + "/users/";
    public const string RegistrationAddress = ApiBase + "/auth/users";
    public const string StatusAddress = ApiBase + "/status/update";
    public const string CharacterAddress = ApiBase + "/character";
    public const string CharacterListAddress = ApiBase + "/character/list";
    public const string CharacterDataAddress = ApiBase + "/character";
    public const string CharacterDeleteAddress = ApiBase + "/character/remove";
    public const string CharacterRandomNamesAddress = ApiBase + "/randomnames";
    public const string SessionVerificationAddress = ApiBase + "/users/auth/check";
    public const string VersionAddress = ApiBase + "/version";
    public const string CharacterSaveAddress = ApiBase + "/character/data/update";
    public const string PartyRequest = ApiBase + "/party";
    public const string ClanRequest = ApiBase + "/clans";
    public const string TopPlayerRequest = ApiBase + "/topplayers";
    public const string CompeteFriendsRequest = ApiBase + "/topfriends";
    public const string PlayerCountRewquest = ApiBase + "/stats/playercountmatch";
    public const string MessageRequest = ApiBase + "/message";
    public const string AnnouncementRequest = ApiBase + "/announce";

    /// <summary>
    /// A $ is a placeholder that the caller replaces with an id, as AddFriend and ReloadFriends do
    /// with CurrentUserID, so user 42 gets /users/42/friends.
    /// </summary>
    public const string FriendRequest = ApiBase + "/users/$/friends";
    public const string UserSearch = ApiBase + "/users/?q=";
    public const string UpdateUserRequest = ApiBase + "/users/$";
    public const string UUIDLoginAddress = ApiBase + "/users/auth/uuid";
    public const string UUIDRegisterAddress = ApiBase + "/users/uuid";
    public const string UUIDAccountLinkAddress = ApiBase + "/users/uuid/link";
    public const string UUIDCreateAccountAddress = ApiBase + "/users/uuid/update";
    public const string UUIDGenerateAddress = ApiBase + "/uuid/generate";
    public const string UUIDLinkedCheckAddress = ApiBase + "/users/uuid/linked";

    public const string ErrorReportAddress = ApiBase + "/report/unity/error";
    public const string BugReportAddress = ApiBase + "/game/bug";

    public const string StoreCurrencyGetAddress = ApiBase + "/character/currency";
    public const string StoreRubyBuyAddress = ApiBase + "/character/iapp/buyrubies";
    public const string StoreGoldBuyAddress = ApiBase + "/character/iapp/buygold";
    public const string StoreVerifyInAppAddress = ApiBase + "/character/iapp/confirm";

    public const string InviteFriendAddress = ApiBase + "/social/invite/email";

    public const string MatchPlayerNumberGetAddress = ApiBase + "/stats/playercountmatch";
    public const string MatchJoinAddress = ApiBase + "/match/selectgamemode";

    public const string InventoryItemGetBoughtAddress = ApiBase + "/character/getinventory";
    public const string InventoryItemGetDataAddress = ApiBase + "/data/item";
    public const string InventoryItemGetDataAllAddress = ApiBase + "/data/item/all";
    public const string InventoryItemGetEquippedAddress = ApiBase + "/character/equipeditems";
    public const string InventoryItemUpgradeAddress = ApiBase + "/character/upgrades/upgradeitem";
    public const string InventoryItemBuyAddress = ApiBase + "/character/iapp/weapon/buy";
    public const string InventoryItemEquipAddress = ApiBase + "/character/wearitem";

    public const string InventorySkillGetBoughtAddress = ApiBase + "/character/skill";
    public const string InventorySkillGetDataAddress = ApiBase + "/data/skill/";
    public const string InventorySkillGetDataAllAddress = ApiBase + "/data/skill/all";
    public const string InventorySkillGetEquippedAddress = ApiBase + "/character/skill/worn";
    public const string InventorySkillBuyAddress = ApiBase + "/character/skill/buy";
    public const string InventorySkillEquipAddress = ApiBase + "/character/skill/equip";
    public const string InventorySkillUnequipAddress = ApiBase + "/character/skill/unequip";

    public const string GameConfigsGetAddress = ApiBase + "/game/configs/all";

    public const string TestSetRubyAddress = ApiBase + "/test/setrubies";
    public const string TestSetGoldAddress = ApiBase + "/test/setgold";
    public const string TestResetWeaponAddress = ApiBase + "/test/resetweapon";

    public const string ClanCreateAddress = ApiBase + "/clans";
    public const string ClanUpdateAddress = ApiBase + "/clans/update";
    public const string ClanEditAddress = ApiBase + "/clans/update";
    public const string ClanRequestJoinAddress = ApiBase + "/clans/requestinvite";
    public const string ClanInviteAddress = ApiBase + "/clans/invite";

    public const string LeaveClanAddress = ApiBase + "/clans/leave";

    // Referral
    public const string ReferralAddress = ApiBase + "/refer";

    //Rewards
    public const string RewardChallengeGetAddress = ApiBase + "/rewards?charId=$";
    public const string RewardChallengeCompleteAddress = ApiBase + "/rewards/complete";
    public const string RewardChestUnlockAddress = ApiBase + "/rewards/open";
    public const string RewardChallengeDeleteAddress = ApiBase + "/rewards/delete";

    /// <summary>
    /// Appended to SystemInfo.deviceUniqueIdentifier in the UUID and bug report bodies; while it is
    /// null it adds nothing.
    /// </summary>
    public string manualDeviceUniqueIdentifier = null;

    //this is for display purpose only!
    [SerializeField]
    private Text totalOnlinePlayers;
    [SerializeField]
    private Text inLobbyPlayers;
    [SerializeField]
    private Text inBattlePlayers;
    [SerializeField]
    private Text onForumPlayers;

    [SerializeField]
    private AnnouncementWindow announcementWindow;

    /// <summary>
    /// When true and CurrentSocialCenterUserId is not empty, hPostRequest adds a Gamecenter-ID
    /// header; GET requests never carry it.
    /// </summary>
    public bool usedGameCenterLogin = false;
    /// <summary>
    /// Update sets this when a re-sent retry restores its loading text, so later retries in that
    /// pass leave the screen up; each new request coroutine clears it as it starts.
    /// </summary>
    private bool _isRetryBlocking = false;
    
    private static EraDB instance;

    //this is to get name on home
    [SerializeField] private Text nameFieldOnHome;

    private int processLoop;
    /// <summary>
    /// Lets Update stop and destroy the media player once, on the first frame a user name is known.
    /// </summary>
    private bool stoppedVideo;

    // Used for friend match up.
    public static Action OnAuth = delegate { };
    /// <summary>
    /// Both events start as an empty delegate, so invoking them needs no null check even when
    /// nothing has subscribed.
    /// </summary>
    public static Action OnUnAuth = delegate { };

    /// <summary>
    /// With 3, a failing request is sent three times in a row and then waits _retryDelay in the
    /// retry queue.
    /// </summary>
    [SerializeField]
    private int maxRequestAttempts = 3;

    [SerializeField]
    private float maxTimeout = 10.0f;

    /// <summary>
    /// Requests that used up their attempts; Update counts each one's retryTime down and re-sends
    /// it with its original address, body and callback.
    /// </summary>
    private List<RetryRequest> _retryRequests = new List<RetryRequest>();

    /// <summary>
    /// Starting retryTime of a queued retry, so with 30 the loading screen first reads Retrying in
    /// 30 seconds.
    /// </summary>
    [SerializeField]
    private float _retryDelay = 30.0f;

    public static List<User> friends = new List<User>();
    public static List<string> friendNames = new List<string>();
    public static bool inBattle = false;
    public static bool lockBattleStart = false;
    public static bool returnFromBattle = false;
    public static bool returnedToLobby = false;

    public static string GAME_VERSION = "1.0.60";

    /// <summary>
    /// Exact, case-sensitive match against the names from the last friend load; it returns false
    /// before any successful ReloadFriends.
    /// </summary>
    public static bool isFriend(string name)
    {
        return friendNames.Contains(name);
    }

    public string CurrentSocialCenterUserId = string.Empty;
    public string CurrentSocialCenterUserName = string.Empty;

    /// <summary>
    /// A second copy destroys its own object before touching any settings. The first copy keeps the
    /// screen awake, caps the frame rate at 30 with vsync and anti-aliasing off, and changes
    /// shadows only at quality levels 0 and 5. It then survives scene loads and adds its object to
    /// the lobby controller's dontDestroyObjects.
    /// </summary>
    void Awake()
    {
        if (GameDatabase != null && GameDatabase != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Screen.sleepTimeout = -1;
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 0;
            QualitySettings.antiAliasing = 0;
            int qual = QualitySettings.GetQualityLevel();
            if (qual == 0)
            {
                QualitySettings.shadowCascades = 0;
                QualitySettings.shadowDistance = 15;
            }
            else if (qual == 5)
            {
                QualitySettings.shadowCascades = 2;
                QualitySettings.shadowDistance = 70;
            }
            Screen.sleepTimeout = -1;
            Mixpanel.Token = "YOUR_MIXPANEL_TOKEN";
            DontDestroyOnLoad(this);

			UILobbyController.Instance.dontDestroyObjects.Add (gameObject);
        }
    }
    /// <summary>
    /// GetInt returns 0 when HasPlayed was never stored, so FirstTimeLoad goes out on the first
    /// launch only.
    /// </summary>
    public void Start(){
        int hasPlayed = PlayerPrefs.GetInt("HasPlayed");
        if(hasPlayed == 0){
            Mixpanel.SendEvent("FirstTimeLoad");
            PlayerPrefs.SetInt("HasPlayed", 1);
        }else{

        }
    }

    /// <summary>
    /// Caches the first EraDB that FindObjectOfType finds; while none exists it returns null and
    /// searches again on the next read.
    /// </summary>
    public static EraDB GameDatabase
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<EraDB>();
            }

            return instance;
        }
    }

    // Properties
    public int CurrentUserID { get; private set; }
    /// <summary>
    /// Held as id and key joined by a comma and sent as X-Authentication; SessionValidationRequest
    /// splits this same form back apart.
    /// </summary>
    public string CurrentSession { get; private set; }
    public string CurrentToken { get; private set; }
    public string CurrentUUID { get; private set; }
    public string CurrentUserName { get; private set; }
    public static bool CurrentUserIsLinked { get; private set; }

    /// <summary>
    /// True only after Auth sets a positive id; EndSession resets the id to 0.
    /// </summary>
    public bool IsLogin()
    {
        return CurrentUserID > 0 && !String.IsNullOrEmpty(CurrentSession);
    }

    public void UpdateLinkedStatus(bool status)
    {
        CurrentUserIsLinked = status;
    }

    /// <summary>
    /// Id 42 and key abc give session 42,abc, token abc and user id 42. Session and token are set
    /// before Int32.Parse, so an id that is not an integer throws with them already changed. All
    /// fields are set before the follow-up loads, which send CurrentSession, and ReloadFriends also
    /// puts CurrentUserID in its path.
    /// </summary>
    public void Auth(string id, string key, string uuid = "", string name = "")
    {
        CurrentSession = id + "," + key;
        CurrentToken = key;
        CurrentUserID = Int32.Parse(id);
        CurrentUUID = uuid;
        CurrentUserName = name;

        FirebaseGW.AuthFirebase();
        ReloadPlayerStats();
        OnAuth();
        ReloadFriends();
        GetClan();
    }

    /// <summary>
    /// For each ScoreData in an OK reply, builds a Clan with no members, makes it the player's clan
    /// and passes its id to FirebaseGW.SetClanChannel, so with several results the last one stays.
    /// Failures change nothing.
    /// </summary>
    public void GetClan()
    {
        string url = ClanRequest;
        url += "?type=3";
        List<Clan> clans = new List<Clan>();

        GameDatabase.Get(url, (HTTP.Request resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    ScoreData[] results = JsonConvert.DeserializeObject<ScoreData[]>(resp.response.Text);
                    foreach(ScoreData obj in results){
                        Clan clan = new Clan();
                        clan.description = obj;
                            clan.members = new ClanMemberRankItem[0];
                        ClanManager.Instance.playerClan = clan;
                        FirebaseGW.SetClanChannel(clan.description.id);
                        FirebaseGW.ListenToClanMessages();
                    }
                }
            }
        }, false);
    }
    /// <summary>
    /// Update watches for a non-empty user name, so setting one here also stops the media player
    /// the first time.
    /// </summary>
    public void AuthUpdateName(string name = "")
    {
        CurrentUserName = name;
        if (nameFieldOnHome != null)
        {
            nameFieldOnHome.text = name;
        }
    }

    /// <summary>
    /// After this IsLogin is false and later requests send an empty X-Authentication header; the
    /// user name, friend lists and linked flag are kept.
    /// </summary>
    public void EndSession()
    {
        CurrentUserID = 0;
        CurrentSession = string.Empty;
        CurrentToken = string.Empty;
        CurrentUUID = string.Empty;
        OnUnAuth();
    }

    /// <summary>
    /// canRetry stays false, so the POST is sent once and never queued. An OK reply reloads the
    /// friends, any other reply shows the error body's message, and an exception hides the loading
    /// screen.
    /// </summary>
    public void AddFriend(int userId, string action)
    {
        if (userId <= 0 || action == null)
        {
            return;
        }

        Mixpanel.SendEvent("FriendAdded");

        string request = JsonConvert.SerializeObject(new AddFriendRequest(userId, action));
        string url = FriendRequest.Replace("$", GameDatabase.CurrentUserID + "");
        GameDatabase.Post(url, request, (HTTP.Request resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    ReloadFriends();
                    UINotification.Add("Friend has been added", Color.green);
                }
                else
                {
                    var error = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    string message = "friend add failed! " + error.errorMessage;
                    UINotification.Add(message, Color.red);
                }
            }
            else
            {
                GameUI.LoadScreen.Instance.Off();
                string message = "Friend adding fail." + resp.exception.Message;
                UINotification.Add(message, Color.red);
            }
        });
    }

    /// <summary>
    /// Uses integer division from 10000 up: 12345 becomes 12k, 10999 becomes 10k, and 9999 stays as
    /// it is.
    /// </summary>
    public string FormatToK(int nr){
        if(nr >= 10000){
            return (nr / 1000) + "k";
        }
        return nr + "";
    }
    

    /// <summary>
    /// A failed or non-OK reply leaves the labels as they were; the battle objective handler is
    /// updated only when an instance exists.
    /// </summary>
    public void ReloadPlayerStats()
    {
        string url = PlayerCountRewquest;
        GameDatabase.Get(url, (HTTP.Request resp) =>
            {
            if(resp.exception == null && resp.response.message == "OK"){
            PlayerResponse player = JsonConvert.DeserializeObject<PlayerResponse>(resp.response.Text);
            totalOnlinePlayers.text = FormatToK(player.players);
            inLobbyPlayers.text = FormatToK(player.lobbyPlayers);
            inBattlePlayers.text = FormatToK(player.matchPlayers);
            onForumPlayers.text = FormatToK(player.forumPlayers);

            if (BattleObjectiveHandler.Instance != null)
            {
                BattleObjectiveHandler.Instance.SetRelevantData(player.playersFromClanPlayingClanwars,player.playersPerMatchType);
            }
            }
        }, false);
    }

    /// <summary>
    /// Errors are only logged, so after a failed load the previous lists stay.
    /// </summary>
    public void ReloadFriends()
    {
        string url = FriendRequest.Replace("$", GameDatabase.CurrentUserID + "");
        GameDatabase.Get(url, (HTTP.Request resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    Debug.Log("Get friends! " + resp.response.Text);

                    // friends and friendNames are both replaced, so isFriend, which uses
                    // friendNames, knows only the friends of this reply.
                    friends = JsonConvert.DeserializeObject<List<User>>(resp.response.Text);
                    friendNames.Clear();
                    foreach (User user in friends)
                    {
                        friendNames.Add(user.name);
                    }
                }
                else
                {
                    ErrorResponse err = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    if (!string.IsNullOrEmpty(err.errorMessage))
                    {
                        string message = "Get Friends Failed! " + err.errorMessage;
                        Debug.Log(message);
                    }
                }
            }
            else
            {
                Debug.Log("Get Friends Failed! " + resp.exception.Message);
                if (!string.IsNullOrEmpty(resp.exception.Message))
                {
                    string message = "Get Friends Failed! " + resp.exception.Message;
                    Debug.Log(message);
                }
            }
        }, false);
    }
    
	public void GetAnnouncement(){
		announcementWindow.GetAnnouncement ();
	}
    
    /// <summary>
    /// Each frame every queued retry loses the frame time; one that drops below zero is re-sent
    /// through Get or Post and removed. POSTs are re-sent as retryable, so they can queue again.
    /// maxRetryTime takes the largest time read before the decrement, so entries at 12.4 and 3 show
    /// Retrying in 12 seconds.
    /// </summary>
    void Update()
    {
        if (!stoppedVideo && !string.IsNullOrEmpty(CurrentUserName))
        {
            MediaPlayerCtrl.Instance.Stop();
            Destroy(MediaPlayerCtrl.Instance.gameObject);
            stoppedVideo = true;
        }
        float maxRetryTime = -0.1f;

        for (var i = 0; i < _retryRequests.Count; i++)
        {
            var req = _retryRequests[i];
            maxRetryTime = Mathf.Max(maxRetryTime, req.retryTime);

            req.retryTime -= Time.deltaTime;
            if (req.retryTime < 0)
            {
                // A non-empty saved text means the request had the loading screen up when it was
                // queued, and that text comes back on re-send.
                var shouldUseLoadingScreen = !string.IsNullOrEmpty(req.loadingScreenText);

                switch (req.type)
                {
                    case RequestType.GET:
                        Get(req.address, req.response, shouldUseLoadingScreen);
                        _retryRequests.RemoveAt(i);
                        break;
                    case RequestType.POST:
                        Post(req.address, req.request, req.response, true, shouldUseLoadingScreen);
                        _retryRequests.RemoveAt(i);
                        break;
                }

                // Get and Post clear _isRetryBlocking as they start, so setting it here, after the
                // re-send, keeps it set for later retries in this pass.
                if (shouldUseLoadingScreen)
                {
                    GameUI.LoadScreen.Instance.On(req.loadingScreenText);
                    _isRetryBlocking = true;
                }
                else if (!_isRetryBlocking)
                {
                    GameUI.LoadScreen.Instance.Off();
                }
            }
        }

        // Placed after the loop, so while entries remain this message replaces any text the loop
        // just showed.
        if (_retryRequests.Count > 0)
        {
            GameUI.LoadScreen.Instance.On(
                "Connection Error! Please check your internet connection! Retrying in " +
                maxRetryTime.ToString("0") + " seconds...");
        }
    }

    /// <summary>
    /// Comma-joined device string for the Device-Info header; VersionRequest builds the same string
    /// itself.
    /// </summary>
    public static string GetDeviceInfo()
    {   
        return SystemInfo.deviceUniqueIdentifier + "," + SystemInfo.deviceType + "," + SystemInfo.deviceModel + "," + SystemInfo.deviceName + "," + SystemInfo.operatingSystem;
    }

    /// <summary>
    /// Builds one POST with the UTF-8 JSON body and headers and reuses it for every attempt. With
    /// canRetry false it ends after one send. Otherwise it resends until a send has no exception or
    /// maxRequestAttempts sends fail, then queues a RetryRequest for Update. The callback goes to
    /// every send, failed ones included.
    /// </summary>
    private System.Collections.IEnumerator hPostRequest(string address, string request, Action<HTTP.Request> response, bool canRetry, bool useLoadingScreen)
    {
        var goodResponse = false;
        var attempt = 0;
        HTTP.Request r = new HTTP.Request("POST", address, System.Text.Encoding.UTF8.GetBytes(request));
        r.headers.Add("Content-Type", "application/json");
        r.headers.Add("X-Authentication", CurrentSession);
        r.headers.Add("Device-Info", GetDeviceInfo());

        if (usedGameCenterLogin && !string.IsNullOrEmpty(CurrentSocialCenterUserId))
        {
            r.headers.Add("Gamecenter-ID", CurrentSocialCenterUserId);
        }

        r.timeout = maxTimeout;
        _isRetryBlocking = false;
        while (goodResponse == false)
        {
            yield return r.Send(response);
            attempt++;

            if (!canRetry)
            {
                goodResponse = true;
            }
            else if (r.exception == null)
            {
                goodResponse = true;
            }
            else if (attempt >= maxRequestAttempts)
            {
                attempt = 0;
                var req = new RetryRequest();
                req.type = RequestType.POST;
                req.address = address;
                req.request = request;
                req.response = response;
                req.retryTime = _retryDelay;
                // Saves the current loading text so Update can restore it on re-send.
                req.loadingScreenText = useLoadingScreen ? GameUI.LoadScreen.Instance.loadingInfo.text : string.Empty;
                _retryRequests.Add(req);

                goodResponse = true;
            }
        }
    }

    /// <summary>
    /// Works like hPostRequest but has no body, no Game Center header and no canRetry switch: every
    /// GET that fails maxRequestAttempts times is queued.
    /// </summary>
    private System.Collections.IEnumerator hGetRequest(string address, Action<HTTP.Request> response, bool useLoadingScreen)
    {
        var goodResponse = false;
        var attempt = 0;
        var r = new HTTP.Request("GET", address);
        r.headers.Add("Content-Type", "application/json");
        r.headers.Add("X-Authentication", CurrentSession);
        r.headers.Add("Device-Info", GetDeviceInfo());
        r.timeout = maxTimeout;
        _isRetryBlocking = false;

        while (goodResponse == false)
        {
            yield return r.Send(response);
            attempt++;
            if (r.exception == null)
            {
                goodResponse = true;
            }
            else if (attempt >= maxRequestAttempts)
            {
                attempt = 0;
                var req = new RetryRequest();
                req.type = RequestType.GET;
                req.address = address;
                req.request = string.Empty;
                req.response = response;
                req.retryTime = _retryDelay;
                req.loadingScreenText = useLoadingScreen ? GameUI.LoadScreen.Instance.loadingInfo.text : string.Empty;
                _retryRequests.Add(req);

                goodResponse = true;
            }
        }
    }

    /// <summary>
    /// canRetry defaults to false, so callers opt in to repeated sends and the queue; Get always
    /// retries.
    /// </summary>
    public void Post(string address, string request, Action<HTTP.Request> response, bool canRetry = false, bool useLoadingScreen = false)
    {
        StartCoroutine(hPostRequest(address, request, response, canRetry, useLoadingScreen));
    }

    /// <summary>
    /// The coroutine belongs to this component, so it ends if its game object is destroyed or
    /// deactivated.
    /// </summary>
    public void Get(string address, Action<HTTP.Request> response, bool useLoadingScreen = false)
    {
        StartCoroutine(hGetRequest(address, response, useLoadingScreen));
    }

}
