/*
 * Leaving a match asks for confirmation first; once confirmed, it counts a loss, clears the battle
 * flags, has the master client remove NPCs and reset AIs, network-destroys every Character, leaves
 * the party, then disconnects and loads Login.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class leaveButton : MonoBehaviour
{
	private static System.Action vl;
	public void OnEnable()
	{
	}
	public void OnClick()
	{
		GameUI.UIPauseButton.Instance.HidePanel();
		UIConfirmPanel.Instance.ShowConfirm(true, ExitMatch);
	}

	private void ExitMatch()
	{
		UIConfirmPanel.Instance.HideConfirm();

		// Read once, so that the quit setup and the NPC cleanup use the same value.
		bool isMasterClient = PhotonNetwork.isMasterClient;

		HeroData.Instance.losses++;
		EraDB.lockBattleStart = false;
		EraDB.inBattle = false;

		GameManager.Instance.MatchQuitSetup(isMasterClient);	

		if (isMasterClient)
		{
			AIManager.Instance.RemoveNPCs();
			AIPlayerManager.Instance.ResetAllAIs();
		}

		Character[] characters = FindObjectsOfType<Character>();
		foreach(Character character in characters)
		{
			character.StopAllCoroutines();
			PhotonNetwork.Destroy( character.photonView );
		}

		PartyManager.Instance.LeaveMMCButton();
        
		// Runs on GameManager's coroutine, not this button's, and waits three seconds before
		// disconnecting.
		GameManager.Instance.StartCoroutine(ExtensionMethods.DoAfterSeconds(3.0f, () =>
		{
			PhotonNetwork.LeaveLobby();
			PhotonNetwork.Disconnect();
			GameDatabase.UpdateGameDataFromLogin();
			SceneManager.LoadScene("Login");
		}));
    }
}
