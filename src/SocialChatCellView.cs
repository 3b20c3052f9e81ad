/*
 * Shows one chat line with its sender and text, picks one of two backgrounds from the tint flag,
 * and forwards a name-button press to the owning chat section along with a screen position for the
 * popup.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class SocialChatCellView : EnhancedScrollerCellView
{
    [SerializeField]
    private Image _bg;
    [SerializeField]
    private Image _bgTint;
    [SerializeField]
    private Text _nameText;
    [SerializeField]
    private Button _nameButton;
    [SerializeField]
    private Text _messageText;

    public SocialChatSection parentView;

    private ChatMessage _msg;
    private bool _isTinted;

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void SetData(ChatMessage message, bool isTinted)
    {
        _msg = message;
        _nameText.text = message.sender;
        _messageText.text = message.message;
        // Exactly one of the two backgrounds is active at a time.
        _bg.gameObject.SetActive(!isTinted);
        _bgTint.gameObject.SetActive(isTinted);
    }

    public void OnButton()
    {
        // The popup is anchored at the cell's x and 10 units below the sender name.
        Vector2 pos = new Vector2(transform.position.x, _nameText.transform.position.y - 10);
        parentView.OnChatMessageButton(_msg, pos);
    }
}
