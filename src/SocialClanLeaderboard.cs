/*
 * Drives the social leaderboard with three tabs: clans, players and friends. Each tab loader
 * highlights its tab with ActiveSprite, relabels the four column headers, sets
 * ClanManager.currentMode and asks ClanManager for that mode's data. SocialClanList draws the rows
 * from ClanManager.clanList. Two clan buttons are shown according to whether the player has a
 * clan, and they are re-evaluated whenever ClanManager.buttonUpdateRequired is raised. Picking a
 * row in clan mode hands that clan to the description screen and hides this one.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using HTTP;
using GameUI;
public class SocialClanLeaderboard : MonoBehaviour {
	[SerializeField]
	private InputField _searchInput;
	
	[SerializeField]
	private Button _searchButton;
	
	[SerializeField]
	private SocialClanList _clanList;
	
	[SerializeField]
	private SocialClanDescription _descriptionScreen;
	
    /// <summary>
    /// Entry 0 is shown when the player has a clan and entry 1 when not; both are hidden on the
    /// players and friends tabs.
    /// </summary>
    [SerializeField] 
    private Transform[] _clanButtons;
	
	[SerializeField]
	private Button _clansButton;

	[SerializeField]
	private Button _playersButton;

	[SerializeField]
	private Button _friendsButton;
	
	[SerializeField]
	private GameObject _firstText;
	
	/// <summary>
	/// These header Text references are looked up in OnEnable. Any tab loader that runs before
	/// OnEnable would write through null references.
	/// </summary>
	private Text _firstTxt;
	private Text _secondTxt;
	private Text _thirdTxt;
	private Text _fourthTxt;
	
	[SerializeField]
	private GameObject _secondText;
	
	[SerializeField]
	private GameObject _thirdText;
	
	[SerializeField]
	private GameObject _fourthText;
	
	public Sprite NotActiveSprite;
	public Sprite ActiveSprite;
	
	[SerializeField]
    private CreateEditClanDialog _createClanDialog;
	
	[SerializeField]
	private JoinClanDialog _joinClanDialog;
	
	public bool _forTest = true;
	
	/// <summary>
	/// Runs every time the screen is shown, resetting the header cache, the clan buttons and the
	/// tab sprites. Clan data is requested only once a user id is set.
	/// </summary>
	private void OnEnable() {
		_firstTxt = _firstText.GetComponentInChildren<Text>();
		_secondTxt = _secondText.GetComponentInChildren<Text>();
		_thirdTxt = _thirdText.GetComponentInChildren<Text>();
		_fourthTxt = _fourthText.GetComponentInChildren<Text>();
		
		if ( ClanManager.Instance.playerClan != null ) {
			_clanButtons[0].gameObject.SetActive(true);
			_clanButtons[1].gameObject.SetActive(false);
		} else {
			_clanButtons[0].gameObject.SetActive(false);
			_clanButtons[1].gameObject.SetActive(true);
		}
		
		// The clans tab is marked active even when CurrentUUID is null and no data is requested.
		_clansButton.image.overrideSprite = ActiveSprite;
		_friendsButton.image.overrideSprite = NotActiveSprite;
		_playersButton.image.overrideSprite = NotActiveSprite;
		
		if ( EraDB.GameDatabase.CurrentUUID != null ) {
			LoadClanStats();
		}
	}

	/// <summary>
	/// Empties clanList and raises updateRequired, so the list clears at once instead of showing
	/// clan rows under player headers. The fourth column has no header in this mode.
	/// </summary>
	public void LoadPlayerStats() {
		_clansButton.image.overrideSprite = NotActiveSprite;
		_friendsButton.image.overrideSprite = NotActiveSprite;
		_playersButton.image.overrideSprite = ActiveSprite;
		
		_firstTxt.text = "Rank";
		_secondTxt.text = "Name";
		_thirdTxt.text = "Monthly Medals";
		_fourthTxt.text = string.Empty;
		
		ClanManager.Instance.clanList = new Clan[0];
		ClanManager.Instance.updateRequired = true;
		ClanManager.Instance.currentMode = ClanManager.SocialMode.Players;
		ClanManager.Instance.RequestPlayerData();
		
		_clanButtons[0].gameObject.SetActive(false);
		_clanButtons[1].gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Unlike the other two loaders, this one neither clears clanList nor raises updateRequired
	/// itself.
	/// </summary>
	public void LoadClanStats() {
		_clansButton.image.overrideSprite = ActiveSprite;
		_friendsButton.image.overrideSprite = NotActiveSprite;
		_playersButton.image.overrideSprite = NotActiveSprite;
		
		ClanManager.Instance.currentMode = ClanManager.SocialMode.Clan;
		ClanManager.Instance.RequestClanData();
		
		_firstTxt.text = "Rank";
		_secondTxt.text = "Clan";
		_thirdTxt.text = "Monthly Medals";
		_fourthTxt.text = "Members";
		
		if ( ClanManager.Instance.playerClan != null ) {
			_clanButtons[0].gameObject.SetActive(true);
			_clanButtons[1].gameObject.SetActive(false);
		} else {
			_clanButtons[0].gameObject.SetActive(false);
			_clanButtons[1].gameObject.SetActive(true);
		}
	}

	public void LoadFriendStats() {
		_clansButton.image.overrideSprite = NotActiveSprite;
		_friendsButton.image.overrideSprite = ActiveSprite;
		_playersButton.image.overrideSprite = NotActiveSprite;
		
		_firstTxt.text = "Rank";
		_secondTxt.text = "Name";
		_thirdTxt.text = "Monthly Medals";
		_fourthTxt.text = string.Empty;
		
		ClanManager.Instance.clanList = new Clan[0];
		ClanManager.Instance.updateRequired = true;
		ClanManager.Instance.currentMode = ClanManager.SocialMode.Friends;
		ClanManager.Instance.RequestFriendData();
		
		_clanButtons[0].gameObject.SetActive(false);
		_clanButtons[1].gameObject.SetActive(false);
	}
	
	private void ReloadButtons() {
		if ( ClanManager.Instance.playerClan != null ) {
			_clanButtons[0].gameObject.SetActive(true);
			_clanButtons[1].gameObject.SetActive(false);
		} else {
			_clanButtons[0].gameObject.SetActive(false);
			_clanButtons[1].gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Runs once after the first OnEnable. It wires the list's parentView so that row clicks reach
	/// OnClanListItemButton.
	/// </summary>
	private void Start () {
		LoadClanStats();
		
		ReloadButtons();
		
		_clanList.parentView = this;
	}

	private void Update () {
		// The flag is cleared before the refresh, so each raise causes exactly one ReloadButtons.
		if ( ClanManager.Instance.buttonUpdateRequired ) {
			ClanManager.Instance.buttonUpdateRequired = false;
			ReloadButtons();
		}
	}
	
	public void OnSearchButton() {
		ClanManager.Instance.FindTopData(_searchInput.text);
	}
	
	/// <summary>
	/// Rows open details only in clan mode. The player's own clan comes from playerClan, and any
	/// other id from FindClan. SetData runs before descType so the setter sees the new clan. For
	/// example, with playerClanId 7, clicking row id 7 gives MY_CLAN and id 12 gives OTHER_CLAN.
	/// </summary>
	public void OnClanListItemButton(int id) {
		if ( ClanManager.Instance.currentMode != ClanManager.SocialMode.Clan )
			return;
		
		Clan clan = (id == ClanManager.Instance.playerClanId) ? ClanManager.Instance.playerClan : ClanManager.Instance.FindClan(id);
		
		_descriptionScreen.gameObject.SetActive(true);
		_descriptionScreen.SetData(clan);
		_descriptionScreen.descType = (id == ClanManager.Instance.playerClanId) ? ClanDescriptionType.MY_CLAN : ClanDescriptionType.OTHER_CLAN;
		
		this.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Here descType is set before SetData, which works because the MY_CLAN branch of the setter
	/// never reads the clan. Nothing happens when the player has no clan.
	/// </summary>
	public void OnViewMyClanButton() {
		if ( ClanManager.Instance.playerClan != null ) {
			_descriptionScreen.gameObject.SetActive(true);
			_descriptionScreen.descType = ClanDescriptionType.MY_CLAN;
			_descriptionScreen.SetData(ClanManager.Instance.playerClan);
			
			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Activates the dialog first, then sets its mode to CREATE.
	/// </summary>
	public void OnCreateButton() {
        _createClanDialog.gameObject.SetActive(true);
		_createClanDialog.mode = CreateEditMode.CREATE;
	}
	
	public void OnJoinButton() {
		_joinClanDialog.gameObject.SetActive(true);
	}
}
