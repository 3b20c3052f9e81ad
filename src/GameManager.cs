/*
 * Runs one networked match over Photon: it connects, joins or creates a hidden room named after
 * the current match id, spawns the local hero, and tears everything down when the match ends. The
 * master client owns the team scores and the match start time. Other clients send score changes to
 * it by RPC and get the resulting totals back. Room custom properties carry the start, end and
 * rematch flags to everyone. Per-frame work runs through the OnTick event, which Update raises and
 * SubscribeUniqueEvent keeps free of duplicates, and pings gathered on the master can move the
 * master role to a better-connected player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The required SpawnPoints component is what the GetComponent fallback in InitializeGameConnect
/// finds when the field was left empty in the inspector.
/// </summary>
[RequireComponent(typeof(SpawnPoints))]
public class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Room property holding the master's PhotonNetwork.time at the moment the match started; every
    /// client derives MatchTime from it.
    /// </summary>
    const string StartTimeKey = "st";
    /// <summary>
    /// The master sets this in MatchEndSetup; when other clients see it in a room property change,
    /// they run their own end-of-match cleanup.
    /// </summary>
    public const string MatchEndKey = "me";
    public const string ReMatchStartKey = "rematch";
    public const string ReMatchVoteKey = "vote";
    static GameManager instance;
    
    public bool HeroLoaded;
    public float respawnTime = 5.0f;
    public int winScore = 10;
    public UILobbyController lobbyController;

    public SpawnPoints spawnPoints;
    public Vector3 spawnPos = Vector3.zero;

    public CharacterClass selectedClass;

    /// <summary>
    /// Filled only when the start-time room property arrives; until then it is 0, so MatchTime
    /// equals the raw network time.
    /// </summary>
    double MatchStartTime;
    /// <summary>
    /// Decided once, by the first SetTeamScore this client receives.
    /// </summary>
    bool joinedMatchFromMiddle = false;
    
    public int redTeamScore = 0;
    public int blueTeamScore = 0;
    public int redTeamScoreCP = 0;
    public int blueTeamScoreCP = 0;
    public int redTeamScoreCPHold = 0;
    public int blueTeamScoreCPHold = 0;

    /// <summary>
    /// Keyed by Photon player ID. Entries appear only on a client that receives SetPlayerPing, and
    /// SendPlayerPing targets the master.
    /// </summary>
    Dictionary<int, PingHandler> playerPings = new Dictionary<int, PingHandler>();
    /// <summary>
    /// Match times of the local player's kills, in the order they happened, read newest-first by
    /// GetNumberOfConsecutiveKills.
    /// </summary>
    List<double> killHistory = new List<double>();
    
    /// <summary>
    /// Kept so the end and quit paths stop the same coroutine instance that OnJoinedRoom started.
    /// </summary>
    public IEnumerator updateNPCs;

    bool isFirstMatchPlayed;
    public bool MatchActive;
    /// <summary>
    /// Reconnect attempt counter, read by ReconnectAfterSeconds and reset to 1 once a hero spawns
    /// again.
    /// </summary>
    int disconnectAttempt = 1;
    bool firstSetOfTeamScore = true;

    public enum CharacterClass : int { Knight, Barbarian, Wizard }

    public delegate void GameEvent();
    public static event GameEvent OnTick;
    public static event GameEvent OnMatchStart;
    public static event GameEvent OnCharacterLoad;
    public static event GameEvent OnMatchEnd;

    /// <summary>
    /// Found with FindObjectOfType on first access and cached afterwards; it stays null while no
    /// GameManager exists in the scene.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GameManager>();
            }
            return instance;
        }
    }
    
    /// <summary>
    /// Seconds since the match started on the shared Photon clock, so every client gets the same
    /// value; with a start of 1000.0 and a network time of 1042.5 it returns 42.5.
    /// </summary>
    public double MatchTime
    {
        get { return PhotonNetwork.time - MatchStartTime; }
    }

    /// <summary>
    /// Serves both the first connection and every reconnect from OnApplicationPause and
    /// ReconnectAfterSeconds.
    /// </summary>
    public void InitializeGameConnect()
    {
        if (spawnPoints == null)
        {
            spawnPoints = GetComponent<SpawnPoints>();
        }

        PhotonNetwork.ConnectUsingSettings("0.9");
    }

    void Awake()
    {
        UpdateGameData();
    }

    /// <summary>
    /// With no current match, or with battle start locked by MatchEndSetup, the player is sent back
    /// to Login instead of joining. Otherwise the room is named by the match id, so party members
    /// land in the same room, and it is hidden so it can be joined only by that name.
    /// </summary>
    void OnJoinedLobby()
    {
        if (PartyManager.currentMmc == null || EraDB.lockBattleStart)
        {
            OnPhotonRandomJoinFailed();
            return;
        }
        
        RoomOptions option = new RoomOptions
        {
            isVisible = false,
            maxPlayers = 8,
        };
            
        PhotonNetwork.JoinOrCreateRoom(PartyManager.currentMmc.id, option, TypedLobby.Default);
    }

    /// <summary>
    /// Also used as the general way back to the Login scene when there is no match to join.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// StartMatch runs first so the master publishes the start time and scores before the delayed
    /// spawn request and the NPC loop begin.
    /// </summary>
    void OnJoinedRoom()
    {
        if (PartyManager.currentMmc == null)
        {
            OnPhotonRandomJoinFailed();
            return;
        }
        
        StartMatch();
        StartCoroutine(RequestInstantiatePlayer());
        updateNPCs = AIManager.Instance.UpdateNPCs();
        StartCoroutine(updateNPCs);
    }
    
    /// <summary>
    /// Waits five seconds, then asks the master client's AIPlayerManager for a spot on this party's
    /// team.
    /// </summary>
    IEnumerator RequestInstantiatePlayer()
    {
        yield return new WaitForSeconds(5);
        AIPlayerManager.Instance.GetComponent<PhotonView>().RPC("RequestAISpot", PhotonTargets.MasterClient, (int)PartyManager.team);
    }

    /// <summary>
    /// The position argument is always replaced by the team's spawn point; the rotation argument is
    /// still applied. The HeroController is added only to this client's instance, so remote copies
    /// of the hero never get one.
    /// </summary>
    public void InstantiatePlayer(Vector3 position, Vector3 eulerAngles, PunTeams.Team team)
    {
        position = GetRandomSpawnPoint(team);

        var hero = PhotonNetwork.Instantiate(
                DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId).className,
                position,
                Quaternion.Euler(eulerAngles),
                0 );

        SceneBundleManager.Instance.LoadPanel.SetActive(false);

        HeroController.LocalController = hero.AddComponent<HeroController>();

        Hero.LocalHero = hero.GetComponent<Hero>();
        HeroController.LocalController.HeroPlayer = Hero.LocalHero;
        Hero.LocalHero.EquipSkillsAndItems();

        hero.GetComponent<Animator>().applyRootMotion = true;
        hero.GetComponent<Animator>().SetBool("LocalPlayer", true);
        PhotonNetwork.player.SetTeam(team);
        hero.transform.position = position;
        hero.transform.eulerAngles = eulerAngles;
        // The sprite arrays are indexed by team value minus one, so red and blue map to slots 0
        // and 1, and a player with no team would give index -1.
        Hero.LocalHero.uiPlayerBgImage.sprite = UIManager.Instance.TeamHeroBGSrpites[(int)PhotonNetwork.player.GetTeam() - 1];
        Hero.LocalHero.uiPlayerIconImage.sprite = UIManager.Instance.TeamIconSprites[(int)PhotonNetwork.player.GetTeam() - 1];
        Hero.LocalHero.Healthbar.SetSprites(PhotonNetwork.player.GetTeam());
        Hero.LocalHero.CurrentHealth = Hero.LocalHero.MaxHealth;
        PhotonNetwork.player.name = EraDB.GameDatabase.CurrentUserName;
        Hero.LocalHero.uiPlayerNameText.text = PhotonNetwork.player.name;
        Hero.LocalHero.gold = HeroData.Instance.gold;
        Hero.LocalHero.level = HeroData.Instance.level;
        Hero.LocalHero.exp = HeroData.Instance.experience;
        Hero.LocalHero.uiPlayerLevelText.text = "Lvl " + Hero.LocalHero.level;
        PhotonNetwork.player.SetScore(0, 0 ,0);
        PhotonNetwork.player.SetCharacterType(HeroData.Instance.classId);
        Hero.LocalHero.SetTeamSkin();

        HeroCamera.Instance.followTarget = hero.transform;
        HeroLoaded = true;
        // Reaching this point also means a reconnect succeeded, so the disconnect screen closes,
        // the counter resets and any pending retry stops. Stopping by name works because
        // OnDisconnectedFromPhoton started the retry by name.
        UIManager.Instance.DisableDisconnectScreen();
        disconnectAttempt = 1;
        StopCoroutine("ReconnectAfterSeconds");

        UIManager.Instance.Minimap.SetPlayerTransform(hero.transform);
        AudioListener.volume = 1f;

        // Non-master clients ask the master for both team totals; the first reply also decides
        // joinedMatchFromMiddle.
        if (!PhotonNetwork.isMasterClient)
        {
            photonView.RPC("RequestTeamScore", PhotonTargets.MasterClient, (int)team);
            photonView.RPC("RequestTeamScore", PhotonTargets.MasterClient, (int)team.OtherTeam());
        }
        
        if (OnCharacterLoad != null) OnCharacterLoad();
    }

    /// <summary>
    /// Runs on every client, the master included. The start key activates the match, score keys
    /// refresh the scoreboard, and the end key triggers cleanup only on non-master clients, because
    /// the master already ran MatchEndSetup(true) when it set that key.
    /// </summary>
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable updatedProp)
    {
        if (updatedProp.ContainsKey(StartTimeKey))
        {
            MatchStartTime = (double)updatedProp[StartTimeKey];
            MatchActive = true;

            if (OnMatchStart != null) OnMatchStart();
        }
        
        if (updatedProp.ContainsKey(TeamExtensions.GetScoreKey(PunTeams.Team.red)))
        {
            UIManager.Instance.MatchScoreboard.UpdateScore(
                team: PunTeams.Team.red, 
                amount: (int)updatedProp[TeamExtensions.GetScoreKey(PunTeams.Team.red)]);
        }

        if (updatedProp.ContainsKey(TeamExtensions.GetScoreKey(PunTeams.Team.blue)))
        {
            UIManager.Instance.MatchScoreboard.UpdateScore(
                team: PunTeams.Team.blue, 
                amount: (int)updatedProp[TeamExtensions.GetScoreKey(PunTeams.Team.blue)]);
        }

        if (updatedProp.ContainsKey(TeamExtensions.GetScoreCPHoldKey(PunTeams.Team.red)))
        {
            UIManager.Instance.RedCapturesText.text = (int)updatedProp[TeamExtensions.GetScoreCPHoldKey(PunTeams.Team.red)] + " / 3";
        }

        if (updatedProp.ContainsKey(TeamExtensions.GetScoreCPHoldKey(PunTeams.Team.blue)))
        {  
            UIManager.Instance.BlueCapturesText.text = (int)updatedProp[TeamExtensions.GetScoreCPHoldKey(PunTeams.Team.blue)] + " / 3";
        }

        if (updatedProp.ContainsKey(MatchEndKey))
        {
            if (!PhotonNetwork.player.isMasterClient)
            {
                MatchEndSetup(false);
            }
        }
    }

    /// <summary>
    /// Faces the hero toward the world origin at the hero's own height, so it turns only
    /// horizontally, then restores full health and clears the Dead animation flag.
    /// </summary>
    public void RespawnHero(Character rHero)
    {
        rHero.transform.position = spawnPoints[rHero.PlayerTeam()];
        rHero.transform.LookAt(Vector3.zero + new Vector3(0, rHero.transform.position.y, 0));
        rHero.CurrentHealth = rHero.MaxHealth;
        rHero.characterAnimator.SetBool("Dead", false);
    }

    public void OnPhotonPlayerConnected(PhotonPlayer other) { }

    public void OnPhotonPlayerDisconnected(PhotonPlayer other) { }

    /// <summary>
    /// On the master, a network time near zero means the clock is not ready yet. In that case
    /// StartMatch subscribes itself to OnTick and retries every frame, and the unsubscribe below
    /// ends the retries once the room properties and all six team scores have been reset.
    /// Non-master clients go straight to the ping setup.
    /// </summary>
    public void StartMatch()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (PhotonNetwork.time < 0.0001f)
            {
                SubscribeUniqueEvent(StartMatch);
                return;
            }
            
            var info = new ExitGames.Client.Photon.Hashtable();
            info[StartTimeKey] = PhotonNetwork.time;
            info[ReMatchVoteKey] = 0;

            PhotonNetwork.room.SetCustomProperties(info);
            
            TeamExtensions.SetTeamScore(PunTeams.Team.red, 0);
            TeamExtensions.SetTeamScore(PunTeams.Team.blue, 0);
            TeamExtensions.SetTeamScoreCP(PunTeams.Team.red, 0);
            TeamExtensions.SetTeamScoreCP(PunTeams.Team.blue, 0);
            TeamExtensions.SetTeamScoreCPHold(PunTeams.Team.red, 0);
            TeamExtensions.SetTeamScoreCPHold(PunTeams.Team.blue, 0);
        }

        OnTick -= StartMatch;
        SubscribeUniqueEvent(SetPingOnUI);

        StartCoroutine(SendPlayerPing());
        lobbyController = UILobbyController.Instance;
    }

    /// <summary>
    /// Reports this client's ping to the master once a second for as long as this component runs
    /// coroutines.
    /// </summary>
    IEnumerator SendPlayerPing()
    {
        while (true)
        {
            photonView.RPC("SetPlayerPing", PhotonTargets.MasterClient, PhotonNetwork.player.ID, PhotonNetwork.GetPing());
            yield return new WaitForSeconds(1.0f);
        }
    }

    //new idea for client check, compare self with all other persons and see if ping is lower/higher
    IEnumerator CheckMasterClientPing()
    {
        // Counts consecutive one-second checks in which this master's ping is above 250 and worse
        // than the best other average; any passing check resets the count. After eleven bad checks
        // in a row, the role goes to the player with the lowest average; 300 against another
        // player's 120 for eleven seconds triggers this.
        int changeClientCount = 0;
        while (true)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                // Ends the loop once this client is no longer master, for example after handing
                // the role away.
                yield break;
            }

            if (PhotonNetwork.GetPing() > 250 && PhotonNetwork.GetPing() > GetBestPing())
            {
                changeClientCount++;
            }
            else
            {
                changeClientCount = 0;
            }

            if (changeClientCount > 10)
            {
                PhotonPlayer bestPingedPlayer = GetLowestPingPlayer();
                if (bestPingedPlayer != null)
                {
                    PhotonNetwork.SetMasterClient(bestPingedPlayer);
                }
            }

            yield return new WaitForSeconds(1.0f);
        }

    }

    /// <summary>
    /// Only the master acts: it publishes the rematch flag, resets the start time and scores
    /// through StartMatch, and reopens the room.
    /// </summary>
    public void ReMatch()
    {
        if (PhotonNetwork.player.isMasterClient)
        {
            var info = new ExitGames.Client.Photon.Hashtable();
            info[ReMatchStartKey] = "true";

            PhotonNetwork.room.SetCustomProperties(info);
            StartMatch();
            PhotonNetwork.room.open = true;
        }
    }

    /// <summary>
    /// Pausing drops the connection; resuming reconnects only while a match is still active.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            PhotonNetwork.Disconnect();
        }
        else
        {
            //Automatically reconnect if disconnected while match is active
            if (PhotonNetwork.connectionState == ConnectionState.Disconnected && MatchActive)
            {
                InitializeGameConnect();
            }
        }
    }

    /// <summary>
    /// Contains compares delegates by method and target, so a handler already in the list is not
    /// added again and runs at most once per frame.
    /// </summary>
    public void SubscribeUniqueEvent(GameEvent evt)
    {
        if (OnTick != null && OnTick.GetInvocationList().Contains(evt))
        {
            return;
        }

        OnTick += evt;
    }

    void SetPingOnUI()
    {
        UIManager.Instance.SetPing(PhotonNetwork.GetPing().ToString());
        // GetMyAveragePing gives -1 when this client's ID has no entry, which holds on any client
        // that never receives SetPlayerPing.
        UIManager.Instance.SetAveragePing(GetMyAveragePing().ToString());
    }

    void Update()
    {
        if (OnTick != null) OnTick();
    }

    public void MatchQuitSetup(bool isMaster)
    {
        StopCoroutine(updateNPCs);
        if (isMaster)
        {
            if(OnMatchEnd != null) OnMatchEnd();
        }
    }

    /// <summary>
    /// The master publishes MatchEndKey first so the other clients start their own cleanup. Locking
    /// battle start makes any later lobby join bounce to Login. The FirebaseGW call is wrapped in
    /// try/catch so its failure cannot stop the cleanup. Only the master destroys networked
    /// characters and resets the AI, while every client stops character coroutines. The disconnect
    /// comes 3 seconds later on clients and 5 on the master.
    /// </summary>
    public void MatchEndSetup(bool isMaster)
    {
        MatchActive = false;
        
        if (isMaster)
        {
            var info = new ExitGames.Client.Photon.Hashtable();
            info[MatchEndKey] = true;
            PhotonNetwork.room.SetCustomProperties(info);
        }

        EraDB.inBattle = false;
        EraDB.returnFromBattle = true;
        EraDB.lockBattleStart = true;

        // Without the lobby's recap the player goes to the lobby scene; the cleanup below still runs.
        bool hasRecap = lobbyController != null && lobbyController.matchRecap != null;
        if (!hasRecap)
        {
            SceneManager.LoadScene("Login");
        }
        else
        {
            lobbyController.matchRecap.SetupRecap();
        }

        if (PartyManager.currentMmc != null)
        {
            try
            {
                FirebaseGW.SetMatchEnd();    
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        
        if (hasRecap)
        {
            UIManager.Instance.MatchRecapLoader.Setup(3f, 
                UILobbyController.Instance.matchRecap.playerTeamWinText);
        }

        StopCoroutine(updateNPCs);
        if (isMaster)
        {
            if(OnMatchEnd != null) OnMatchEnd();
            AIPlayerManager.Instance.ResetAllAIs();
            AIManager.Instance.RemoveNPCs();
        }

        // FindObjectsOfType returns only active objects, so inactive characters keep their
        // coroutines.
        Character[] allCharacters = FindObjectsOfType<Character>();
        foreach (Character character in allCharacters)
        {
            character.StopAllCoroutines();
            if (isMaster)
            {
                PhotonNetwork.Destroy(character.photonView);
            }
        }

        if (hasRecap)
        {
            EraDB.GameDatabase.StartCoroutine(UILobbyController.Instance.ResetLobby());
        }
        StartCoroutine(ExtensionMethods.DoAfterSeconds(3 + (isMaster ? 2 : 0), Disconnect));
    }

    /// <summary>
    /// Snapshots the HeroData counters into a CharacterSaveRequest, serializes it to JSON and posts
    /// it with retries allowed and no loading screen. A reply message of "OK" means success. Other
    /// replies and transport exceptions are reported as handled exceptions together with the
    /// request body, and only the transport case shows a red notification.
    /// </summary>
    public void UpdateHeroDataPostMatch()
    {
        HeroLoaded = false;
        int charId = HeroData.Instance.charId;
        int exp = HeroData.Instance.experience;
        int gold = HeroData.Instance.gold;
        int kills = HeroData.Instance.kills;
        int deaths = HeroData.Instance.deaths;
        int wins = HeroData.Instance.wins;
        int losses = HeroData.Instance.losses;
        int medals = HeroData.Instance.medals;

        var request = JsonConvert.SerializeObject(
            new CharacterSaveRequest(charId, exp, gold, kills, deaths, wins, losses, medals));

        EraDB.inBattle = false;

        EraDB.GameDatabase.Post(
            address: "https://api.game.example/character/data/update", 
            request: request,
            response: (resp) =>
            {
                if (resp.exception == null)
                {
                    if (resp.response.message == "OK")
                    {
                        var msg = "Hero Data Updated! ";
                    }
                    else
                    {
                        var result = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                        Crittercism.LogHandledException(new Exception("Exception 1 thrown:" + result +", " + request));
                        var msg = "Hero data saving failed! " + result.errorMessage;
                    }
                }
                else
                {
                    var result = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    Crittercism.LogHandledException(new Exception("Exception 2 thrown:" + result +", " + request));
                    var msg = "Hero data saving failed! " + resp.exception.Message;
                    UINotification.Add(msg, Color.red);
                }
            },
            canRetry: true,
            useLoadingScreen: false);
    }

    public void TestShake()
    {
        StartCoroutine(HeroCamera.Instance.ShakeCamera(0.3f, 0.15f));
    }

    /// <summary>
    /// Returns whatever the SpawnPoints indexer gives for the team.
    /// </summary>
    public Vector3 GetRandomSpawnPoint(PunTeams.Team team)
    {
        return spawnPoints[team];
    }

    #region TeamScore

    /// <summary>
    /// Non-master clients forward the change to the master. The master adds it and broadcasts the
    /// new total through SetTeamScore, so every client ends with the master's number; with red at 4
    /// and a score of 1, all clients set red to 5. An unknown team broadcasts -1.
    /// </summary>
    [PunRPC]
    public void AddTeamScore(int team, int score)
    {
        if (PhotonNetwork.isMasterClient)
        {
            var newScore = -1;
            if ((PunTeams.Team)team == PunTeams.Team.red)
            {
                redTeamScore += score;
                newScore = redTeamScore;
            }
            else if ((PunTeams.Team)team == PunTeams.Team.blue)
            {
                blueTeamScore += score;
                newScore = blueTeamScore;
            }
            photonView.RPC("SetTeamScore", PhotonTargets.All, team, newScore);
        }
        else
        {
            photonView.RPC("AddTeamScore", PhotonTargets.MasterClient, team, score);
        }
    }

    /// <summary>
    /// Only the first call ever received inspects the score: a first value above 50, such as 60,
    /// marks this client as having joined mid-match, and later calls never change that flag.
    /// </summary>
    [PunRPC]
    public void SetTeamScore(int team, int score)
    {
        if (firstSetOfTeamScore)
        {
            if (score > 50)
            {
                joinedMatchFromMiddle = true;
            }

            firstSetOfTeamScore = false;
        }
        
        if ((PunTeams.Team)team == PunTeams.Team.red)
        {
            redTeamScore = score;
        }
        else if ((PunTeams.Team)team == PunTeams.Team.blue)
        {
            blueTeamScore = score;
        }
        
        UIManager.Instance.MatchScoreboard.UpdateScore((PunTeams.Team)team, score);
    }
    
    /// <summary>
    /// Any team other than red or blue gives 0; the same holds for the CP and CPHold getters.
    /// </summary>
    public int GetTeamScore(PunTeams.Team team)
    {
        if (team == PunTeams.Team.red) return redTeamScore;
        if (team == PunTeams.Team.blue) return blueTeamScore;
        return 0;
    }

    /// <summary>
    /// The master answers only the client that asked, with -1 for an unknown team.
    /// </summary>
    [PunRPC]
    void RequestTeamScore(int team, PhotonMessageInfo info)
    {
        if (PhotonNetwork.isMasterClient)
        {
            int score = -1;
            if ((PunTeams.Team)team == PunTeams.Team.red)
                score = redTeamScore;
            else if ((PunTeams.Team)team == PunTeams.Team.blue)
                score = blueTeamScore;
            photonView.RPC("SetTeamScore", info.sender, team, score);
        }
    }

    /// <summary>
    /// Same forwarding-then-broadcast scheme as AddTeamScore, kept in separate counters that do not
    /// touch the UI.
    /// </summary>
    [PunRPC]
    public void AddTeamScoreCP(int team, int score)
    {
        if (PhotonNetwork.isMasterClient)
        {
            var newScore = -1;
            if ((PunTeams.Team)team == PunTeams.Team.red)
            {
                redTeamScoreCP += score;
                newScore = redTeamScoreCP;
            }
            else if ((PunTeams.Team)team == PunTeams.Team.blue)
            {
                blueTeamScoreCP += score;
                newScore = blueTeamScoreCP;
            }
            photonView.RPC("SetTeamScoreCP", PhotonTargets.All, team, newScore);
        }
        else
        {
            photonView.RPC("AddTeamScoreCP", PhotonTargets.MasterClient, team, score);
        }
    }

    [PunRPC]
    public void SetTeamScoreCP(int team, int score)
    {
        if ((PunTeams.Team)team == PunTeams.Team.red)
        {
            redTeamScoreCP = score;
        }
        else if ((PunTeams.Team)team == PunTeams.Team.blue)
        {
            blueTeamScoreCP = score;
        }
    }

    public int GetTeamScoreCP(PunTeams.Team team)
    {
        if (team == PunTeams.Team.red) return redTeamScoreCP;
        if (team == PunTeams.Team.blue) return blueTeamScoreCP;
        return 0;
    }

    /// <summary>
    /// Same scheme again; SetTeamScoreCPHold also refreshes the captures text on every client.
    /// </summary>
    [PunRPC]
    public void AddTeamScoreCPHold(int team, int score)
    {
        if (PhotonNetwork.isMasterClient)
        {
            var newScore = -1;
            if ((PunTeams.Team)team == PunTeams.Team.red)
            {
                redTeamScoreCPHold += score;
                newScore = redTeamScoreCPHold;
            }
            else if ((PunTeams.Team)team == PunTeams.Team.blue)
            {
                blueTeamScoreCPHold += score;
                newScore = blueTeamScoreCPHold;
            }
            photonView.RPC("SetTeamScoreCPHold", PhotonTargets.All, team, newScore);
        }
        else
        {
            photonView.RPC("AddTeamScoreCPHold", PhotonTargets.MasterClient, team, score);
        }
    }

    [PunRPC]
    public void SetTeamScoreCPHold(int team, int score)
    {
        if ((PunTeams.Team)team == PunTeams.Team.red)
        {
            redTeamScoreCPHold = score;
            UIManager.Instance.RedCapturesText.text = redTeamScoreCPHold + " / 3";
        }
        else if ((PunTeams.Team)team == PunTeams.Team.blue)
        {
            blueTeamScoreCPHold = score;
            UIManager.Instance.BlueCapturesText.text = blueTeamScoreCPHold + " / 3";
        }
    }

    public int GetTeamScoreCPHold(PunTeams.Team team)
    {
        if (team == PunTeams.Team.red) return redTeamScoreCPHold;
        if (team == PunTeams.Team.blue) return blueTeamScoreCPHold;
        return 0;
    }

    #endregion

    #region Spree

    /// <summary>
    /// Stores the match time of the kill before announcing, so the newest entry is always 0 seconds
    /// old and counts as at least one.
    /// </summary>
    public void RegisterKill(string enemyName)
    {
        killHistory.Add(MatchTime);
        ShowKillAnnouncement(enemyName);
    }

    void ShowKillAnnouncement(string enemyName)
    {
        var kills = GetNumberOfConsecutiveKills();

        if (kills == 1)
        {
            UIInGameAnnouncement.instance.ShowAnnouncement("You", InGameAchievmentType.SingleKill, enemyName);
        }
        else if (kills == 2)
        {
            UIInGameAnnouncement.instance.ShowAnnouncement("You", InGameAchievmentType.DoubleKill, string.Empty);
        }
        else if (kills == 3)
        {
            UIInGameAnnouncement.instance.ShowAnnouncement("You", InGameAchievmentType.TripleKill, string.Empty);
        }
        else if (kills == 4)
        {
            UIInGameAnnouncement.instance.ShowAnnouncement("You", InGameAchievmentType.UltraKill, string.Empty);
        }
        else if (kills >= 5)
        {
            UIInGameAnnouncement.instance.ShowAnnouncement("You", InGameAchievmentType.Rampage, string.Empty);
        }
    }

    /// <summary>
    /// Walks the kills from newest to oldest. The allowed age grows by 8 seconds for each kill
    /// already counted, and the count stops at the first kill that is too old. With kills at 100,
    /// 110 and 115 and a current time of 117, the ages are 2 (under 8), 7 (under 16) and 17 (under
    /// 24), giving 3.
    /// </summary>
    int GetNumberOfConsecutiveKills()
    {
        int returnValue = 0;

        for (int i = killHistory.Count - 1; i >= 0; i--)
        {
            var killDistance = MatchTime - killHistory[i];

            if (killDistance < 8 * (returnValue + 1))
            {
                returnValue++;
            }
            else
            {
                break;
            }
        }
        return returnValue;
    }

    #endregion
    

    #region Ping

    /// <summary>
    /// The first report from a player creates its PingHandler. Its empty slots start at 999, so one
    /// report of 50 averages 761.75, and only after four reports does the average reflect real
    /// values.
    /// </summary>
    [PunRPC]
    public void SetPlayerPing(int playerID, int ping)
    {
        if (!playerPings.ContainsKey(playerID))
            playerPings.Add(playerID, new PingHandler());
        
        playerPings[playerID].AddPing(ping);
    }

    float GetMyAveragePing()
    {
        if (playerPings.ContainsKey(PhotonNetwork.player.ID))
        {
            return playerPings[PhotonNetwork.player.ID].AveragePing();
        }
        return -1.0f;
    }

    /// <summary>
    /// Includes the local player, and on ties the first entry found wins. The result is null when
    /// the best ID is not in the current player list, for example after that player left or when no
    /// pings were recorded.
    /// </summary>
    PhotonPlayer GetLowestPingPlayer()
    {
        float bestPing = int.MaxValue;
        int bestPlayerID = 0;

        foreach (var player in playerPings)
        {
            if (player.Value.AveragePing() < bestPing)
            {
                bestPing = player.Value.AveragePing();
                bestPlayerID = player.Key;
            }
        }

        foreach (var player in PhotonNetwork.playerList)
        {
            if (bestPlayerID == player.ID)
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// Skips the local player and returns int.MaxValue when no other entries exist, which keeps the
    /// switch check in CheckMasterClientPing from counting.
    /// </summary>
    float GetBestPing()
    {
        float bestPing = int.MaxValue;
        foreach (var player in playerPings)
        {
            if (player.Key == PhotonNetwork.player.ID) continue;   // Skip self
            if (player.Value.AveragePing() < bestPing)
                bestPing = player.Value.AveragePing();
        }
        return bestPing;
    }

    #endregion

    /// <summary>
    /// Runs in Awake, so values from GameDatabase replace the inspector defaults before the match
    /// starts. The respawn time is parsed with the invariant culture, so "5.5" reads the same on
    /// any device locale.
    /// </summary>
    void UpdateGameData()
    {
        respawnTime = float.Parse(GameDatabase.GetGameData("GAME_RESPAWN_TIME"), System.Globalization.CultureInfo.InvariantCulture);
        winScore = int.Parse(GameDatabase.GetGameData("GAME_WIN_SCORE"));
        LevelsXP.OnGetGameData(GameDatabase.GetAllGameData());
    }

    void OnMasterClientSwitched()
    {
        if (PhotonNetwork.isMasterClient && MatchActive)
        {
        }
    }
    
    /// <summary>
    /// Reacts only while a battle is active. It shows the disconnect screen, drops the local hero
    /// reference and starts the retry by name so InstantiatePlayer can stop it by the same name.
    /// </summary>
    void OnDisconnectedFromPhoton()
    {
        if (MatchActive && EraDB.inBattle)
        {
            UIManager.Instance.ActivateDisconnectScreen();
            Hero.LocalHero = null;
            StartCoroutine("ReconnectAfterSeconds");
        }
    }
    
    /// <summary>
    /// Each disconnect waits 10 seconds before acting. With the counter at 1, a reconnect is tried
    /// and the counter becomes 2; the next disconnect tries again and raises it to 3; a third
    /// disconnect exits to the menu. A successful spawn in between resets the counter to 1.
    /// </summary>
    IEnumerator ReconnectAfterSeconds()
    {
        yield return new WaitForSeconds(10.0f);

        if (disconnectAttempt >= 3)
        {
            ExitToMenu();
            yield break;
        }

        if (MatchActive)
        {
            InitializeGameConnect();
            disconnectAttempt++;
        }
        else
        {
            ExitToMenu();
        }
    }

    void ExitToMenu()
    {
        // The coroutine runs on EraDB.GameDatabase rather than on this component.
        EraDB.GameDatabase.StartCoroutine(UILobbyController.Instance.ResetLobby());
    }

    public bool HasJoinedMatchFromMiddle()
    {
        return joinedMatchFromMiddle;
    }

    /// <summary>
    /// Static and without parameters so it can be handed to DoAfterSeconds; any exception is logged
    /// instead of propagating.
    /// </summary>
    static void Disconnect()
    {
        try
        {
            PhotonNetwork.Disconnect();
            SceneManager.LoadScene("Login");    
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
