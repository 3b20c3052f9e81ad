/*
 * Checks that the lobby and its child chat manager survive a trip to the arena scene, and that
 * going back to Login reuses them. LoginScene builds the lobby with the chat as its child. The
 * test goes to the arena and disables the lobby, then runs ResetLobby on the chat with the recap
 * flag set and reloads Login. It expects the same single instances again, with the recap shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : EngineTest
{
    static void LoginScene()
    {
        var lobby = new GameObject("Lobby");
        lobby.AddComponent<UILobbyController>();
        new GameObject("Chat").AddComponent<ChatManager>().transform.SetParent(lobby.transform);
    }

    [Fact]
    public void LobbyAndItsKeptObjectsLiveThroughTheBattleAndComeBackWithTheRecap()
    {
        Engine.RegisterScene("Login", LoginScene);
        Engine.RegisterScene("ArenaTemplate", () => new GameObject("Arena"));
        SceneManager.LoadScene("Login");
        Frames(2);
        UILobbyController lobby = UILobbyController.Instance;
        ChatManager chat = ChatManager.Instance;

        // To the battle, as PartyManager and SceneBundleManager do.
        SceneManager.LoadScene("ArenaTemplate");
        Frames(1);
        lobby.DisableUILobby();
        Frames(1);
        // In LoginScene the chat is a child of the lobby, so its staying active in the hierarchy
        // means it is no longer under the disabled lobby.
        Assert.True(lobby != null && !lobby.gameObject.activeSelf);
        Assert.True(chat != null && chat.gameObject.activeInHierarchy);

        // Match end: the recap is ready, ResetLobby runs on a kept object and the battle loads the lobby.
        lobby.isReturningForMatchSummary = true;
        chat.StartCoroutine(lobby.ResetLobby());
        Frames(3);
        Assert.False(lobby.gameObject.activeSelf);
        SceneManager.LoadScene("Login");
        Frames(2);

        Assert.Same(lobby, UILobbyController.Instance);
        Assert.True(lobby.gameObject.activeSelf);
        Assert.True(lobby.matchRecap.gameObject.activeInHierarchy);
        Assert.Single(Object.FindObjectsOfType<UILobbyController>());
        Assert.Single(Object.FindObjectsOfType<ChatManager>());
    }
}
