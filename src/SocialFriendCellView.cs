using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the friends tab: the friend's name; a tap opens the friend's popup at the row's height.
/// </summary>
public class SocialFriendCellView : EnhancedScrollerCellView
{
    [SerializeField]
    private Text _nameText;

    private SocialFriendsSection _parentView;
    private User _friend;

    public void SetData(User friend, SocialFriendsSection parentView)
    {
        _friend = friend;
        _parentView = parentView;
        _nameText.text = friend.name;
    }

    public void OnButton()
    {
        _parentView.OnFriendButton(_friend, transform.position);
    }
}
