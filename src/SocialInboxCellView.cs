/*
 * One inbox row whose contents and buttons are handled by the BaseMessageController picked by the
 * message's type. SetData stores the message and its section, formats the time, and then lets that
 * controller fill the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Inbox row for one message; the controller of the message's type fills it and answers its
/// buttons.
/// </summary>
public class SocialInboxCellView : EnhancedScrollerCellView
{
    public Text subjectText;
    public Text descriptionText;
    public Image messageTypeIcon;
    public Button mainButton;
    public Button leftButton;
    public Button rightButton;

    public Message data;
    public string messageTime;
    public SocialInboxSection parentView;

    void Awake()
    {
        // The lambdas look up the controller at click time from the current data, so a reused cell
        // follows its latest message.
        mainButton.onClick.AddListener(() => Controller().OnInboxCellViewMainButton(data, this, parentView));
        leftButton.onClick.AddListener(() => Controller().OnInboxCellViewLeftButton(data, this, parentView));
        rightButton.onClick.AddListener(() => Controller().OnInboxCellViewRightButton(data, this, parentView));
    }

    public void SetData(Message msg, SocialInboxSection inboxSection)
    {
        data = msg;
        parentView = inboxSection;
        // createdAt is in Unix milliseconds. It is shown in local time as the day, the short month
        // name and 24-hour time, in parentheses after a leading space.
        messageTime = " (" + DateTimeOffset.FromUnixTimeMilliseconds(msg.createdAt).ToLocalTime().ToString("dd MMM HH:mm") + ")";
        BaseMessageController controller = Controller();
        // A message type without a controller leaves the row as it was.
        if (controller != null) controller.SetInboxCellView(msg, this, inboxSection);
    }

    BaseMessageController Controller()
    {
        return BaseMessageController.GetMessageController(data.type);
    }
}
