using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup for incoming messages, shown one at a time: Add queues a message, the message controller
/// of its type fills the popup and answers its buttons, and Dismiss hides it so the next one shows.
/// </summary>
public class SocialPopupNotification : MonoBehaviour
{
    public Button leftButton;
    public Button rightButton;
    public Image messageTypeIcon;
    public Text subjectText;
    [SerializeField]
    private GameObject _popup;

    private static SocialPopupNotification _instance;
    /// <summary>
    /// Static, so messages added while no popup exists wait for one.
    /// </summary>
    private static Queue<Message> _queue = new Queue<Message>();
    private Message _shown;
    private BaseMessageController _controller;

    public static void Add(Message msg)
    {
        _queue.Enqueue(msg);
    }

    void Awake()
    {
        if (_instance == null) _instance = this;
        leftButton.onClick.AddListener(() => _controller.OnNotificationLeftButton(_shown, this));
        rightButton.onClick.AddListener(() => _controller.OnNotificationRightButton(_shown, this));
        _popup.SetActive(false);
    }

    void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }

    void Update()
    {
        if (_instance != this || _shown != null || _queue.Count == 0) return;
        Message msg = _queue.Dequeue();
        _controller = BaseMessageController.GetMessageController(msg.type);
        if (_controller == null) return;
        _popup.SetActive(true);
        _controller.SetMessageNotification(msg, this);
        _shown = msg;
    }

    public void Dismiss()
    {
        _shown = null;
        _popup.SetActive(false);
    }
}
