/*
 * Switches between the clan leaderboard and clan description screens, keeping exactly one of them
 * active. Setting sectionType performs the switch, and Start opens on the leaderboard. The two
 * getters expose the screens to other code.
 */
using UnityEngine;

public enum ClanSectionType {
	LEADERBOARD = 0,
	DESCRIPTION
}

public class SocialClanSection : MonoBehaviour {
	[SerializeField]
	private SocialClanDescription _clanDescription;
	
	[SerializeField]
	private SocialClanLeaderboard _clanLeaderboard;
	
	private ClanSectionType _sectionType = ClanSectionType.LEADERBOARD;
	
	public ClanSectionType sectionType {
		get {
			return _sectionType;
		}
		
		set {
			_sectionType = value;
			
			// Any value other than LEADERBOARD, currently only DESCRIPTION, shows the description
			// screen.
			if (_sectionType == ClanSectionType.LEADERBOARD) {
				_clanDescription.gameObject.SetActive(false);
				_clanLeaderboard.gameObject.SetActive(true);
			} else {
				_clanDescription.gameObject.SetActive(true);
				_clanLeaderboard.gameObject.SetActive(false);
			}
		}
	}
	
	public SocialClanDescription clanDescription {
		get {
			return _clanDescription;
		}
	}
	
	public SocialClanLeaderboard clanLeaderboard {
		get {
			return _clanLeaderboard;
		}
	}
	
	private void Awake() {

	}
	
	private void Start () {
		sectionType = ClanSectionType.LEADERBOARD;
	}

	private void Update () {

	}
}
