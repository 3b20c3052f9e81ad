/*
 * Checks that kills, deaths, capture points, character type and team stored on the local player in
 * a joined room add up and read back through the room's player list. It connects, joins a private
 * room, resets the counters, applies a fixed run of increments, waits two frames, then reads them
 * back and resets again.
 */
using System.Linq;
using Xunit;

public class PlayerScoreTests : EngineTest
{
    [Fact]
    public void KillsDeathsAndCapturesAddUpOnThePlayerOfTheRoom()
    {
        PhotonNetwork.ConnectUsingSettings("0.9");
        Frames(3);
        // The room is hidden and holds up to eight players; the join must be accepted before the
        // two frames that let it finish.
        Assert.True(PhotonNetwork.JoinOrCreateRoom("match-1", new RoomOptions { isVisible = false, maxPlayers = 8 }, TypedLobby.Default));
        Frames(2);
        Assert.True(PhotonNetwork.inRoom);

        var me = PhotonNetwork.player;
        me.SetTeam(PunTeams.Team.blue);
        // Zeroing first means the later totals count only the calls below.
        me.SetScore(0, 0, 0);
        me.SetCharacterType(2);
        // Three AddScore(1) calls give 3 kills, two AddDeath give 2 deaths, two AddScoreCP give 2
        // captures.
        me.AddScore(1);
        me.AddDeath();
        me.AddScore(1);
        me.AddScoreCP();
        me.AddScoreCP();
        me.AddDeath();
        me.AddScore(1);
        Frames(2);

        // Single throws unless exactly one listed player is blue, the local one.
        var seen = PhotonNetwork.playerList.Single(p => p.GetTeam() == PunTeams.Team.blue);
        Assert.Equal(3, seen.GetScore());
        Assert.Equal(2, seen.GetDeath());
        Assert.Equal(2, seen.GetScoreCP());
        Assert.Equal(2, seen.GetCharacterType());
        Assert.Equal(PunTeams.Team.red, seen.GetTeam().OtherTeam());

        // The sum is read back without waiting any frames.
        me.SetScore(0, 0, 0);
        Assert.Equal(0, seen.GetScore() + seen.GetDeath() + seen.GetScoreCP());
    }
}
