/*
 * Turns ClanManager.clanList into ClanListItem rows and shows them in an EnhancedScroller, acting
 * as its delegate with a fixed 80-unit cell height. Rows are rebuilt whenever the list is enabled
 * and whenever Update sees ClanManager.updateRequired, which it then clears. Cells report clicks
 * back here, and they are forwarded to parentView.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;

[Serializable]
public class ClanListItem {
	public int id;
	public int rank;
	public string clan;
	public int medals;
	public int memberCurrent;
	public int memberMax;

	public ClanListItem(int id, int rankInput, string clanInput, int medalsInput, 
		int memberCurrentInput, int memberMaxInput) {
		this.id = id;
		rank = rankInput;
		clan = clanInput;
		medals = medalsInput;
		memberCurrent = memberCurrentInput;
		memberMax = memberMaxInput;
	}
		
}

public class SocialClanList : MonoBehaviour, IEnhancedScrollerDelegate {

	[SerializeField] 
	private SocialClanListCellView _clanMemberPrefab;

	[SerializeField] 
	private EnhancedScroller _scroller;
	
	private List<ClanListItem> _clanData = new List<ClanListItem>();
	
	public SocialClanLeaderboard parentView;
	
	/// <summary>
	/// An empty clanList yields an empty scroller, and a null one throws on clans.Length.
	/// </summary>
	public void ReloadClans() {
		Clan[] clans = ClanManager.Instance.clanList;
		List<ClanListItem> items = new List<ClanListItem>();
		
		for (int i = 0; i < clans.Length; i++) {
			ClanListItem item = new ClanListItem(clans[i].description.id, clans[i].description.rank, clans[i].description.name, 
			clans[i].description.medals, clans[i].description.members, clans[i].description.maxMembers);
			
			items.Add(item);
		}
		
		this.SetData(items.ToArray());
	}
	
	private void OnEnable() {
		this.ReloadClans();
	}
	
	private void OnDisable() {

	}

	private void Start () {
		_scroller.Delegate = this;
		ReloadData();
	}

	private void Update () {
		// The rows are rebuilt before the flag is cleared, so a rebuild that throws leaves the
		// flag set.
		if ( ClanManager.Instance.updateRequired ) {
			this.ReloadClans();
			ClanManager.Instance.updateRequired = false;
		}
	}

	private void ReloadData() {
		_scroller.ReloadData();
	}

	/// <summary>
	/// Replaces the whole row set and then makes the scroller re-query the count and the cells.
	/// </summary>
	public void SetData(ClanListItem[] clans) {
		_clanData.Clear();
		_clanData.AddRange(clans);

		ReloadData();
	}

	public void OnClanListItemButton(int id) {
		parentView.OnClanListItemButton(id);
	}
	
	public int GetNumberOfCells(EnhancedScroller scroller) {
		return _clanData.Count;
	}
	
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
		return 80.0f;
	}
	
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {

		SocialClanListCellView clanCellView = scroller.GetCellView(_clanMemberPrefab) as SocialClanListCellView;
		// Passes the item's own server rank, not the row position. Even indices (0, 2, 4, and so
		// on) get the tinted background.
		clanCellView.SetData(_clanData[dataIndex].rank, _clanData[dataIndex], (dataIndex % 2 == 0));
		var temp = clanCellView.transform.position;
        clanCellView.transform.position = new Vector3(temp.x, temp.y, 0);

		clanCellView.parentView = this;

		// The coroutine waits one frame, then resets scale to one and z to 0 and activates the
		// cell after the scroller has placed it.
		StartCoroutine(CoRtnSetItem(clanCellView));
		return clanCellView;
	}
	
	private IEnumerator CoRtnSetItem(SocialClanListCellView cellview)
    {
        yield return 0;
		
        var temp = cellview.transform.localPosition;
		cellview.rectTransform().localScale = Vector3.one;
        cellview.transform.localPosition = new Vector3(temp.x, temp.y, 0);
		cellview.gameObject.SetActive(true);
    }
}
