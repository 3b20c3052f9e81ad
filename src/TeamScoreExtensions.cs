/*
 * Team score extensions on PunTeams.Team that forward to GameManager.Instance, casting the team to
 * int for the add and set calls. The three Set methods work the same way: each publishes the new
 * value to the room's custom properties under that score kind's key, then sets the GameManager
 * copy on this client.
 */
using ExitGames.Client.Photon;

/// <summary>
/// Team scores of the match: the GameManager sums them on the master client; the room's custom properties
/// carry the values set at match start to every client.
/// </summary>
public static partial class TeamExtensions
{
    public static int GetTeamScore(this PunTeams.Team team) { return GameManager.Instance.GetTeamScore(team); }
    public static int GetTeamScoreCP(this PunTeams.Team team) { return GameManager.Instance.GetTeamScoreCP(team); }

    public static void AddTeamScore(this PunTeams.Team team, int score) { GameManager.Instance.AddTeamScore((int)team, score); }
    /// <summary>
    /// Takes no amount: each call adds exactly 1 to the team's CP score, unlike the other two Add
    /// methods, which pass the caller's score.
    /// </summary>
    public static void AddTeamScoreCP(this PunTeams.Team team) { GameManager.Instance.AddTeamScoreCP((int)team, 1); }
    public static void AddTeamScoreCPHold(this PunTeams.Team team, int score) { GameManager.Instance.AddTeamScoreCPHold((int)team, score); }

    public static void SetTeamScore(PunTeams.Team team, int score)
    {
        // Only this team's key goes into the Hashtable, so the room's other custom properties are
        // left as they are.
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { GetScoreKey(team), score } });
        GameManager.Instance.SetTeamScore((int)team, score);
    }

    public static void SetTeamScoreCP(PunTeams.Team team, int score)
    {
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { GetScoreCPKey(team), score } });
        GameManager.Instance.SetTeamScoreCP((int)team, score);
    }

    public static void SetTeamScoreCPHold(PunTeams.Team team, int score)
    {
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { GetScoreCPHoldKey(team), score } });
        GameManager.Instance.SetTeamScoreCPHold((int)team, score);
    }
}
