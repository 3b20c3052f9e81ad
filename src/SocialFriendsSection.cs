using UnityEngine;

/// <summary>
/// The friends tab of the social screen; a friend's popup invites the friend through its party
/// invite dialog.
/// </summary>
public class SocialFriendsSection : MonoBehaviour
{
    public InvitePartyMember invitePartyDialog;
}
