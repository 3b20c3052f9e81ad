/*
 * Fills one clan member row and, when it is clicked, asks the owning rank list to open the member
 * popup just below this row.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class SocialClanMemberCellView : EnhancedScrollerCellView {
	[SerializeField]
	private ClanMemberRankItem _clanMember;
	
	private bool _isTinted = false;

	[SerializeField] 
    private Image _chatTint; 

	[SerializeField] 
    private Text _rankText; 
	
    [SerializeField] 
    private Text _usernameText; 

    [SerializeField] 
    private Text _medalsText;
	
	[SerializeField] 
    private Text _globalRankText;
	
	public SocialClanMemberRank parentView;
	
	private void Start () {	
	}
	
	private void Update () {
	}
	
	/// <summary>
	/// rank is the row position supplied by the list, starting at 1; the member's global rank is
	/// shown in its own column. The chat tint shows only on tinted rows.
	/// </summary>
	public void SetData(int rank, ClanMemberRankItem memberData, bool isTinted) {
		_clanMember = memberData;
		_clanMember.id = memberData.id;
		_rankText.text = rank.ToString();
		_usernameText.text = memberData.name;
		_medalsText.text = EraDB.GameDatabase.FormatToK(memberData.medals);
		_globalRankText.text = memberData.globalRank.ToString();
        _chatTint.gameObject.SetActive(isTinted);
	}
	
	public void OnButton() {
		// Aims 5 world units below the cell's position; ShowMemberDialog uses only the y value.
		Vector2 namePos = new Vector2(transform.position.x, transform.position.y - 5);
		parentView.ShowMemberDialog(_clanMember, namePos);
	}
}
