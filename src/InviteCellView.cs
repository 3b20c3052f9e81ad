/*
 * A scroller cell for one user in the party invite list. SetData draws the name with online status
 * and the selection look, and a click asks the parent InvitePartyMember to select or unselect that
 * user. The selection flag lives on the shared User object, so the cell and its parent read the
 * same state.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class InviteCellView : EnhancedScrollerCellView
{
    /// <summary>
    /// When selected, the name's left edge moves right by this much, leaving room for the selected
    /// icon; unselected resets it to 0.
    /// </summary>
    private const float nameXOffset = 70;

    public InvitePartyMember parentView;
    public User data;

    public Image selectedIcon;
    public Text charNameText;

    public Vector2 startPosition = Vector2.zero;

    private static Color friendSelectedColor = new Color(248f / 255, 208f / 255, 102f / 255);
    private static Color friendNotSelectedColor = Color.white;

    void Awake()
    {
        if (startPosition == Vector2.zero)
        {
        }      
    }

    public void SetData(User memberData, bool isSelected)
    {
        data = memberData;

        // Example: "Ann" online gives "Ann (online)", offline gives "Ann(offline)", because only
        // the online suffix has a leading space.
        charNameText.text = data.name + (data.online ? " (online)" : "(offline)");
        data.isSelected = isSelected;

        if (isSelected)
        {
            selectedIcon.gameObject.SetActive(true);
            charNameText.color = friendSelectedColor;
            charNameText.rectTransform.offsetMin = new Vector2(nameXOffset  , charNameText.rectTransform.offsetMin.y);
        }
        else
        {
            selectedIcon.gameObject.SetActive(false);
            charNameText.color = friendNotSelectedColor;
            charNameText.rectTransform.offsetMin = new Vector2(0, charNameText.rectTransform.offsetMin.y);
        }
    }

    /// <summary>
    /// Chooses by data.isSelected, which the last SetData wrote, so the cell must have been given
    /// data before it is clicked.
    /// </summary>
    public void OnCick()
    {
        if (data.isSelected)
        {
            parentView.Unselect(data);
        }
        else
        {
            parentView.Select(data);
        }
    }
}
