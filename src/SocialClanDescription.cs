/*
 * Shows one clan's detail screen: a member ranking fetched from the server, a clan info panel, and
 * four action buttons whose visibility depends on whether the clan is the player's own. SetData
 * and RequestJoin store the clan and start an asynchronous GET of the member list, which fills
 * _memberRank when it returns. They also hand the clan description to _clanData straight away. The
 * join, request and leave handlers post to the server behind a load screen that each reply branch
 * turns off, and on success they update shared ClanManager state and switch descType.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using HTTP;
using SimpleJSON;
using Newtonsoft.Json;
using GameUI;

public class SocialClanDescription : MonoBehaviour {
	/// <summary>
	/// Shortcut to the shared EraDB instance that every GET and POST in this class goes through.
	/// </summary>
	static EraDB GameDatabase { get { return EraDB.GameDatabase; } }
	/// <summary>
	/// Clan last passed to SetData or RequestJoin, and null until one of them runs. The descType
	/// setter reads it to choose between buttons 2 and 3, and ReloadMembers and OnInfoButton read
	/// it too.
	/// </summary>
	private Clan _currentClan;
	
	[SerializeField]
	private SocialClanData _clanData;
	
	[SerializeField]
	private SocialClanMemberRank _memberRank;
	
	[SerializeField]
	private Transform[] _clanButtons;
	
	[SerializeField]
	private SocialClanLeaderboard _clanLeaderboard;
	
	[SerializeField]
	private CreateEditClanDialog _editClanDialog;
	
	private ClanDescriptionType _descType = ClanDescriptionType.MY_CLAN;
	public ClanDescriptionType descType {
		get {
			return this._descType;
		}
		
		// A value that is neither MY_CLAN nor OTHER_CLAN only stores the field and leaves every
		// button as it was.
		set {
			this._descType = value;
			
			if (value == ClanDescriptionType.MY_CLAN) {
				_clanButtons[0].gameObject.SetActive(true);
				_clanButtons[1].gameObject.SetActive(false);
				_clanButtons[2].gameObject.SetActive(false);
				_clanButtons[3].gameObject.SetActive(false);
			} else if (value == ClanDescriptionType.OTHER_CLAN) {
				_clanButtons[0].gameObject.SetActive(false);
				_clanButtons[1].gameObject.SetActive(true);
				
				// A null clan takes the else branch, so button 3 is the one shown. Set the clan
				// before setting OTHER_CLAN, or the public/private choice is made for the previous
				// clan.
				if ( _currentClan != null && _currentClan.description.IsPublic() ) {
					_clanButtons[2].gameObject.SetActive(true);
					_clanButtons[3].gameObject.SetActive(false);
				} else {
					_clanButtons[2].gameObject.SetActive(false);
					_clanButtons[3].gameObject.SetActive(true);
				}
			}
		}
	}
	
	private void Awake() {
		// Puts the buttons into the MY_CLAN state before any clan is known. That branch never
		// reads _currentClan, so the null clan is harmless here.
		descType = ClanDescriptionType.MY_CLAN;
	}
	
	private void Start() {

	}
	
	private void Update() {

	}
	
	/// <summary>
	/// The member fetch is asynchronous, but _clanData is filled right away. A reply with an
	/// exception or a message other than OK leaves the previous member list on screen. A null clan
	/// throws on clan.description before any request is sent.
	/// </summary>
	public void SetData(Clan clan) {
		_currentClan = clan;
		string url = "https://api.game.example/clans/" + clan.description.id + "/members";
		
        GameDatabase.Get(url, delegate(HTTP.Request resp) {
            if(resp.exception == null && resp.response.message == "OK") {
				string text = resp.response.Text;
				// The body must be a JSON array of ClanMemberRankItem, and a body that fails to
				// parse throws inside the callback.
				ClanMemberRankItem[] members = JsonConvert.DeserializeObject<ClanMemberRankItem[]>(text);
				_memberRank.SetData(members);
            }
        }, false);
		
		_clanData.parent = this;
		_clanData.SetData(_currentClan.description);
	}
	
	/// <summary>
	/// Runs the same steps as SetData and sends no join request of its own.
	/// </summary>
	public void RequestJoin(Clan clan) {
		_currentClan = clan;
		string url = "https://api.game.example/clans/" + clan.description.id + "/members";
		
        GameDatabase.Get(url, delegate(HTTP.Request resp) {
            if(resp.exception == null && resp.response.message == "OK") {
				string text = resp.response.Text;
				ClanMemberRankItem[] members = JsonConvert.DeserializeObject<ClanMemberRankItem[]>(text);
				_memberRank.SetData(members);
            }
        }, false);
		
		_clanData.parent = this;
		_clanData.SetData(_currentClan.description);
	}
	
	/// <summary>
	/// Hides this screen and reactivates the leaderboard, whose OnEnable then resets its buttons
	/// and tabs.
	/// </summary>
	public void OnBackButton() {
		this.gameObject.SetActive(false);
		_clanLeaderboard.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Takes the id from _clanData.data rather than _currentClan, so _clanData.SetData must have
	/// run first. It then hands _currentClan's description to the panel again.
	/// </summary>
	private void ReloadMembers() {
		string url = "https://api.game.example/clans/" + _clanData.data.id + "/members";
		
        GameDatabase.Get(url, delegate(HTTP.Request resp) {
            if(resp.exception == null && resp.response.message == "OK") {
				string text = resp.response.Text;
				ClanMemberRankItem[] members = JsonConvert.DeserializeObject<ClanMemberRankItem[]>(text);
				_memberRank.SetData(members);
            }
        }, false);
		
		_clanData.parent = this;
		_clanData.SetData(_currentClan.description);
	}
	
	/// <summary>
	/// Posts a join request for the clan shown in _clanData. On OK it records that clan as the
	/// player's in ClanManager and asks the database for the player's clan. It also raises the
	/// flags that the leaderboard (buttonUpdateRequired) and the clan list (updateRequired) poll in
	/// Update. Finally it switches to MY_CLAN and refetches the members.
	/// </summary>
	public void OnJoinButton() {
 		LoadScreen.Instance.On("Requesting to join clan...");
		string json = JsonConvert.SerializeObject(new ClanRequestJoinRequest(_clanData.data.id));
		string url = "https://api.game.example/clans/requestinvite";
		
        GameDatabase.Post(url, json, delegate(HTTP.Request hResp) {
            if(hResp.exception == null) {
				if (hResp.response.message == "OK") {
					string message = "Request clan join..." + hResp.response.Text;
					LoadScreen.Instance.Off();
					ClanManager.Instance.playerClanId = _clanData.data.id;
					GameDatabase.GetClan();
					ClanManager.Instance.buttonUpdateRequired = true;
					ClanManager.Instance.updateRequired = true;
					descType = ClanDescriptionType.MY_CLAN;
					ReloadMembers();
				} else {
					// A non-OK reply is read as an ErrorResponse body once the load screen is off;
					// a body of another shape throws inside the callback.
					LoadScreen.Instance.Off();
					ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
					string message = "Request failed! " + error.errorMessage;
					UINotification.Add(message, Color.red);
				}
            }
			else {
				string message = "Request join clan failed..." + hResp.exception.Message;
				UINotification.Add(message, Color.red);
				LoadScreen.Instance.Off();
			}
        }, false, false);
	}
	
	/// <summary>
	/// Posts to the same endpoint as OnJoinButton. An OK reply counts as joined only when its text
	/// contains the marker checked below. Otherwise nothing changes and no notice is shown. This
	/// handler does not touch playerClanId or the ClanManager flags.
	/// </summary>
	public void OnRequestButton() {
 		LoadScreen.Instance.On("Requesting to join clan...");
		string json = JsonConvert.SerializeObject(new ClanRequestJoinRequest(_clanData.data.id));
		string url = "https://api.game.example/clans/requestinvite";
		
        GameDatabase.Post(url, json, delegate(HTTP.Request hResp) {
            if(hResp.exception == null) {
				if (hResp.response.message == "OK") {
					string message = "Request clan join..." + hResp.response.Text;
					LoadScreen.Instance.Off();
					// A plain substring test on the raw body; the reply is not parsed as JSON.
					if ( hResp.response.Text.Contains("joined_succesfully") ) {
						UINotification.Add("Joined clam succesfully", Color.green);
						GameDatabase.GetClan();
						descType = ClanDescriptionType.MY_CLAN;
					}
				} else {
					LoadScreen.Instance.Off();
					ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
					string message = "Request failed! " + error.errorMessage;
					UINotification.Add(message, Color.red);
				}
            }
			else {
				string message = "Request join clan failed..." + hResp.exception.Message;
				UINotification.Add(message, Color.red);
				LoadScreen.Instance.Off();
			}
        }, false, false);
	}
	
	/// <summary>
	/// Posts an empty JSON object. On OK it clears the player's clan in ClanManager, where -1 is
	/// the no-clan id compared against in the leaderboard. It then reloads the members of the clan
	/// still on screen and shows the OTHER_CLAN buttons.
	/// </summary>
	public void OnLeaveButton() {
 		LoadScreen.Instance.On("Leaving clan...");
		string json = "{}";
		string url = "https://api.game.example/clans/leave";
		
        GameDatabase.Post(url, json, delegate(HTTP.Request hResp) {
            if(hResp.exception == null) {
				if (hResp.response.message == "OK") {
					string message = "Leave clan successful..." + hResp.response.Text;
					LoadScreen.Instance.Off();
					ClanManager.Instance.playerClan = null;
					ClanManager.Instance.playerClanId = -1;
					ReloadMembers();
					descType = ClanDescriptionType.OTHER_CLAN;
                } else {
					LoadScreen.Instance.Off();
					ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(hResp.response.Text);
					string message = "Leave clan failed! " + error.errorMessage;
					UINotification.Add(message, Color.red);
				}
            }
			else {
				string message = "Leave clan failed..." + hResp.exception.Message;
				UINotification.Add(message, Color.red);
				LoadScreen.Instance.Off();
			}
        }, false, false);
	}
	
	public void OnInviteButton() {
	
	}
	
	/// <summary>
	/// Opens the edit dialog in EDIT mode, then hands it this screen and the current clan.
	/// </summary>
	public void OnInfoButton() {
        _editClanDialog.gameObject.SetActive(true);
		_editClanDialog.mode = CreateEditMode.EDIT;
		_editClanDialog.SetData(this, _currentClan);
	}
}
