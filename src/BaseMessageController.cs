/*
 * Defines the per-type handler for social messages and a static registry that maps a message type
 * to its handler. Each subclass reports a MessageType and registers itself by calling base.Awake.
 * Callers then fetch the handler with GetMessageController and use it to size and fill inbox cells
 * and popups, and to react to their buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public abstract class BaseMessageController : MonoBehaviour
{
    [SerializeField]
    private Sprite _messageIcon;
    public abstract int MessageType { get; }
    
    [SerializeField]
    private List<GameObject> _ctrlGameObjects = new List<GameObject>();
    /// <summary>
    /// Being static, the table outlives scene loads; a reloaded scene's controller replaces a
    /// destroyed one.
    /// </summary>
    private static Dictionary<int, BaseMessageController> _messageControllers = new Dictionary<int, BaseMessageController>();

    protected virtual void Awake()
    {
        // Only the first live controller per type is kept; later ones with the same type stay
        // unregistered.
        if (!_messageControllers.ContainsKey(MessageType) || _messageControllers[MessageType] == null)
        {
            _messageControllers[MessageType] = this;
        }
    }

    public static BaseMessageController GetMessageController(int messageType)
    {
        BaseMessageController controller = null;
        try
        {
            // A missing type makes the indexer throw KeyNotFoundException. That exception is
            // logged and turned into a null result.
            controller = _messageControllers[messageType];
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message);
            return null;
        }
        return controller;
    }

    public Sprite MessageIcon
    {
        get
        {
            return _messageIcon;
        }
    }

    public GameObject[] ctrlGameObjects
    {
        get
        {
            // Returns a new array on each call, so callers cannot change the serialized list
            // through it.
            return _ctrlGameObjects.ToArray();
        }
    }

    public abstract float GetInboxCellSize();

    public abstract void SetInboxCellView(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection);
    public abstract void SetMessageNotification(Message msg, SocialPopupNotification notification);
    public abstract void OnInboxCellViewMainButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection);
    public abstract void OnInboxCellViewLeftButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection);
    public abstract void OnInboxCellViewRightButton(Message msg, SocialInboxCellView cellView, SocialInboxSection inboxSection);
    public abstract void OnNotificationLeftButton(Message msg, SocialPopupNotification notification);
    public abstract void OnNotificationRightButton(Message msg, SocialPopupNotification notification);

}
