using UnityEngine;
using System.Collections;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;

/// <summary>
/// Chat list for the current ChatManager channel; it rebuilds on channel changes and reload-flagged
/// messages.
/// </summary>
public class SocialChatSection : MonoBehaviour
    , IEnhancedScrollerDelegate
{
    [SerializeField]
    private SocialChatMessagePopup _popup;

    [SerializeField]
    private SocialChatCellView _socialChatCellPrefab;

    [SerializeField]
    private EnhancedScroller _scroller;

    private void Awake()
    {
        // Set in Awake as well as Start so the delegate exists before any early scroller callback.
        _scroller.Delegate = this;
    }

    void Start()
    {
        // Always resets to channel 0 at start, discarding any channel chosen earlier.
        ChatManager.Instance.currentChannel = (int)ChatManager.Channels.ALL;
        _scroller.Delegate = this;

        ReloadData();
    }

    void OnEnable()
    {
        // Subscribed only while enabled, so events arriving while hidden are missed until the next
        // reload.
        ChatManager.OnChangeChannel += OnChangeChannel;
        ChatManager.OnAddMessage += OnAddMessage;
    }

    void OnDisable()
    {
        ChatManager.OnChangeChannel -= OnChangeChannel;
        ChatManager.OnAddMessage -= OnAddMessage;
    }

    void ReloadData()
    {
        _scroller.ReloadData();
        // Jumps to the last message; with an empty channel the index is -1.
        _scroller.JumpToDataIndex(ChatManager.Instance.GetChatMessages(ChatManager.Instance.currentChannel).Count - 1, 0f, 0f);
    }

    public void SetCurrentChannel(int channel)
    {
        // Does not reload directly; the reload relies on ChatManager raising OnChangeChannel.
        ChatManager.Instance.currentChannel = channel;
    }

    public void OnChatMessageButton(ChatMessage msg, Vector2 pos)
    {
        _popup.ShowAt(msg, pos);
    }

    public void OnChangeChannel(int prevChannel, int nextChannel)
    {
        if (prevChannel != nextChannel)
        {
            ReloadData();
        }
    }

    public void OnAddMessage(int channel, ChatMessage msg, bool isReload)
    {
        // Messages added without isReload are not shown until a later reload.
        if (isReload)
        {
            ReloadData();
        }
    }

    #region EnhancedScroller Handlers

    /// <summary>
    /// Gets the number of rows to be displayed in the list. Note that this is not the number
    /// of visible rows, but the entire number of rows in the list. In this instance we just
    /// pull the count from the data structure holding the scrolling data.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of rows in the list</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        List<ChatMessage> data = null;
        data = ChatManager.Instance.GetChatMessages(ChatManager.Instance.currentChannel);
        return data.Count;
    }

    /// <summary>
    /// This function allows us to determine the size of the row based on the data index.
    /// In this way we can have different sizes for different rows.
    /// </summary>
    /// <param name="scroller">The EnhancedScroller requesting this info</param>
    /// <param name="dataIndex">The index into the data structure for the row in question</param>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        List<ChatMessage> data = null;
        data = ChatManager.Instance.GetChatMessages(ChatManager.Instance.currentChannel);
        // Height grows roughly with each 55 characters, minus one for every ten steps, plus two
        // lines of 70. For example, 120 characters gives len 2, then 2 - 0 + 2 = 4, so 280; 600
        // characters gives 10 - 1 + 2 = 11, so 770.
        int len = data[dataIndex].message.Length / 55;
        float div = len * 0.1f;
        len = len - Mathf.FloorToInt(div) + 2;

        return (70f * len);
    }

    /// <summary>
    /// This gets the cell for the row index specified, along with the data index. This is the
    /// data index that was previously specified by calling the ReloadData function of the scroller.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data to use</param>
    /// <param name="cellIndex">The index of the cell</param>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        SocialChatCellView cellView;
        List<ChatMessage> data = null;
        data = ChatManager.Instance.GetChatMessages(ChatManager.Instance.currentChannel);

        cellView = scroller.GetCellView(_socialChatCellPrefab) as SocialChatCellView;
        // Even indices are tinted, which gives alternating row colours.
        cellView.SetData(data[dataIndex], dataIndex % 2 == 0 ? true : false);
        Vector3 pos = cellView.transform.position;
        // z is zeroed because recycled cells can come back with a stale depth.
        cellView.transform.position = new Vector3(pos.x, pos.y, 0);
        cellView.parentView = this;

        // Scale and z are set again one frame later, after the scroller has laid out the cell.
        StartCoroutine(CoRtnSetItem(cellView));

        return cellView;
    }

    private IEnumerator CoRtnSetItem(SocialChatCellView cellview)
    {
        yield return 0;
        var pos = cellview.transform.localPosition;
        cellview.rectTransform().localScale = Vector3.one;
        cellview.transform.localPosition = new Vector3(pos.x, pos.y, 0);
        cellview.gameObject.SetActive(true);
    }

    #endregion
}
