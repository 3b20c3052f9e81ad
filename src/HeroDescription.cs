/*
 * Fills the hero card with the account name, the level and class name, the class head icon and a
 * clan line. It keeps the level line current by listening to HeroData level-up events from Start
 * to OnDestroy.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HeroDescription : MonoBehaviour {
	#region FIELDS
	[SerializeField]
	private Text _nameText;
	[SerializeField]
	private Text _levelCharText;
	[SerializeField]
	private Text _clanText;
	[SerializeField]
	Image[] _iconHeads = new Image[3];
	#endregion

	#region UNITY CALLBACKS
	void Start() {
		HeroData.OnLevelUp += OnLevelUp;
	}

	void OnDestroy() {
		HeroData.OnLevelUp -= OnLevelUp;
	}
	#endregion

	#region METHODS
	public void SetData() {
		var charData = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId);
		_nameText.text = EraDB.GameDatabase.CurrentUserName;
		_levelCharText.text = "Level " + HeroData.Instance.level.ToString() + " " + charData.className;
		// Only the icon whose index equals the class id is shown. Null slots are skipped, and a
		// class id outside the array leaves every icon hidden.
		for (int i = 0; i < _iconHeads.Length; i++) {
			if (_iconHeads[i] == null) continue;
			if (i == charData.classID) _iconHeads[i].gameObject.SetActive(true);
			else _iconHeads[i].gameObject.SetActive(false);
		}
		// With no clan, the card says so; otherwise the wording depends on whether the clan owner
		// id matches the current user id.
		if (ClanManager.Instance.playerClan == null)
			_clanText.text = "Not bound to any clan!";
		else
			_clanText.text = ClanManager.Instance.playerClan.description.ownerId == EraDB.GameDatabase.CurrentUserID ? 
				"Mighty owner of " + ClanManager.Instance.playerClan.description.name :
				"Member of " + ClanManager.Instance.playerClan.description.name;
	}

	/// <summary>
	/// Uses the level passed by the event instead of reading it from hero data.
	/// </summary>
	public void OnLevelUp(int newLevel) {
		var charData = DatabaseContainer.Instance.ClassDB.GetClass(HeroData.Instance.classId);
		_levelCharText.text = "Level " + newLevel + " " + charData.className;
	}
	#endregion
}
