using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Capture point - Point of interest class. Allows players from HoldingTeam to Hold the point to gain team points
/// </summary>
public class CapturePoint : Photon.MonoBehaviour
{
    /// <summary>
    /// Minimap capture point UI reference
    /// </summary>
    [SerializeField]
    private Image minimapCP;
    /// <summary>
    /// Capture point fill UI reference
    /// </summary>
    [SerializeField]
    private Image CaptureFill;
    /// <summary>
    /// Capture point capture area ui reference
    /// </summary>
    [SerializeField]
    private Image CaptureBG;

    /// <summary>
    /// Capture radius for how big the point should be
    /// </summary>
    public float CaptureRadius = 5f;
    /// <summary>
    /// Control per tick. Determines how much control each contested team gets
    /// </summary>
    public float ControlPerTick = 10f;
    /// <summary>
    /// Tick delay. How long team should hold the point for (in seconds), before any team points are received
    /// </summary>
    public float TickDelay = 1f;
    /// <summary>
    /// Score increase per tick when holding the point
    /// </summary>
    public int tickScoreIncrease = 1;

    /// <summary>
    /// Team currently holding the capture point
    /// </summary>
    public PunTeams.Team HoldingTeam;
    /// <summary>
    /// Team currently in control of the capture point
    /// </summary>
    public PunTeams.Team DominatingTeam;
    /// <summary>
    /// Team currently attempting to gain control of the capture point
    /// </summary>
    public PunTeams.Team ContestingTeam;

    /// <summary>
    /// Is the capture point currently being used (this is held for scene reloads to prevent it from being adjusted)
    /// </summary>
    private bool activePoint;

    /// <summary>
    /// Holds the current percentage of control for this point
    /// </summary>
    private float cp;

    public AIManager.NPCType NPCToSpawn;
    public float NPCSpawnDelay = 3f;

    /// <summary>
    /// When the object awakes, grab relevant game data from the database (in dictionary).
    /// </summary>
    private void Awake()
    {
        // Game data must already be loaded, because GetGameData throws on a missing key and
        // float.Parse throws on bad text.
        UpdateGameData();
    }

    /// <summary>
    /// Control percentage of the point. (if value passed below 0 or above 100, point is reset to holding defaults)
    /// </summary>
    public float ControlPercent { 
        get 
        { 
            return cp; 
        }
        set
        {
            // Every assignment applies capture rules right away, which may clamp cp to 0 or 100
            // and change team state.
            cp = value;
            UpdatePointControl(cp);
        }
    }

    /// <summary>
    /// After on enable, adjust UI rect to accommodate Capture Radius.
    /// </summary>
    public void Start()
    {
	    // The radius is doubled to a diameter so the UI images cover the whole capture area.
	    float uiAreaSize = CaptureRadius * 2;

	    //capture fill image transform
	    CaptureFill.rectTransform.sizeDelta = new Vector2(uiAreaSize, uiAreaSize);
	    //capture Area (background) image transform
        CaptureBG.rectTransform.sizeDelta = new Vector2(uiAreaSize, uiAreaSize);
    }

    /// <summary>
    /// Subscribe methods to GameManager events
    /// </summary>
    void OnEnable()
    {
        // Match start is routed through the master-switch handler, so only the master client runs
        // the contest loop.
        GameManager.OnMatchStart += OnMasterClientSwitched;
        GameManager.OnMatchStart += ResetPoint;
        GameManager.OnMatchEnd += OnMasterClientQuit;
    }

    /// <summary>
    /// Unsubscribe methods from GameManager Events;
    /// </summary>
    void OnDisable()
    {
        GameManager.OnMatchStart -= OnMasterClientSwitched;
        GameManager.OnMatchStart -= ResetPoint;
        GameManager.OnMatchEnd -= OnMasterClientQuit;
    }

