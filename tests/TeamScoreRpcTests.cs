/*
 * Sends AddTeamScore RPCs through the GameManager's PhotonView and checks the red and blue totals
 * on the manager and on the scoreboard. A registered ArenaTemplate scene supplies the GameManager
 * and UIManager before the client connects and joins a room.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TeamScoreRpcTests : EngineTest
{
    [Fact]
    public void AddTeamScoreRpcSumsOnTheMasterAndShowsOnTheScoreboard()
    {
        // The respawn time and win score go into the game data before the scene loads.
        GameDatabase.GetAllGameData()["GAME_RESPAWN_TIME"] = "5";
        GameDatabase.GetAllGameData()["GAME_WIN_SCORE"] = "100";
        Engine.RegisterScene("ArenaTemplate", () =>
        {
            var go = new GameObject("GameManager");
            go.AddComponent<PhotonView>();
            go.AddComponent<GameManager>();
            new GameObject("UIManager").AddComponent<UIManager>();
        });
        SceneManager.LoadScene("ArenaTemplate");
        PhotonNetwork.ConnectUsingSettings("0.9");
        Frames(3);
        PhotonNetwork.JoinOrCreateRoom("match-1", new RoomOptions(), TypedLobby.Default);
        Frames(2);

        var view = GameManager.Instance.photonView;
        // Red receives 30 sent to all and 15 sent to the master client; as the only player this
        // client is the master, so both arrive and red totals 45.
        view.RPC("AddTeamScore", PhotonTargets.All, (int)PunTeams.Team.red, 30);
        view.RPC("AddTeamScore", PhotonTargets.MasterClient, (int)PunTeams.Team.red, 15);
        view.RPC("AddTeamScore", PhotonTargets.All, (int)PunTeams.Team.blue, 120);

        // These checks run with no frames after the calls.
        Assert.Equal(45, GameManager.Instance.GetTeamScore(PunTeams.Team.red));
        Assert.Equal("45", UIManager.Instance.MatchScoreboard.RedScore.text);
        // Blue was sent 120, yet the label must read 100, the GAME_WIN_SCORE value set above.
        Assert.Equal("100", UIManager.Instance.MatchScoreboard.BlueScore.text);
    }
}
