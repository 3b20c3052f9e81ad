/*
 * Fills one clan row from a ClanListItem, choosing the plain or tinted background, and sends the
 * clan id back to the owning list when clicked.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class SocialClanListCellView : EnhancedScrollerCellView {

	private ClanListItem _clanItem = null;
	private bool _isTinted = false;

	[SerializeField] 
    private Image _bg;

    [SerializeField] 
    private Image _bgTint;

	[SerializeField] 
    private Text _rankText;
	
    [SerializeField] 
    private Text _clanText;

    [SerializeField] 
    private Text _medalsText;
	
	[SerializeField] 
    private Text _memberRankText;
	
	public SocialClanList parentView;
	
	private void Start () {	
	}
	
	private void Update () {
	}
	
	public void SetData(int rank, ClanListItem clanData, bool isTinted) {
		_clanItem = clanData;
		// The item is the same object held in the list's data, so this write updates it there too.
		_clanItem.rank = rank;
		_rankText.text = rank.ToString();
		_clanText.text = clanData.clan;
		_medalsText.text = EraDB.GameDatabase.FormatToK(clanData.medals);
		
		// A member count of zero or less leaves the column blank instead of showing 0.
		if ( clanData.memberCurrent > 0 ) {
			_memberRankText.text = clanData.memberCurrent.ToString();
		} else {
			_memberRankText.text = string.Empty;
		}
		
        _bg.gameObject.SetActive(!isTinted);
        _bgTint.gameObject.SetActive(isTinted);
	}
	
	public void OnButton() {
		// parentView is assigned by SocialClanList.GetCellView each time a cell is handed out.
		parentView.OnClanListItemButton(_clanItem.id);
	}
}
