/*
 * Drives the battle lobby panel. It keeps the local player in a party by asking PartyManager to
 * create one whenever none exists. It reacts to party creation and deletion events and switches
 * between the objective view and the match-starting view. The party handlers are attached in Awake
 * and removed in OnDestroy, so they stay live while the panel is hidden.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using TweakUtils;
using CSNovel;
using UnityEngine.UI;

public class BattlePanel2 : MonoBehaviour {
	#region FIELDS
	[SerializeField]
	public BattleMatchStarting _matchStarting;
	[SerializeField]
	private BattleObjectiveHandler _objectiveHandler;
	[SerializeField]
	private PartyView _partyView;
	
	private bool _isInit;
	private bool _isCreatingParty;
	private bool _isJoining = false;
	#endregion

	#region UNITY CALLBACKS
	/// <summary>
	/// Links the match-starting child back to this panel and hides the panel at load; the party
	/// subscriptions made here outlive deactivation.
	/// </summary>
	void Awake() {
		_matchStarting.parentPanel = this;
		this.gameObject.SetActive(false);

		PartyManager.OnPartyCreated += OnPartyCreated;
		PartyManager.OnPartyDeleted += OnPartyDeleted;

		TopPanel.Instance.Show(true);

		_isInit = true;
	}

	void Start() {
	}

	void Update() {
		// Update runs every frame while the panel is active, so the create call repeats each frame
		// until PartyManager reports a current party or creation is blocked.
		if (PartyManager.Instance != null && PartyManager.currentParty == null && !PartyManager.Instance.blockPartyCreation) {
			PartyManager.Instance.CreateParty(true);
		}
	}

	void OnDestroy() {
		PartyManager.OnPartyCreated -= OnPartyCreated;
		PartyManager.OnPartyDeleted -= OnPartyDeleted;
	}

	void OnDisable() {
		TopPanel.Instance.Show(false);
	}

	/// <summary>
	/// Each time the panel is shown, it goes back to the objective view; a known matchmaking config
	/// is reapplied through the main-thread dispatcher.
	/// </summary>
	void OnEnable() {
		_matchStarting.gameObject.SetActive(false);
		_objectiveHandler.gameObject.SetActive(true);

		TopPanel.Instance.Show(true);

		if (PartyManager.currentMmc != null) {
			UnityMainThreadDispatcher.Instance().Enqueue(PartyManager.Instance.SetCurrentMMC(PartyManager.currentMmc));
		}

		//If this is the first time joining the lobby, show the tutorial dialog
		GameUI.MenuController.Instance.TutorialDialog.Show();
	}
	#endregion

	#region METHODS
	/// <summary>
	/// Red party members fill the player's lineup and blue members the opponents; the stage is the
	/// objective handler's active stage.
	/// </summary>
	public void MatchStarting(BattleStage stage) {
		LoadScreen.Instance.Off();
		_matchStarting.mode = BattleObjectiveHandler.activeStageId;
		_matchStarting.SetLineup(PartyManager.Instance.redPartyMembers);
		_matchStarting.SetLineupOpponent(PartyManager.Instance.bluePartyMembers);
		_matchStarting.stage = GetActiveStage();
		_matchStarting.gameObject.SetActive(true);
	}
	public void JoinMatch (int modeInt) {
		string data = JsonConvert.SerializeObject(new MatchJoinRequest(HeroData.Instance.charId, modeInt));

		var url = "https://api.game-server.example/match/selectgamemode";

		// Only a response with no exception and the message "OK" enters the game; a transport
		// error and any other message both show the same red notice. Retries and the loading
		// screen are turned off.
		EraDB.GameDatabase.Post(url, data, (HTTP.Request resp) => {
			if(resp.exception == null) {
				if(resp.response.message == "OK") {
					MenuController.Instance.EnterGame();
				}
				else {
					var output = "Join Match of mode " + modeInt + " Failed! ";

					UINotification.Add(output, Color.red);
				}
			}
			else {
				var output = "Join Match of mode " + modeInt + " Failed! ";

				UINotification.Add(output, Color.red);
			}
		}, canRetry:false, useLoadingScreen:false);
	}

	public void CreateParty() {
	}

	public void OnPartyCreated() {
		_isCreatingParty = false;
	}

	/// <summary>
	/// The joining flag is cleared after every deletion, so a pending join runs at most once.
	/// </summary>
	private void OnPartyDeleted() {
		//If we're leaving as a result of joining another party, join this one
		if (_isJoining) _partyView.OnJoinButton();
		//Otherwise if we're leaving as a result of disbanding, reset the UI
		else if (_matchStarting.isLeaving) {
			_matchStarting.isLeaving = false;
		}

		_isJoining = false;
	}

	public BattleStage GetActiveStage() {
		return _objectiveHandler.activeStage;
	}
	#endregion
}
