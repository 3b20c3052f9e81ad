using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// The inbox of the social screen: one row per received message, each drawn and answered by the
/// message controller of its type.
/// </summary>
public class SocialInboxSection : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// The received messages, oldest first; the realtime gateway adds to it.
    /// </summary>
    public static List<Message> messages = new List<Message>();

    [SerializeField]
    private EnhancedScroller _scroller;
    [SerializeField]
    private SocialInboxCellView _cellPrefab;
    public SocialClanSection clanSection;
    public SocialPanel parentPanel;

    void Awake()
    {
        _scroller.Delegate = this;
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        _scroller.ReloadData();
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return messages.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        BaseMessageController controller = BaseMessageController.GetMessageController(messages[dataIndex].type);
        return controller != null ? controller.GetInboxCellSize() : 0f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        SocialInboxCellView cellView = scroller.GetCellView(_cellPrefab) as SocialInboxCellView;
        cellView.SetData(messages[dataIndex], this);
        return cellView;
    }
}
