/*
 * Keeps this client's view of its party and of the multi-party match container in step with the
 * realtime backend and the HTTP API, and moves the player into battle when a match begins.
 * Snapshots arrive through AddOrUpdateParty and AddOrUpdateMMC. They are repaired into valid JSON,
 * deserialized, and applied on the main thread by SetCurrentParty and SetCurrentMMC, which store
 * them in the static currentParty and currentMmc. Each frame, Update reads those two fields to
 * count down and load the arena, keep the local player's ping fresh, let the owner drop idle
 * members, and end a battle search that found nothing. Joining, creating and leaving go through
 * SetParty, CreateParty and LeaveMMCButton, which lean on RemoveMember and FirebaseGW, and static
 * events tell the UI about each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PartyManager : MonoBehaviour
{
    /// <summary>
    /// Enforced only in ForceAddMember, where a player not already in the party is refused once the
    /// list holds this many.
    /// </summary>
    public const int MAX_PARTY_MEMBER_COUNT = 4;
    /// <summary>
    /// Compared with Party.status in SetCurrentParty; a party in this state is reset and left
    /// locally.
    /// </summary>
    public const int TERMINATED_STATE = 10;
    private const int DEFAULT_STATE = 0;
    private const int SEARCHING_STATE = 1;
    private const int IN_BATTLE_STATE = 2;
    private const int CHALLENGED_STATE = 3;
    private const int IN_CHALLENGE_STATE = 4;

    private bool _isInit;
    public bool isPartyAvailable => _isPartyAvailable;

    [SerializeField] private GameObject partyInvitePopup;

    /// <summary>
    /// Ids of parties this client deleted as owner (see RemoveMember); SetCurrentParty skips later
    /// snapshots of them so a delayed update cannot bring a deleted party back.
    /// </summary>
    private List<string> ignoreParty = new List<string>();

    /// <summary>
    /// Frame counter that paces Update's periodic work: the ping check runs every 1000 frames and
    /// the search timeout every 100.
    /// </summary>
    private int oncePer = 0;

    /// <summary>
    /// Milliseconds since the Unix epoch, by the local UTC clock, when StartBattleFinder ran; 0
    /// means no search is pending.
    /// </summary>
    private long lastBattleFindStart = 0;

    public string lastInviteName;
    public string lastInviteParty;

    [SerializeField] private BattlePanel2 battlePanel;
    private bool _isPartyAvailable;
    private static PartyManager instance;

    public static Action OnPartyCreated = () => { };


    public static Action OnPartyDeleted = () => { };


    public static Action<PartyPlayer> OnAddMember = a => { };


    public static Action<PartyPlayer> OnRemoveMember = a => { };


    public static Action OnAddOrUpdateParty = () => { };

    private static PartyManager _instance = null;

    public static IFirebase partyRef = null;

    /// <summary>
    /// Shared by every instance and static member; null when the client is in no party.
    /// </summary>
    public static Party currentParty { get; set; }
    /// <summary>
    /// Null when the client is in no match container; the battle-start countdown in Update runs
    /// only while it is set.
    /// </summary>
    public static MultiMatchContainer currentMmc { get; set; }

    /// <summary>
    /// Set while a create or join is in flight so CreateParty refuses a second one; cleared when a
    /// party snapshot is applied or the create request fails.
    /// </summary>
    public bool blockPartyCreation = false;

    /// <summary>
    /// Requires currentParty to be set; it is dereferenced without a check.
    /// </summary>
    public bool areYouALeader()
    {
        return currentParty.ownerId == EraDB.GameDatabase.CurrentUserID;
    }

    /// <summary>
    /// Returns null when there is no container, an empty array when the blue side is null, and
    /// otherwise the players of every blue party, flattened in list order.
    /// </summary>
    public PartyPlayer[] bluePartyMembers
    {
        get
        {
            if (currentMmc == null)
            {
                return null;
            }

            if (currentMmc.blueTeam == null)
            {
                return new PartyPlayer[0];
            }

            var allParties = new List<PartyPlayer>();
            foreach (var party in currentMmc.blueTeam)
            {
                foreach (var player in party.players)
                {
                    allParties.Add(player);
                }
            }

            return allParties.ToArray();
        }
    }

    /// <summary>
    /// Same flattening as bluePartyMembers, applied to the red side.
    /// </summary>
    public PartyPlayer[] redPartyMembers
    {
        get
        {
            if (currentMmc == null)
            {
                return null;
            }

            if (currentMmc.redTeam == null)
            {
                return new PartyPlayer[0];
            }

            var allParties = new List<PartyPlayer>();
            foreach (var party in currentMmc.redTeam)
            {
                foreach (var player in party.players)
                {
                    allParties.Add(player);
                }
            }

            return allParties.ToArray();
        }
    }

    /// <summary>
    /// Side of the local player, written by AmIOnMMC when it finds the player in a container; left
    /// unchanged when the player is not found.
    /// </summary>
    public static PunTeams.Team team;

    private void Awake()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<PartyManager>();
        }
    }

    private void Start()
    {
        // Keeps the manager alive when Update loads the arena scene, so party state and the
        // per-frame checks carry over into battle.
        DontDestroyOnLoad(gameObject);

        instance = FindObjectOfType<PartyManager>();
        UILobbyController.Instance.dontDestroyObjects.Add(gameObject);
    }

    private void Update()
    {
        //Start battle if countdown is over.
        long now = 0;
        // Countdown example: startTime 4500 ms ahead of backend time gives diff 4500 and shows 4
        // seconds. Integer division truncates, so the notice reads 0 during the last second.
        if (currentMmc != null)
        {
            long time = FirebaseGW.GetFirebaseTime();
            int secondsToStart = 0;
            if (currentMmc.startTime > time)
            {
                long diff = currentMmc.startTime - time;
                secondsToStart = (int) diff / 1000;
                BattleStartNotice.SetSeconds(secondsToStart);
            }
            else if (currentParty != null && time > currentMmc.startTime) //IsTimeToFight?
            {
                // The inBattle flag is set right after the scene load below; without that guard,
                // every later frame past startTime would request the scene again.
                if (!EraDB.inBattle && !EraDB.lockBattleStart)
                {
                    // Starts only if this client's party appears in either team's list of parties.
                    if ((currentMmc.redTeam != null && currentMmc.redTeam.Exists(p => p.id == currentParty.id)) ||
                        (currentMmc.blueTeam != null && currentMmc.blueTeam.Exists(p => p.id == currentParty.id)))
                    {
                        // A player without the required skills is taken out of the container
                        // instead of entering battle.
                        if (!HeroInventory.Instance().IsSkillsEquipped())
                        {
                            UINotification.Add("Please equip 3 skills in your heroes tab!", Color.red);
                            LeaveMMCButton();
                        }
                        else if ((BattleObjectiveHandler.activeStageId != 1 ||
                             (currentMmc.blueTeam != null && currentMmc.redTeam != null &&
                              currentMmc.blueTeam.Count == 4 && currentMmc.redTeam.Count == 4)))
                        {
                            Mixpanel.SendEvent("BattleStart");
                            SceneManager.LoadScene("ArenaTemplate");
                            EraDB.inBattle = true;
                            GameUI.LoadScreen.Instance.On("Loading Battle..");
                        }
                    }
                }
            }
        }

        //Notify for find timeout.
        if (oncePer == Int32.MaxValue)
        {
            oncePer = 0;
        }

        //PING AND DELETE PROBLEMATIC USERS EVERY 1000 tick
        if (oncePer % 1000 == 0 && currentParty != null)
        {
            now = FirebaseGW.GetFirebaseTime();
            // Works on a copy because RemoveMember below removes entries from currentParty.players
            // while the loop is still running.
            var plrs = new List<PartyPlayer>();
            plrs.AddRange(currentParty.players);
            foreach (var plr in plrs)
            {
                //IF IT IS ME, SYNC MY DATA WHEN THE PING IS STALE
                if (plr.id == EraDB.GameDatabase.CurrentUserID)
                {
                    // A member refreshes its own entry once it is a minute stale; the owner does
                    // so after ten seconds, so the owner's ping stays fresher than the five-minute
                    // kick threshold applied to others.
                    if (now - plr.lastPing > 60000 ||
                        (currentParty.ownerId == EraDB.GameDatabase.CurrentUserID && now - plr.lastPing > 10000))
                    {
                        UpdateAndSync();
                    }
                }
                //IF I AM THE OWNER, KICK NON RESPONDING MEMBERS
                else if ((plr != null) && currentParty.ownerId == EraDB.GameDatabase.CurrentUserID &&
                         (now - plr.lastPing > 300000) &&
                         plr.id != EraDB.GameDatabase.CurrentUserID)
                {
                    RemoveMember(plr.id);
                    var text = "Removed party member " + plr.name + " due to inactivity: ";
                    UINotification.Add(text, Color.red);
                }
            }
        }

        // Uses the same local epoch-millisecond clock as StartBattleFinder, so the 10000 ms
        // timeout is measured on one basis. Because the check runs only every 100 frames, it can
        // fire up to 100 frames late.
        if (oncePer % 100 == 0)
        {
            long millis = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;

            // Ends the search only if no container has arrived and the loading screen is still
            // showing; resetting lastBattleFindStart to 0 stops the check from repeating.
            if (lastBattleFindStart > 0 && (millis - lastBattleFindStart > 10000) && currentMmc == null &&
                GameUI.LoadScreen.Instance != null && GameUI.LoadScreen.Instance.isActiveAndEnabled)
            {
                GameUI.LoadScreen.Instance.Off();
                string text = "No match found, please try again. ";
                lastBattleFindStart = 0;
            }
        }

        oncePer++;
    }

    /// <summary>
    /// Yields a half-second wait forever and does nothing else.
    /// </summary>
    IEnumerator MyEvent()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    //PUBLIC

    public void StartBattleFinder()
    {
        // Saves the start time that Update's ten-second search timeout measures from.
        lastBattleFindStart = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        GameUI.LoadScreen.Instance.OnBar("Finding Battle", 1, -1);
    }

    /// <summary>
    /// Checks skills before any backend call. The local player needs equipped skills, and every
    /// member needs a character with at least 3 visible skills. A member with no character ends the
    /// attempt without a message.
    /// </summary>
    public void StartBattleAttempt()
    {
        if (!HeroInventory.Instance().IsSkillsEquipped())
        {
            UINotification.Add("Please equip 3 skills in your heroes tab!", Color.red);
            return;
        }

        if (currentParty != null)
        {
            for (int i = 0; i < currentParty.players.Count; i++)
            {
                if (currentParty.players[i].character == null)
                {
                    return;
                }

                if (currentParty.players[i].character.visibleSkills.Length < 3)
                {
                    UINotification.Add("The party member '" + currentParty.players[i].name +
                                       "' has less than three (3) skills equipped!", Color.red);
                    return;
                }
            }
        }

        // Without a party the attempt only creates one. With a party, only the owner can set the
        // searching state and start the timeout.
        FirebaseGW.SetFirebaseTime();
        if (currentParty == null || (!currentParty.players.Exists(p => p.id == EraDB.GameDatabase.CurrentUserID)))
        {
            CreateParty(true);
        }
        else
        {
            if (currentParty.ownerId != EraDB.GameDatabase.CurrentUserID)
            {
                string text = "Only the party owner can start a battle! ";
                UINotification.Add(text, Color.red);
            }
            else
            {
                FirebaseGW.SetPartyStatus(SEARCHING_STATE);
                StartBattleFinder();
            }
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
            _isInit = false;
        }
    }

    /// <summary>
    /// Looked up on first use through FindObjectOfType and cached; returns null if no PartyManager
    /// exists in the loaded scenes.
    /// </summary>
    public static PartyManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PartyManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Only stores the sender and party id of the last invite; joining is done separately.
    /// </summary>
    public void OpenInvite(string name, string partyId)
    {
        lastInviteParty = partyId;
        lastInviteName = name;
    }

    /// <summary>
    /// Leaves the current container, or else the current party, before switching keys. That removal
    /// must target the old party before FirebaseGW.SetParty points the backend at the new one.
    /// blockPartyCreation stays set until SetCurrentParty applies the new party's first snapshot.
    /// </summary>
    public static void SetParty(string partyKey)
    {
        Instance.blockPartyCreation = true;
        if (currentMmc != null) //I'm a member of a battle.
        {
            Instance.LeaveMMCButton(); //Remove me from the battle.
        }
        else if (currentParty != null) //No battle, but I am in a party.
        {
            Instance.RemoveMember(EraDB.GameDatabase.CurrentUserID); //Remove me from the party.
        }

        FirebaseGW.SetParty(partyKey); //Join new party.
        Mixpanel.SendEvent("PartyJoined");
        MainLobbyView.Instance().Activate(LobbyScreenType.BATTLE);
        FirebaseGW.ListenToParty();
    }

    //Party creation
    public void CreateParty(bool withLoadingBar = true)
    {
        if (blockPartyCreation || EraDB.inBattle)
        {
            return;
        }

        blockPartyCreation = true;
        // Returns with blockPartyCreation still set, so while offline further creates are refused
        // until the realtime backend is online again (FirebaseGW.AuthFirebase) or a party update
        // clears the flag.
        if (!FirebaseGW.firebaseOnline)
        {
            string text = "Firebase offline! Please contact support@partygame.example. ";
            UINotification.Add(text, Color.red);
            return;
        }

        // Called once before the request goes out, and again from SetParty when a key comes back.
        MainLobbyView.Instance().Activate(LobbyScreenType.BATTLE);
        _isPartyAvailable = true;
        if (withLoadingBar)
        {
            GameUI.LoadScreen.Instance.OnBar("Creating Party...", 1, -1);
        }

        // The request carries only the hero's character id; the reply text is parsed as a
        // PartyResponse for its party_key.
        CreatePartyRequest createReq = new CreatePartyRequest(HeroData.Instance.charId);
        String jsonData_createReq = JsonConvert.SerializeObject(createReq);
        EraDB.GameDatabase.Post("https://api.partygame.example/party", jsonData_createReq,
            resp =>
            {
                if (resp.exception == null)
                {
                    if (resp.response.message == "OK")
                    {
                        string text = "Succesfully created party for user " + resp.response.Text;
                        PartyResponse partyResp = JsonConvert.DeserializeObject<PartyResponse>(resp.response.Text);
                        SetParty(partyResp.party_key);
                        if (withLoadingBar)
                        {
                            GameUI.LoadScreen.Instance.Off();
                        }
                    }
                    else
                    {
                        if (withLoadingBar)
                        {
                            GameUI.LoadScreen.Instance.Off();
                        }

                        blockPartyCreation = false;
                        ErrorResponse errorResp = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                        string text = "Party Failed! " + errorResp.errorMessage;
                        UINotification.Add(text, Color.red);
                        return;
                    }
                }
                else
                {
                    if (withLoadingBar)
                    {
                        GameUI.LoadScreen.Instance.Off();
                    }

                    blockPartyCreation = false;
                    string text = "Party finding failed." + resp.exception.Message;
                    UINotification.Add(text, Color.red);
                }
            });
        OnPartyCreated();
    }

    /// <summary>
    /// Looks up the party of the given username; on an OK reply it joins that party through
    /// SetParty. An error reply with an empty message is dropped without notice.
    /// </summary>
    public void FindParty(string username)
    {
        if (!FirebaseGW.firebaseOnline)
        {
            string text = "Firebase offline! Please contact support@partygame.example. ";
            UINotification.Add(text, Color.red);
            return;
        }

        GameUI.LoadScreen.Instance.OnBar("Finding current party for player " + username, 1, -1);
        //Request to fetch current user's party via API
        String url = "https://api.partygame.example/party/?username=" + username;

        EraDB.GameDatabase.Get(url, resp =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    PartyResponse partyResp = JsonConvert.DeserializeObject<PartyResponse>(resp.response.Text);
                    SetParty(partyResp.party_key);
                }
                else
                {
                    ErrorResponse errorResp = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    if (!string.IsNullOrEmpty(errorResp.errorMessage))
                    {
                        string text = "Get party by username failed! " + errorResp.errorMessage;
                        UINotification.Add(text, Color.red);
                        return;
                    }
                }
            }
            else if (resp.exception != null && !string.IsNullOrEmpty(resp.exception.Message))
            {
                string text = "Party Search Fail! " + resp.exception.Message;
                UINotification.Add(text, Color.red);
            }
        });
        // Runs straight after the request is queued, not inside the callback.
        GameUI.LoadScreen.Instance.Off();
    }

    /// <summary>
    /// The players field may arrive as a string. It is repaired by recursiveQuotes and parsed into
    /// a list, then the whole dictionary is round-tripped through JSON into a Party.
    /// </summary>
    public void AddOrUpdateParty(Dictionary<string, object> d)
    {
        if (d.ContainsKey("players") && (d["players"].GetType()) == typeof(string))
        {
            d["players"] = JsonConvert.DeserializeObject<List<PartyPlayer>>(JsonEditor.recursiveQuotes((string) d["players"]));
        }

        // Deserialization happens here at once, but the SetCurrentParty body runs only when the
        // dispatcher steps the iterator, so all state changes happen on Unity's main thread.
        UnityMainThreadDispatcher.Instance()
            .Enqueue(SetCurrentParty(JsonConvert.DeserializeObject<Party>(JsonConvert.SerializeObject(d))));
    }

    /// <summary>
    /// Takes a whole party as text, repaired with recursiveQuotes before deserializing.
    /// </summary>
    public void AddOrUpdateParty(String d)
    {
        UnityMainThreadDispatcher.Instance()
            .Enqueue(SetCurrentParty(JsonConvert.DeserializeObject<Party>(JsonEditor.recursiveQuotes(d))));
    }

    /// <summary>
    /// Same repair as AddOrUpdateParty, applied to the two team lists, whose entries are parties.
    /// </summary>
    public void AddOrUpdateMMC(Dictionary<string, object> d)
    {
        if (d.ContainsKey("redTeam") && (d["redTeam"].GetType()) == typeof(string))
        {
            d["redTeam"] = JsonConvert.DeserializeObject<List<Party>>(JsonEditor.recursiveQuotes((string) d["redTeam"]));
        }

        if (d.ContainsKey("blueTeam") && (d["blueTeam"].GetType()) == typeof(string))
        {
            d["blueTeam"] = JsonConvert.DeserializeObject<List<Party>>(JsonEditor.recursiveQuotes((string) d["blueTeam"]));
        }

        // Deserialization or enqueue errors are logged and that update is dropped; currentMmc
        // keeps its previous value.
        try
        {
            UnityMainThreadDispatcher.Instance()
                .Enqueue(SetCurrentMMC(
                    JsonConvert.DeserializeObject<MultiMatchContainer>(JsonConvert.SerializeObject(d))));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    public void AddOrUpdateMMC(String d)
    {
        try
        {
            UnityMainThreadDispatcher.Instance()
                .Enqueue(SetCurrentMMC(
                    JsonConvert.DeserializeObject<MultiMatchContainer>(JsonEditor.recursiveQuotes(d))));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Applies one party snapshot. Terminated parties are left. Otherwise the snapshot subscribes
    /// to a new container, sets the stage, becomes currentParty, and then the local player's
    /// presence in it is reconciled.
    /// </summary>
    public IEnumerator SetCurrentParty(Party p)
    {
        if (p != null)
        {
            // Parties this client deleted as owner are ignored; see RemoveMember.
            if (ignoreParty.Contains(p.id))
            {
                yield return null;
                yield break;
            }

            if (p.status == TERMINATED_STATE)
            {
                //TERMINATED
                FirebaseGW.ResetParty();
                RemoveMember(EraDB.GameDatabase.CurrentUserID);
                currentParty = null;
            }
            else
            {
                //Create If MMC Not Found
                if (p.mmcId != null && currentMmc == null || (p.mmcId != null && currentMmc.id != p.mmcId))
                {
                    FirebaseGW.SetMMC(p.mmcId);
                    FirebaseGW.ListenToMMC();
                }

                if (BattleObjectiveHandler.activeStageId != p.matchType)
                {
                    BattleObjectiveHandler.activeStageId = p.matchType;
                }

                if (p.players == null)
                {
                    p.players = new List<PartyPlayer>();
                }

                // Null player entries are removed so the member loop and ForceAddMember can read
                // plr.id.
                p.players.RemoveAll(plr => { return plr == null; });
                if (!EraDB.inBattle)
                {
                    OnAddOrUpdateParty();
                }

                currentParty = p;
                // A party is now held, so the block set by CreateParty or SetParty is lifted.
                blockPartyCreation = false;
                var toUpdate = new List<PartyPlayer>();
                toUpdate.AddRange(currentParty.players);
                PartyPlayer me = null;
                if (toUpdate != null)
                {
                    foreach (var plr in toUpdate)
                    {
                        if (plr.id == EraDB.GameDatabase.CurrentUserID)
                        {
                            me = plr;
                        }

                        if (plr != null)
                        {
                            // The members are already in the list, so this adds nothing and only
                            // raises OnAddMember for each of them.
                            ForceAddMember(plr, currentParty.ownerId == plr.id);
                        }
                    }
                }

                // If the local player is missing after an earlier sync (syncComplete), another
                // client has removed them, so they leave. Before the first sync it is a fresh
                // join, and AddMeToParty writes them in.
                if (me == null)
                {
                    if (FirebaseGW.syncComplete)
                        RemoveMember(EraDB.GameDatabase.CurrentUserID);
                    else
                        AddMeToParty(GetCurrentPartyPlayer(), currentParty.ownerId == EraDB.GameDatabase.CurrentUserID);
                }
                else if (me.character.id != GetCurrentPartyPlayer().character.id)
                {
                    UpdateAndSync();
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// A null container means leaving. Otherwise the container is accepted only if its
    /// lastServerUpdate is not older than the one held. Example: held 500, incoming 480 is ignored;
    /// incoming 500 is applied.
    /// </summary>
    public IEnumerator SetCurrentMMC(MultiMatchContainer m)
    {
        if (m == null)
        {
            LeaveMMCButton();
        }
        else
        {
            if (currentMmc == null || m.lastServerUpdate >= currentMmc.lastServerUpdate)
            {
                // A new container is a new match: the lock set when the last match ended no longer applies.
                if (currentMmc == null || currentMmc.id != m.id) EraDB.lockBattleStart = false;
                currentMmc = m;
                // Also sets the static team as a side effect.
                bool found = AmIOnMMC(m);
                if (!found)
                {
                    LeaveMMCButton();
                }
                else
                {
                    // The match-starting panel is shown only outside battle, so updates during a
                    // fight do not reopen it.
                    FirebaseGW.SetMatch(m.currentMatch);
                    if (!EraDB.inBattle)
                    {
                        battlePanel.MatchStarting(battlePanel.GetActiveStage());
                    }
                }
            }
            else
            {
                yield return null;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Scans red before blue and returns at the first party player whose id matches the local user,
    /// recording that side in team.
    /// </summary>
    public static bool AmIOnMMC(MultiMatchContainer m)
    {
        //Leave battle if I'm not in it.
        if (m.redTeam != null && m.redTeam.Count > 0)
        {
            foreach (var party in m.redTeam)
            {
                if (party.players != null)
                {
                    foreach (var member in party.players)
                    {
                        if (member.id == EraDB.GameDatabase.CurrentUserID)
                        {
                            team = PunTeams.Team.red;
                            return true;
                        }
                    }
                }
            }
        }

        if (m.blueTeam != null && m.blueTeam.Count > 0)
        {
            foreach (var party in m.blueTeam)
            {
                if (party.players != null)
                {
                    foreach (var member in party.players)
                    {
                        if (member.id == EraDB.GameDatabase.CurrentUserID)
                        {
                            team = PunTeams.Team.blue;
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Builds a fresh snapshot on every call from the current hero data and inventory, so it
    /// reflects any re-equip since the last sync.
    /// </summary>
    public PartyPlayer GetCurrentPartyPlayer()
    {
        return new PartyPlayer(EraDB.GameDatabase.CurrentUserID,
            new PartyCharacter(HeroData.Instance.charId, HeroData.Instance.classId,
                HeroData.Instance.level, HeroInventory.Instance().GetSkillsAsArray(), HeroInventory.Instance().GetItemsAsIntArray()),
            EraDB.GameDatabase.CurrentUserName);
    }

    /// <summary>
    /// Matches by id only, so an updated entry for the same user counts as present. Requires
    /// currentParty to be set.
    /// </summary>
    public bool isInParty(PartyPlayer p)
    {
        foreach (PartyPlayer mem in currentParty.players)
        {
            if (mem.id == p.id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Setting syncComplete after the first push is what lets SetCurrentParty later read the
    /// player's absence as a removal.
    /// </summary>
    public void AddMeToParty(PartyPlayer p, bool isLeader)
    {
        if (isInParty(p))
        {
            return;
        }

        ForceAddMember(p, currentParty.ownerId == p.id);
        FirebaseGW.PlayerSync(currentParty);
        FirebaseGW.syncComplete = true;
    }

    /// <summary>
    /// Replaces the local player's entry with a fresh snapshot and pushes the whole party. If the
    /// player is not in the list, the unchanged party is still pushed.
    /// </summary>
    public void UpdateAndSync()
    {
        var c = currentParty;
        if (c != null)
        {
            foreach (var m in new List<PartyPlayer>(c.players))
            {
                if (m == null)
                    continue;

                if (m.id == EraDB.GameDatabase.CurrentUserID)
                {
                    // The loop runs over a copy, so replacing an item by index leaves it valid.
                    c.players[c.players.IndexOf(m)] = GetCurrentPartyPlayer();
                }
            }

            FirebaseGW.PlayerSync(c);
        }
    }

    /// <summary>
    /// Hands ownership to the first other player in list order, so the RemoveMember call that
    /// follows takes the non-owner path and removes only this player instead of deleting the party.
    /// With no other player, ownership stays and the party is deleted.
    /// </summary>
    public void NewOwnerOfParty()
    {
        var c = currentParty;
        //SET NEW OWNER
        foreach (var m in c.players)
        {
            if (m.id != EraDB.GameDatabase.CurrentUserID)
            {
                currentParty.ownerId = m.id;
                FirebaseGW.SetOwner(m.id);
                break;
            }
        }

        RemoveMember(EraDB.GameDatabase.CurrentUserID);
    }

    /// <summary>
    /// Ownership is handed over before removal so a party of several players survives the owner
    /// leaving. NewOwnerOfParty already removes the local player, so the RemoveMember call below
    /// then finds no party and only resets.
    /// </summary>
    public void LeaveMMCButton()
    {
        if (currentParty != null && currentParty.ownerId == EraDB.GameDatabase.CurrentUserID && currentParty.size > 1)
        {
            NewOwnerOfParty();
        }

        RemoveMember(EraDB.GameDatabase.CurrentUserID);

        LeaveMMC();
        FirebaseGW.ResetMMC();
        FirebaseGW.ResetParty(); //Reset the party anyhow.
        BattleStartNotice.SetSeconds(0);
    }

    /// <summary>
    /// Clears only the local container reference and its subscription and hides the match-starting
    /// panel; party membership is left to the caller.
    /// </summary>
    public void LeaveMMC()
    {
        currentMmc = null;
        FirebaseGW.ResetMMC();

        battlePanel._matchStarting.gameObject.SetActive(false);
        battlePanel._matchStarting.isLeaving = true;
        OnPartyDeleted();
    }

    public IEnumerator LeaveMMCEvent()
    {
        LeaveMMCButton();
        yield return null;
    }

    public IEnumerator LeavePartyEvent()
    {
        RemoveMember(EraDB.GameDatabase.CurrentUserID);
        yield return null;
    }

    /// <summary>
    /// Returns null when there is no party or no list; otherwise it returns the first player with
    /// that id, or null if none matches.
    /// </summary>
    public PartyPlayer FindMember(int userId)
    {
        if (currentParty == null || currentParty.players == null)
        {
            return null;
        }

        return currentParty.players.Find(p => p.id == userId);
    }

    /// <summary>
    /// Adds the player unless they are already present by id or the party is full. OnAddMember
    /// still fires for a player already present, which is how SetCurrentParty refreshes the UI for
    /// each member.
    /// </summary>
    public void ForceAddMember(PartyPlayer p, bool isLeader)
    {
        if (p == null)
        {
            return;
        }

        //Room FULL
        if (currentParty.players.Count >= MAX_PARTY_MEMBER_COUNT && !isInParty(p))
        {
            string text = "Party is full! Please remove some of the party member first.";
            UINotification.Add(text, Color.red);
            return;
        }

        if (!isInParty(p))
        {
            currentParty.players.Add(p);
        }

        if (!EraDB.inBattle)
        {
            OnAddMember(p);
        }
    }

    /// <summary>
    /// Posts one invite message per selected user, each naming the current party and the sender;
    /// each request stands alone. Successes show nothing and failures raise a red notice. Requires
    /// currentParty to be set.
    /// </summary>
    public void AddMembersFromInviteDialog(User[] data)
    {
        Mixpanel.SendEvent("FriendInvited");

        for (int i = 0; i < data.Length; i++)
        {
            var p = new Message((int)MessageCategory.BATTLE_INVITE_MESSAGE, "userId:" + data[i].id, currentParty.id,
                EraDB.GameDatabase.CurrentUserID, EraDB.GameDatabase.CurrentUserName, 0);

            String jsonData = JsonConvert.SerializeObject(p);
            EraDB.GameDatabase.Post("https://api.partygame.example/message", jsonData,
                resp =>
                {
                    if (resp.exception == null)
                    {
                        if (resp.response.message == "OK")
                        {
                            string text = "Message request sent " + resp.response.Text;
                        }
                        else
                        {
                            ErrorResponse errorResp = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                            string text = "Message Failed! " + errorResp.errorMessage;
                            UINotification.Add(text, Color.red);
                        }
                    }
                    else
                    {
                        string text = "Party finding failed." + resp.exception.Message;
                        UINotification.Add(text, Color.red);
                    }
                });
        }
    }

    /// <summary>
    /// When the owner is removed, the party itself is deleted remotely and remembered in
    /// ignoreParty; any other user is removed as a single player. Local events fire only when the
    /// local user is the one removed.
    /// </summary>
    public void RemoveMember(int userId)
    {
        if (currentParty == null)
        {
            FirebaseGW.ResetParty();
            return;
        }

        // An empty party is left as it is, with no backend call.
        if (currentParty.players.Count == 0)
        {
            return;
        }

        if (currentParty.ownerId == userId)
        {
            ignoreParty.Add(currentParty.id);
            FirebaseGW.RemoveParty();
            FirebaseGW.ResetParty();
            currentParty = null;
        }
        else
        {
            FirebaseGW.RemovePlayer(userId);
        }

        // After the owner path currentParty is null, so existing is null and an owner leaving
        // raises only OnPartyDeleted, not OnRemoveMember.
        var existing = FindMember(userId);
        if (currentParty != null && currentParty.players != null)
        {
            currentParty.players.RemoveAll(plr => { return plr.id == userId; });
        }

        if (userId == EraDB.GameDatabase.CurrentUserID)
        {
            currentParty = null;
            FirebaseGW.ResetParty();
            if (!EraDB.inBattle)
            {
                OnPartyDeleted();
                if (existing == null)
                {
                    return;
                }

                OnRemoveMember(existing);
            }
        }
    }

    class JsonEditor
    {
        /// <summary>
        /// Turns the key=value text form into JSON. Each pass quotes the value of the last listed
        /// field that still has "field=". Example: "{id=abc, name=Bob}" gives name:"Bob" first,
        /// then id:"abc". When no listed field remains, the leftover "=" become ":" and quotes
        /// around arrays are removed.
        /// </summary>
        public static string recursiveQuotes(string s)
        {
            var validFields = new string[] {"id", "name", "mmcId", "currentMatch"};
            string foundPartyKey = null;

            foreach (var validField in validFields)
            {
                if (s.Contains(validField + "="))
                {
                    foundPartyKey = validField;
                }
            }

            if (foundPartyKey != null)
            {
                var secondPart = s.Split(new string[] {foundPartyKey + "="}, StringSplitOptions.None)[1];
                // A value ends at the first comma, or at the first closing brace when it is the
                // last entry of an object.
                var foundIdValue = secondPart.Split(',')[0];
                if (foundIdValue.Contains("}"))
                {
                    foundIdValue = secondPart.Split('}')[0];
                }

                var problematic = foundPartyKey + "=" + foundIdValue;
                var fixedProblematic = foundPartyKey + ":\"" + foundIdValue + "\"";
                s = s.Replace(problematic, fixedProblematic);
                return recursiveQuotes(s);
            }
            else
            {
                return s.Replace("=", ":").Replace("\"[", "[").Replace("]\"", "]");
            }
        }
    }

    /// <summary>
    /// Writes every primitive as a lower-cased string, so true becomes "true" and 5 becomes "5".
    /// CanRead is false, so the serializer never calls ReadJson.
    /// </summary>
    private class PrimitiveToStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsPrimitive;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString().ToLower());
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
