/*
 * A MonoBehaviour with empty Start and Update callbacks that holds no state.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattlePartyOptionsView : MonoBehaviour {
	#region UNITY CALLBACKS
	void Start() {
	}

	void Update() {
	}
	#endregion
}
