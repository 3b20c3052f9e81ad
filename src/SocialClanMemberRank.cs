/*
 * Shows a clan's members in an EnhancedScroller, numbering rows by position, and owns the popup
 * opened from a row. SetData replaces the list and scrolls back to the top. Cells get a fixed
 * 80-unit height, alternating tint, and a layout reset one frame later. isOwner is copied into the
 * popup each time it opens.
 */
using UnityEngine;
using System.Collections;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine.UI;

public class SocialClanMemberRank : MonoBehaviour, IEnhancedScrollerDelegate {

	[SerializeField] 
	private SocialClanMemberCellView _clanMemberPrefab;
	
	[SerializeField] 
	private EnhancedScroller _scroller;
	
	[SerializeField]
	private ClanMemberPopup _memberPopup;
	
	public bool isOwner = false;

	private List<ClanMemberRankItem> _clanMemberData = new List<ClanMemberRankItem>();

	private void Start () {
		_scroller.Delegate = this;
		ReloadData();
	}

	private void Update () {
	}

	private void ReloadData() {
		_scroller.ReloadData();
		// Every reload jumps immediately to index 0, so a freshly loaded member list always starts
		// at the top.
		_scroller.JumpToDataIndex(0, 0, 0, true, EnhancedScroller.TweenType.immediate, 0.1f);
	}

	public void SetData(ClanMemberRankItem[] memberData) {
		_clanMemberData.Clear();
		// Into a cleared list this matches AddRange, and a null array throws.
		_clanMemberData.InsertRange(0, memberData);

		ReloadData();
	}
	
	public void ShowMemberDialog(ClanMemberRankItem clanMember, Vector2 pos) {
		// The popup keeps this list's x and z and takes only its height from the clicked row.
		_memberPopup.transform.position = new Vector3(transform.position.x, pos.y, transform.position.z);
		_memberPopup.gameObject.SetActive(true);
		_memberPopup.transform.localScale = Vector3.one;
		_memberPopup.member = clanMember;
		_memberPopup.isClanOwner = isOwner;
	}
	
	public int GetNumberOfCells(EnhancedScroller scroller) {
		return _clanMemberData.Count;
	}
	
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
		return 80.0f;
	}
	
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {

		SocialClanMemberCellView clanMemberCellView = scroller.GetCellView(_clanMemberPrefab) as SocialClanMemberCellView;
		// dataIndex + 1 makes the first row show rank 1. Even rows are tinted.
		clanMemberCellView.SetData(dataIndex + 1, _clanMemberData[dataIndex], (dataIndex % 2 == 0));
		var temp = clanMemberCellView.transform.position;
        clanMemberCellView.transform.position = new Vector3(temp.x, temp.y, 0);

		clanMemberCellView.parentView = this;

		StartCoroutine(CoRtnSetItem(clanMemberCellView));
		return clanMemberCellView;
	}
	
	private IEnumerator CoRtnSetItem(SocialClanMemberCellView cellview)
    {
        yield return 0;
		
        var temp = cellview.transform.localPosition;
		cellview.rectTransform().localScale = Vector3.one;
        cellview.transform.localPosition = new Vector3(temp.x, temp.y, 0);
		cellview.gameObject.SetActive(true);
    }
}
