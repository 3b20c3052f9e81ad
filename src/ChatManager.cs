/*
 * Keeps one chat store that survives scene loads, with a bounded message list per channel (all,
 * clan, party). AddMessage drops the oldest entry when full, appends the new one, then raises
 * OnAddMessage. Setting currentChannel raises OnChangeChannel with the old and new channel.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ChatManager : MonoBehaviour {
    public enum Channels { ALL = 0, CLAN = 1, PARTY = 2 }
    private static ChatManager _instance;

    // Lists
    public List<ChatMessage> _globalChatMessages = new List<ChatMessage>();
    public List<ChatMessage> _clanChatMessages = new List<ChatMessage>();
    public List<ChatMessage> _partyChatMessages = new List<ChatMessage>();
    
    // Current channel
    private int _currentChannel;

    /// <summary>
    /// Both callbacks start as empty lambdas, so they can be invoked without a null check while
    /// nothing is subscribed.
    /// </summary>
    public static System.Action<int, int> OnChangeChannel = (a, b) => {};
    public static System.Action<int, ChatMessage, bool> OnAddMessage = (a, b, c) => {};

    // Maximum number of messages kept per channel
    [SerializeField]
    private int historyLimit = 100;

    public static bool Exists() {
        return _instance != null;
    }

    // Called on scene load
    void Awake() {
        // The first instance persists and is registered in the lobby controller's list; any later
        // copy is destroyed at once.
        if (_instance == null) {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
            UILobbyController.Instance.dontDestroyObjects.Add(this.gameObject);
        }
        else if(_instance != this) {
            DestroyImmediate(this.gameObject);
            return;
        }
    }

    // Called when scene is unloaded
    void OnDestroy() {
        if(_instance == this) {
            _instance = null;
        }
    }

    // Use this for initialization
    void Start () {}
	
	// Update is called once per frame
	void Update () {}

    public static ChatManager Instance {
        get {
            if (_instance == null) {
                // Searches the scene when no instance is registered yet, such as before Awake
                // runs.
                _instance = GameObject.FindObjectOfType<ChatManager>();
            }

            return _instance;
        }
    }

    public int currentChannel {
        get {
            return _currentChannel;
        }

        set {
            int oldChannel = _currentChannel;
            _currentChannel = value;
            // Fires even when the new value equals the old one.
            OnChangeChannel(oldChannel, value);
        }
    }

    // Get chat messages
    public List<ChatMessage> GetChatMessages(int channel) {
        // Channel numbers outside 0 to 2 yield null.
        switch(channel) {
            case (int)Channels.ALL:
                return _globalChatMessages;
            case (int)Channels.CLAN:
                return _clanChatMessages;
            case (int)Channels.PARTY:
                return _partyChatMessages;
            default:
                return null;
        }
    }

    public void AddMessage(int channel, ChatMessage msg, bool isReload = true) {
        List<ChatMessage> chatMessages = null;
        chatMessages = Instance.GetChatMessages(channel);
        // With the default limit of 100, the 101st message first removes index 0, so the list
        // stays at 100 and keeps the newest.
        if(chatMessages.Count == historyLimit) {
            chatMessages.RemoveAt(0);
        }
        chatMessages.Add(msg);

        OnAddMessage(channel, msg, isReload);
    }
}
