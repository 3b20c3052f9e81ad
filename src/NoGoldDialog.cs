/*
 * Closes the dialog, selects lobby screen 2 and sets the shop screen's ShopPanel to the gold
 * section.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NoGoldDialog : MonoBehaviour {
	#region METHODS
	public void OnYes() {
		gameObject.SetActive(false);
		MainLobbyView.Instance().ManualScreenSelect(2);
		GameObject shopGo = MainLobbyView.GetScreenGameObject(LobbyScreenType.SHOP);
		ShopPanel shopPanel = shopGo.GetComponent<ShopPanel>();
		shopPanel.activeShop = ShopSectionType.GOLD_SECTION;
	}
	#endregion
}
