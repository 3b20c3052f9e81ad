/*
 * Stores each player's team as a byte custom property. It also maps a team to its colour, its
 * opponent and the names of its room-property score keys.
 */
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Teams of players, kept in the player's custom properties; team colours and the room property keys of the team scores.
/// </summary>
public static partial class TeamExtensions
{
    public const string TeamPlayerProp = "team";

    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team)
    {
        player.SetCustomProperties(new Hashtable { { TeamPlayerProp, (byte)team } });
    }

    public static PunTeams.Team GetTeam(this PhotonPlayer player)
    {
        object team = player.customProperties[TeamPlayerProp];
        // A missing property reads as none. The value is unboxed as a byte first because SetTeam
        // stored it as one.
        return team == null ? PunTeams.Team.none : (PunTeams.Team)(byte)team;
    }

    public static PunTeams.Team OtherTeam(this PunTeams.Team team)
    {
        if (team == PunTeams.Team.red) return PunTeams.Team.blue;
        if (team == PunTeams.Team.blue) return PunTeams.Team.red;
        // Any team other than red or blue, including none, has no opponent.
        return PunTeams.Team.none;
    }

    public static Color GetTeamColor(this PunTeams.Team team)
    {
        if (team == PunTeams.Team.red) return Color.red;
        if (team == PunTeams.Team.blue) return Color.blue;
        return Color.white;
    }

    /// <summary>
    /// Keys start with the enum name. For example, red gives "redScore" and blue gives
    /// "blueScoreCPHold".
    /// </summary>
    public static string GetScoreKey(PunTeams.Team team) { return team + "Score"; }
    public static string GetScoreCPKey(PunTeams.Team team) { return team + "ScoreCP"; }
    public static string GetScoreCPHoldKey(PunTeams.Team team) { return team + "ScoreCPHold"; }
}