    /// <summary>
    /// Stream data over the network
    /// </summary>
    /// <param name="stream">Photon I/O stream</param>
    /// <param name="info">Photon message info</param>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            //send data to other clients
            stream.SendNext((byte)HoldingTeam);
            stream.SendNext((byte)DominatingTeam);
            stream.SendNext((byte)ContestingTeam);
            stream.SendNext(ControlPercent); 
		    stream.SendNext(CaptureFill.fillClockwise);
        }
        else
        {          
            //receive data from either master client or other clients
            HoldingTeam = (PunTeams.Team)(byte)stream.ReceiveNext();
            DominatingTeam = (PunTeams.Team)(byte)stream.ReceiveNext();
            ContestingTeam = (PunTeams.Team)(byte)stream.ReceiveNext();
            // Assigning through the property on receive also re-runs UpdatePointControl, which
            // refreshes the UI.
            ControlPercent = (float)stream.ReceiveNext();
		    CaptureFill.fillClockwise = (bool)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Holds the contest for the current area by collecting all players around the area. 
    /// </summary>
    /// <returns>Seconds to wait between updates and checks</returns>
    System.Collections.IEnumerator HoldContest()
    {
        // The flag stops a second loop from starting while this one runs. It is cleared when this
        // client stops being master or the match ends.
        activePoint = true;
        while(PhotonNetwork.isMasterClient)
        {
            Collider[] nearObjects = Physics.OverlapSphere(transform.position, CaptureRadius, LayerMask.GetMask("Player"));
            int redContesters = 0, blueContesters = 0;

            //count the heroes of each team standing on the point
            for (int i = 0; i < nearObjects.Length; i++)
            {
                // The point's own collider is skipped. Any hero not on red counts as blue.
                if (nearObjects[i].transform != transform && nearObjects[i].GetComponent<Hero>())
                {
                    if (nearObjects[i].GetComponent<Hero>().PlayerTeam() == PunTeams.Team.red)
                        redContesters++;
                    else
                        blueContesters++;
                }
            }

            PunTeams.Team dominantTeam = PunTeams.Team.none;

            //a team only contests the point while no enemy stands on it
            if (redContesters > 0 && blueContesters == 0)
                dominantTeam = PunTeams.Team.red;
            else if (blueContesters > 0 && redContesters == 0)
                dominantTeam = PunTeams.Team.blue;

            ContestingTeam = dominantTeam;

            if (ContestingTeam != PunTeams.Team.none)
            {
                // A team on its own or neutral point adds control, and a rival team removes it.
                // With both teams present or nobody present, control does not change.
                if (ContestingTeam == DominatingTeam || DominatingTeam == PunTeams.Team.none)
                    ControlPercent += ControlPerTick;
                else if (ContestingTeam != DominatingTeam)
                    ControlPercent -= ControlPerTick;
            }

            // Score is added every tick while held, whether or not anyone is standing on the
            // point.
            if (HoldingTeam != PunTeams.Team.none)
            {
                HoldingTeam.AddTeamScore(tickScoreIncrease);
            }
            
            yield return new WaitForSeconds(TickDelay);
        }

        activePoint = false;
    }

    /// <summary>
    /// Coroutine for spawning an npc of the NPCToSpawn type every NPCSpawnDelay seconds
    /// </summary>
    System.Collections.IEnumerator NPCSpawn()
    {
        while (true)
        {
            // When no spawn is possible, it waits a single frame and checks again instead of
            // waiting for the spawn delay.
            if (HoldingTeam != PunTeams.Team.none && AIManager.Instance != null && !AIManager.Instance.HasReachedNPCLimit())
            {
                AIManager.Instance.SpawnNPC((byte)NPCToSpawn, (byte)HoldingTeam, AIManager.Instance.GetOpenID(), (transform.position + new Vector3(0,0,5)));

                yield return new WaitForSeconds(NPCSpawnDelay);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Update the point's control over the area.
    /// Clamps point control between 0 and 100 percent.
    /// </summary>
    /// <param name="controlPercent">Control percentage of the point</param>
    public void UpdatePointControl(float controlPercent)
    {
        //if the point is captured, set all requisite variables
        if(controlPercent >= 100)
        {
            if (HoldingTeam == PunTeams.Team.none)
            {
                HoldingTeam = ContestingTeam;
                DominatingTeam = ContestingTeam;

                Hero.LocalHero.photonView.RPC("MasterPlayAudioShot", PhotonTargets.All, (int)SoundManager.Sounds.GamePlatformActive);
                photonView.RPC("TeamCaptured", PhotonTargets.All, (int)HoldingTeam);

                //get all players within the radius
                Collider[] nearObjects = Physics.OverlapSphere(transform.position, CaptureRadius, 256);

                ArrayList playerList = new ArrayList();
                //add medals to all players holding the point, if capturing team is on the dominating team
                DominatingTeam.AddTeamScoreCP();
                HoldingTeam.AddTeamScoreCPHold(1);
                for (int i = 0; i < nearObjects.Length; i++)
                {
                    if (nearObjects[i].transform != transform
                        && nearObjects[i].GetComponent<Hero>()
                        && !playerList.Contains(nearObjects[i].GetComponent<Hero>()))
                    {
                        if (nearObjects[i].GetComponent<Hero>().PlayerTeam() == DominatingTeam
                            && !nearObjects[i].GetComponent<Hero>().IsCharacterAI())
                        {
                            nearObjects[i].GetComponent<Hero>().photonView.owner.AddScoreCP();
                            playerList.Add(nearObjects[i].GetComponent<Hero>());
                        }
                    }
                }
            }

            cp = 100;
        }
        //point is either capturing or becoming neutral
        else if (controlPercent > 0)
        {
            if (HoldingTeam != PunTeams.Team.none)
            {
                HoldingTeam.AddTeamScoreCPHold(-1);
            }

            HoldingTeam = PunTeams.Team.none;
            if (DominatingTeam == PunTeams.Team.none)
            {
                DominatingTeam = ContestingTeam;
            }
        }
        //if the point is completely back on the dominating team, set all variables to reflect the defending state
        else if (controlPercent <= 0)
        {
            CaptureFill.fillClockwise = !CaptureFill.fillClockwise;

            cp = 0;
            HoldingTeam = PunTeams.Team.none;
            DominatingTeam = PunTeams.Team.none;
        }

        SetPointUI(CaptureFill);
        SetPointUI(minimapCP);

        //set the point color based on holding teams
        CaptureBG.color = HoldingTeam.GetTeamColor();
    }

    /// <summary>
    /// RPC call to show in game announcements when a team captures the capture point.
    /// </summary>
    /// <param name="team">Team that captured the capture point</param>
    [PunRPC]
    public void TeamCaptured(int team)
    {
        string teamAnnouncement;

        // Any team value that is not red is announced as Team Blue.
        teamAnnouncement = ((PunTeams.Team)team == PunTeams.Team.red) ? "Team Red" : "Team Blue";

        UIInGameAnnouncement.instance.ShowAnnouncement(teamAnnouncement, InGameAchievmentType.CapturePoint, name);
    }

    /// <summary>
    /// Event function subscribed to GameManager for the match start
    /// </summary>
    void OnMasterClientSwitched()
    {
        // Starts the contest only on the master client and only if it is not already running.
        // Other clients stop any loop they had.
        if (PhotonNetwork.isMasterClient && !activePoint)
        {
            StartCoroutine("HoldContest");
            StartCoroutine("NPCSpawn");
        }

        if (!PhotonNetwork.isMasterClient)
            StopCoroutine("HoldContest");
    }

    /// <summary>
    /// Event function subscribed to GameManager for the match end.
    /// </summary>
    void OnMasterClientQuit()
    {
        print("------- CP Disabled!!");
        StopCoroutine("HoldContest");
        StopCoroutine("NPCSpawn");
        activePoint = false;
    }

    /// <summary>
    /// Set the capture point image UI with the control percentage
    /// </summary>
    void SetPointUI(Image img)
    {
        if (img)
        {
            img.fillAmount = ControlPercent / 100;
            img.color = DominatingTeam.GetTeamColor();
        }
    }

    //reset the point's states
    void ResetPoint()
    {
        HoldingTeam = PunTeams.Team.none;
        DominatingTeam = PunTeams.Team.none;
        ContestingTeam = PunTeams.Team.none;
        // Set through the property so the UI and team state refresh as well.
        ControlPercent = 0;
    }

    //Grab all relevant game data (in the dictionary) and overwrite class defined values with it
    void UpdateGameData()
    {
        TickDelay = float.Parse(GameDatabase.GetGameData("CAPTURE_POINT_TICK_DELAY"), System.Globalization.CultureInfo.InvariantCulture);
        NPCSpawnDelay = float.Parse(GameDatabase.GetGameData("CAPTURE_POINT_NPC_SPAWN_DELAY"), System.Globalization.CultureInfo.InvariantCulture);
        ControlPerTick = float.Parse(GameDatabase.GetGameData("SCORE_PER_TICK_PER_CAPTURE_POINT"), System.Globalization.CultureInfo.InvariantCulture);
        // The score may arrive as decimal text, so it is parsed as a float and truncated. For
        // example, "2.7" becomes 2.
        tickScoreIncrease = (int)float.Parse(GameDatabase.GetGameData("CAPTURE_POINT_TICK_SCORE"), System.Globalization.CultureInfo.InvariantCulture);
    }
}
