using UnityEngine;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// The friends tab of the social screen: one row per friend (EraDB.friends), listed when the tab opens; a row opens the
/// friend's popup, which invites the friend through its party invite dialog or the clan invite screen.
/// </summary>
public class SocialFriendsSection : MonoBehaviour, IEnhancedScrollerDelegate
{
    public InvitePartyMember invitePartyDialog;

    [SerializeField]
    private EnhancedScroller _scroller;
    [SerializeField]
    private SocialFriendCellView _cellPrefab;
    [SerializeField]
    private SocialFriendMessagePopup _popup;

    void Awake()
    {
        _scroller.Delegate = this;
    }

    void OnEnable()
    {
        _scroller.ReloadData();
    }

    public void OnFriendButton(User friend, Vector2 pos)
    {
        _popup.ShowAt(friend, pos);
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return EraDB.friends.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 70f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        SocialFriendCellView cellView = scroller.GetCellView(_cellPrefab) as SocialFriendCellView;
        cellView.SetData(EraDB.friends[dataIndex], this);
        return cellView;
    }
}
