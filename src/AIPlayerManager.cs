/*
 * When a match starts, the master client spawns bots for both teams and keeps their transforms in
 * one queue per team. A player who joins later sends RequestAISpot to the master. The master takes
 * that team's oldest bot, sends its position and rotation back to the joiner only, and destroys
 * the bot so the player takes its place. If the team has no bot left, the master sends a random
 * team spawn point instead. The same queues feed the minimap markers, and the capture point
 * helpers let bots choose their next target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIPlayerManager : Photon.MonoBehaviour {

    [SerializeField]
    private CapturePoint[] capturePoints;

    /// <summary>
    /// Lazily resolved singleton: it is first looked up in the scene and only created when none
    /// exists.
    /// </summary>
    private static AIPlayerManager instance;
	public static AIPlayerManager Instance
	{
		get
		{
			if(instance == null)
            {
                instance = FindObjectOfType<AIPlayerManager>();
            }

            if(instance == null)
            {
                GameObject gameObject = new GameObject();
                gameObject.name = "AIManagerNew";

                instance = gameObject.AddComponent<AIPlayerManager>();
                // A PhotonView is added along with the component so the photonView.RPC calls below
                // have a view to send through.
                gameObject.AddComponent<PhotonView>();
            }

			return instance;
		}
	}

    private Queue<Transform> redTeamBots = new Queue<Transform>();
    private Queue<Transform> blueTeamBots = new Queue<Transform>();

    void Start()
    {
        // The handler is added in Start and removed in OnDestroy, so the static event never calls
        // a destroyed manager.
        GameManager.OnMatchStart += SpawnAllAIs;
    }

    void OnDestroy()
    {
        GameManager.OnMatchStart -= SpawnAllAIs;
    }

    void SpawnAllAIs()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Each team gets four bots, minus one for the team of the local hero, who fills that
            // slot. For example, a red local hero gives 3 red bots and 4 blue bots.
            int redBotsToIgnore = 0;
            int blueBotsToIgnore = 0;

            if (Hero.LocalHero != null)
            {
                if (Hero.LocalHero.PlayerTeam() == PunTeams.Team.red)
                {
                    redBotsToIgnore = 1;
                }
                else
                {
                    blueBotsToIgnore = 1;
                }
            }

            for (int i = 0; i < 4 - redBotsToIgnore; i++)
            {
                // Bots are spawned at the origin with zero rotation; SetupBot receives the same
                // values.
                SpawnAI(PunTeams.Team.red, Vector3.zero, Vector3.zero);
            }

            for (int i = 0; i < 4 - blueBotsToIgnore; i++)
            {
                SpawnAI(PunTeams.Team.blue, Vector3.zero, Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Stops the bots and empties both queues; bots spawned later are queued again.
    /// </summary>
    public void ResetAllAIs()
    {
        StopAllCoroutines();

        foreach (Transform obj in blueTeamBots)
        {
            if (!obj) continue; // a bot destroyed with the room when the connection dropped
            obj.GetComponent<AIPlayer>().StopAllCoroutines();
            obj.GetComponent<AIPlayer>().active = false;
        }

        foreach (Transform obj in redTeamBots)
        {
            if (!obj) continue;
            obj.GetComponent<AIPlayer>().StopAllCoroutines();
            obj.GetComponent<AIPlayer>().active = false;
        }

        // Clearing the queues drops the references only; the bot objects themselves are left in
        // place.
        blueTeamBots.Clear();
        redTeamBots.Clear();
    }

    public void SpawnAI(PunTeams.Team botTeam, Vector3 position, Vector3 eulerAngels)
    {
        // A class index is picked uniformly from 0, 1 or 2 (the int overload of Random.Range
        // excludes the upper bound). That class's name is used as the networked prefab name in
        // group 0.
        GameObject aiObj = PhotonNetwork.Instantiate(DatabaseContainer.Instance.ClassDB.GetClass(UnityEngine.Random.Range(0,3)).className, position, Quaternion.Euler(eulerAngels), 0);
        aiObj.GetComponent<AIPlayer>().SetupBot(botTeam, position, eulerAngels);
        // Every team other than blue is queued as red.
        if (botTeam == PunTeams.Team.blue &&  blueTeamBots != null)
        {
            blueTeamBots.Enqueue(aiObj.transform);
        }
        else if (redTeamBots != null)
        {
            redTeamBots.Enqueue(aiObj.transform);
        }
    }

    [PunRPC]
    public void RequestAISpot(int team, PhotonMessageInfo info)
    {
        Transform spawnInfo = null;
        if (team == (byte) PunTeams.Team.red)
        {
            if (redTeamBots.Count > 0)
            {
                spawnInfo = redTeamBots.Dequeue();
            }
        }
        else
        {
            if (blueTeamBots.Count > 0)
            {
                spawnInfo = blueTeamBots.Dequeue();
            }
        }

        // The implicit bool check on Transform is false both for null and for a bot that has
        // already been destroyed.
        if(spawnInfo)
        {
            // The reply goes only to the requesting player. The bot is destroyed after its pose is
            // sent, so its queue slot is used up exactly once.
            photonView.RPC("RecieveAISpot", info.sender, spawnInfo.position, spawnInfo.eulerAngles, team);
            PhotonNetwork.Destroy(spawnInfo.gameObject);
        }
        else
        {
            // When no bot can be replaced, the player spawns at a random team spawn point with
            // zero rotation.
            photonView.RPC("RecieveAISpot", info.sender, GameManager.Instance.GetRandomSpawnPoint((PunTeams.Team)(byte)team), Vector3.zero, team);
        }
    }

    [PunRPC]
    public void RecieveAISpot(Vector3 postion, Vector3 eulerAngles, int team)
    {
        // Runs on the requesting client and creates that client's own player at the received pose.
        GameManager.Instance.InstantiatePlayer(postion, eulerAngles, (PunTeams.Team)(byte)team);
    }

    /// <summary>
    /// Returns the nearest point not held by the given team, or null if every point is held or the
    /// array is empty. The strict less-than keeps the first of two points at equal distance.
    /// </summary>
    public CapturePoint GetClosestCapturePoint(Vector3 position, PunTeams.Team playerTeam)
    {
        CapturePoint closestCapturePoint = null;
        float distance = float.MaxValue;
        for (int i = 0; i < capturePoints.Length; i++)
        {
            if (capturePoints[i].HoldingTeam != playerTeam)
            {
                float newDistance = Vector3.Distance(position, capturePoints[i].transform.position);
                if (newDistance < distance)
                {
                    closestCapturePoint = capturePoints[i];
                    distance = newDistance;
                }
            }
        }

        return closestCapturePoint;
    }

    /// <summary>
    /// Picks uniformly among the points not held by the team and returns null when there are none.
    /// </summary>
    public CapturePoint GetRandomCapturePoint(PunTeams.Team playerTeam)
    {
        List<CapturePoint> availableCapturePoints = new List<CapturePoint>();
        for (int i = 0; i < capturePoints.Length; i++)
        {
            if(capturePoints[i].HoldingTeam != playerTeam)
            {
                availableCapturePoints.Add(capturePoints[i]);
            }
        }

        if (availableCapturePoints.Count > 0)
        {
            return availableCapturePoints[Random.Range(0, availableCapturePoints.Count)];
        }

        return null;
    }

    public void AddBotsToMinimap(PunTeams.Team team)
    {
        List<Transform> botsOnTeam = new List<Transform>();
        if (team == PunTeams.Team.red)
        {
            // The queue is drained into a list and then re-filled in the same order. This leaves
            // it unchanged while giving a list to iterate.
            while (redTeamBots.Count != 0)
            {
                botsOnTeam.Add(redTeamBots.Dequeue());
            }

            foreach (Transform obj in botsOnTeam)
            {
                redTeamBots.Enqueue(obj);
            }
        }
        else
        {
            while (blueTeamBots.Count != 0)
            {
                botsOnTeam.Add(blueTeamBots.Dequeue());
            }

            foreach (Transform obj in botsOnTeam)
            {
                blueTeamBots.Enqueue(obj);
            }
        }

        foreach (Transform obj in botsOnTeam)
        {
            UIManager.Instance.Minimap.AssignMarker(obj);
        }
    }
}
