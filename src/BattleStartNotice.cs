/*
 * A countdown label shared by every live instance. A static list tracks instances from Awake to
 * OnDestroy, and SetSeconds pushes one value to all of them.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using GameUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleStartNotice : MonoBehaviour {
	#region FIELDS
	[SerializeField]
	Text _noticeText;

	private int _secondCount;
	private static List<BattleStartNotice> noticeList = new List<BattleStartNotice>();
	#endregion

	#region PROPERTIES
	/// <summary>
	/// A value of zero or less hides the notice. A value of 1337 shows the waiting text instead of
	/// a number and, being positive, keeps the notice visible.
	/// </summary>
	public int SecondCount {
		get { return _secondCount; }
		set {
			if (value == 1337) _noticeText.text = "Waiting for match fill";
			else _noticeText.text = value.ToString();

			if (value <= 0) this.gameObject.SetActive(false);
			else this.gameObject.SetActive(true);

			_secondCount = value;
		}
	}
	#endregion

	#region UNITY CALLBACKS
	void Awake() {
		noticeList.Add(this);

		// Starts hidden, because a value of zero deactivates the object.
		SecondCount = 0;
	}

	void Start() {
	}

	void Update() {
	}

	void OnDestroy() {
		noticeList.Remove(this);
	}
	#endregion

	#region METHODS
	public static void SetSeconds(int value) {
		for (int i = 0; i < noticeList.Count; i++)
			noticeList[i].SecondCount = value;
	}
	#endregion
}
