/*
 * Holds the create and join buttons for party options; the lifecycle callbacks and click handlers
 * are empty.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using GameUI;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattlePartyOptions : MonoBehaviour {
	#region FIELDS
	[SerializeField]
	Button _buttonCreate;
	[SerializeField]
	Button _buttonJoin;
	#endregion

	#region UNITY CALLBACKS
	void Start() {
	}

	void Update() {
	}
	#endregion

	#region METHODS
	void OnCreateClicked() {
	}

	void OnJoinClicked() {
	}
	#endregion
}
