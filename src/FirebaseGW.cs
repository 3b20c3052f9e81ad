/*
 * Holds one root reference to the realtime database, set by AuthFirebase, and attaches listeners
 * to children of it: the party and the match container each get a ValueChanged handler, and
 * message channels get a ChildAdded handler. Set calls choose a path, Listen calls attach only
 * after detaching the previous handler, and Reset and Stop detach. Handlers turn snapshots into
 * dictionaries or Message objects and pass them on. The party reference itself lives in
 * PartyManager.partyRef and is shared with that class. Until AuthFirebase runs, _root is null and
 * no reference can be created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Gateway to the realtime data: parties under "parties/&lt;key&gt;" (players keyed by user id), match containers
/// under "mmc/&lt;id&gt;", messages under "messages/&lt;destination&gt;" ("userId:&lt;id&gt;", "global:all", "clan:&lt;id&gt;",
/// "party:&lt;key&gt;"). What arrives goes to PartyManager, ChatManager, the inbox and the popup.
/// </summary>
public static class FirebaseGW
{
    /// <summary>
    /// Party status written back when a match ends.
    /// </summary>
    private const int DEFAULT_STATE = 0;

    /// <summary>
    /// Set true by AuthFirebase, and read there before being set, to tell whether this is the
    /// switch from offline.
    /// </summary>
    public static bool firebaseOnline = false;
    /// <summary>Set once I am in the current party's data; until then an update without me adds me.</summary>
    public static bool syncComplete = false;

    private static IFirebase _root;
    /// <summary>
    /// How many milliseconds the database clock is ahead of the local one; it stays 0 until a
    /// read-back succeeds.
    /// </summary>
    private static long _timeOffset;
    /// <summary>
    /// Database-clock time from which inbox messages also pop up; older ones are only listed.
    /// </summary>
    private static long _inboxSince;
    private static string _currentMatch;
    private static IFirebase _mmcRef, _inboxRef, _globalRef, _clanRef, _partyChatRef;
    /// <summary>
    /// Snapshot keys already turned into messages, across all channels; nothing here removes them,
    /// so each key is delivered once per process.
    /// </summary>
    private static HashSet<string> _delivered = new HashSet<string>();

    /// <summary>
    /// Local UTC time as Unix milliseconds.
    /// </summary>
    private static long LocalTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    private static int MyId
    {
        get { return EraDB.GameDatabase.CurrentUserID; }
    }

    public static void AuthFirebase()
    {
        _root = FirebaseDatabase.Root;
        // A party create refused while offline left the block set, and no party update comes to clear it.
        if (!firebaseOnline && PartyManager.Instance != null) PartyManager.Instance.blockPartyCreation = false;
        firebaseOnline = true;
        // Runs after _root is set, since SetFirebaseTime does nothing without it.
        SetFirebaseTime();
    }

    /// <summary>The realtime database's clock in milliseconds, from the offset SetFirebaseTime measured.</summary>
    public static long GetFirebaseTime()
    {
        // For example, an offset of 250 turns a local 1,000,000 into 1,000,250.
        return LocalTime() + _timeOffset;
    }

    /// <summary>Writes the server timestamp and reads it back to learn how far the local clock is off.</summary>
    public static void SetFirebaseTime()
    {
        if (_root == null) return;
        // Each user writes a clock entry of their own, so clients don't overwrite each other's
        // stamps.
        IFirebase clock = _root.Child("clock/" + MyId);
        long before = LocalTime();
        clock.SetValue(ServerValue.Timestamp);
        DataSnapshot snap = clock.GetValue();
        // The midpoint of the local times before and after stands in for the moment the server
        // stamped. With before = 1000, after = 1200 and a stamp of 1350, the offset is 1350 − 1100
        // = 250. If the snapshot is missing, the old offset stays.
        if (snap.Exists) _timeOffset = (long)snap.Value - (before + LocalTime()) / 2;
    }

    // ---- party

    public static void SetParty(string partyKey)
    {
        // Detaches the old party's handlers and clears syncComplete before switching. Without a
        // root, partyRef stays null and the other party calls do nothing.
        ResetParty();
        if (_root != null) PartyManager.partyRef = _root.Child("parties/" + partyKey);
    }

    public static void ListenToParty()
    {
        if (PartyManager.partyRef == null) return;
        // Removing before adding keeps the handler attached once, however often this is called.
        PartyManager.partyRef.ValueChanged -= OnParty;
        PartyManager.partyRef.ValueChanged += OnParty;
        // The party chat is the channel named after the party key.
        _partyChatRef = Listen("party:" + PartyManager.partyRef.Key, _partyChatRef, OnPartyMessage);
    }

    public static void SetPartyStatus(int status)
    {
        if (PartyManager.partyRef != null) PartyManager.partyRef.Child("status").SetValue(status);
    }

    public static void ResetParty()
    {
        if (PartyManager.partyRef != null) PartyManager.partyRef.ValueChanged -= OnParty;
        PartyManager.partyRef = null;
        _partyChatRef = Stop(_partyChatRef, OnPartyMessage);
        syncComplete = false;
    }

    /// <summary>Marks the party terminated, so every member leaves it.</summary>
    public static void RemoveParty()
    {
        if (PartyManager.partyRef != null) PartyManager.partyRef.Child("status").SetValue(PartyManager.TERMINATED_STATE);
    }

    public static void RemovePlayer(int userId)
    {
        if (PartyManager.partyRef != null) PartyManager.partyRef.Child("players/" + userId).RemoveValue();
    }

    public static void SetOwner(int userId)
    {
        if (PartyManager.partyRef != null) PartyManager.partyRef.Child("ownerId").SetValue(userId);
    }

    /// <summary>Writes my own entry of the party, its lastPing stamped with the database clock.</summary>
    public static void PlayerSync(Party party)
    {
        object me = MyEntry(party);
        // Writes only my own entry, and nothing if the party doesn't list me.
        if (PartyManager.partyRef != null && me != null) PartyManager.partyRef.Child("players/" + MyId).SetValue(me);
    }

    /// <summary>Writes the party's owner and match type with my own entry.</summary>
    public static void FullSync(Party party)
    {
        if (PartyManager.partyRef == null || party == null) return;
        // UpdateChildren changes only the keys given, so other party fields and other players'
        // entries stay as they are.
        var values = new Dictionary<string, object> { { "ownerId", party.ownerId }, { "matchType", party.matchType } };
        object me = MyEntry(party);
        if (me != null) values["players/" + MyId] = me;
        PartyManager.partyRef.UpdateChildren(values);
    }

    private static object MyEntry(Party party)
    {
        // Finds me by user id; a null party or null player list gives no entry.
        PartyPlayer me = party == null || party.players == null ? null : party.players.Find(p => p != null && p.id == MyId);
        if (me == null) return null;
        JObject entry = JObject.FromObject(me);
        entry["lastPing"] = JToken.FromObject(ServerValue.Timestamp);
        return entry;
    }

    private static void OnParty(DataSnapshot snap)
    {
        JObject party = snap.Value as JObject;
        // Ignores snapshots of a party other than the current one, for example one arriving after
        // SetParty switched keys.
        if (party == null || PartyManager.partyRef == null || snap.Key != PartyManager.partyRef.Key || PartyManager.Instance == null) return;
        Dictionary<string, object> d = party.Properties().ToDictionary(p => p.Name, p => (object)p.Value);
        JObject players = party["players"] as JObject;
        // Players are stored keyed by user id; only their values are kept, so {"12":{…},"40":{…}}
        // becomes a two-entry array and size 2.
        JArray list = new JArray(players == null ? Enumerable.Empty<JToken>() : players.Properties().Select(p => p.Value));
        d["players"] = list;
        d["size"] = list.Count;
        PartyManager.Instance.AddOrUpdateParty(d);
    }

    // ---- match containers

    public static void SetMMC(string mmcId)
    {
        ResetMMC();
        if (_root != null) _mmcRef = _root.Child("mmc/" + mmcId);
    }

    public static void ListenToMMC()
    {
        if (_mmcRef == null) return;
        _mmcRef.ValueChanged -= OnMMC;
        _mmcRef.ValueChanged += OnMMC;
    }

    public static void ResetMMC()
    {
        if (_mmcRef != null) _mmcRef.ValueChanged -= OnMMC;
        _mmcRef = null;
    }

    /// <summary>Remembers the match this client plays, so SetMatchEnd can close it.</summary>
    public static void SetMatch(string match)
    {
        _currentMatch = match;
    }

    /// <summary>The match is over: the party goes back to its default state without a container.</summary>
    public static void SetMatchEnd()
    {
        // Runs once per match; a second call finds no match and returns.
        if (_currentMatch == null) return;
        _currentMatch = null;
        ResetMMC();
        PartyManager.currentMmc = null;
        if (PartyManager.partyRef != null)
            PartyManager.partyRef.UpdateChildren(new Dictionary<string, object> { { "status", DEFAULT_STATE }, { "mmcId", null } });
    }

    private static void OnMMC(DataSnapshot snap)
    {
        JObject mmc = snap.Value as JObject;
        // Only the currently set container is passed on.
        if (mmc == null || _mmcRef == null || snap.Key != _mmcRef.Key || PartyManager.Instance == null) return;
        PartyManager.Instance.AddOrUpdateMMC(mmc.Properties().ToDictionary(p => p.Name, p => (object)p.Value));
    }

    // ---- messages

    public static void ListenToMessages()
    {
        // The popup cutoff is reset only on the first listen or after the user changes, so
        // listening again for the same user keeps the earlier cutoff.
        if (_inboxRef == null || _inboxRef.Key != "userId:" + MyId) _inboxSince = GetFirebaseTime();
        _inboxRef = Listen("userId:" + MyId, _inboxRef, OnInboxMessage);
    }

    public static void SetGlobalChannel()
    {
        _globalRef = Stop(_globalRef, OnGlobalMessage);
        if (_root != null) _globalRef = _root.Child("messages/global:all");
    }

    public static void ListenToGlobalMessages()
    {
        // Falls back to the global channel when SetGlobalChannel hasn't run.
        _globalRef = Listen(_globalRef == null ? "global:all" : _globalRef.Key, _globalRef, OnGlobalMessage);
    }

    public static void SetClanChannel(int clanId)
    {
        _clanRef = Stop(_clanRef, OnClanMessage);
        if (_root != null) _clanRef = _root.Child("messages/clan:" + clanId);
    }

    public static void ListenToClanMessages()
    {
        // Listens only once SetClanChannel has chosen a clan.
        if (_clanRef != null) _clanRef = Listen(_clanRef.Key, _clanRef, OnClanMessage);
    }

    public static void StopClanChannel()
    {
        _clanRef = Stop(_clanRef, OnClanMessage);
    }

    private static IFirebase Listen(string channel, IFirebase old, Action<DataSnapshot> handler)
    {
        // Always detaches the old reference first; without a root it returns null, which clears
        // the caller's field.
        Stop(old, handler);
        if (_root == null) return null;
        IFirebase channelRef = _root.Child("messages/" + channel);
        channelRef.ChildAdded += handler;
        return channelRef;
    }

    private static IFirebase Stop(IFirebase channel, Action<DataSnapshot> handler)
    {
        if (channel != null) channel.ChildAdded -= handler;
        // Always returns null, so callers detach and clear their field in a single assignment.
        return null;
    }

    /// <summary>The message, once, if it belongs to the channel still listened to.</summary>
    private static Message Read(IFirebase channel, DataSnapshot snap)
    {
        // Drops messages from a stopped channel, messages whose destination is not this channel's
        // key, and keys already delivered. The delivered check runs last, so a message refused for
        // another reason is not marked.
        if (channel == null || !snap.Exists || (string)snap.Value["destination"] != channel.Key || !_delivered.Add(snap.Key)) return null;
        JToken v = snap.Value;
        Message msg = new Message((int)v["type"], (string)v["destination"], (string)v["content"], (int)v["fromId"], (string)v["fromName"], (int)v["handled"]);
        msg.createdAt = (long)v["createdAt"];
        return msg;
    }

    private static void OnInboxMessage(DataSnapshot snap)
    {
        Message msg = Read(_inboxRef, snap);
        if (msg == null) return;
        SocialInboxSection.messages.Add(msg);
        // Every inbox message is listed, but only one created at or after the cutoff also pops up.
        if (msg.createdAt >= _inboxSince) SocialPopupNotification.Add(msg);
        SocialInboxSection inbox = UnityEngine.Object.FindObjectOfType<SocialInboxSection>();
        // Refreshes the inbox section only if one exists in the scene.
        if (inbox != null) inbox.Refresh();
    }

    private static void OnGlobalMessage(DataSnapshot snap) { Chat(ChatManager.Channels.ALL, _globalRef, snap); }
    private static void OnClanMessage(DataSnapshot snap) { Chat(ChatManager.Channels.CLAN, _clanRef, snap); }
    private static void OnPartyMessage(DataSnapshot snap) { Chat(ChatManager.Channels.PARTY, _partyChatRef, snap); }

    private static void Chat(ChatManager.Channels channel, IFirebase channelRef, DataSnapshot snap)
    {
        // Returns before Read, so a message dropped here is not marked delivered.
        if (ChatManager.Instance == null) return;
        Message msg = Read(channelRef, snap);
        if (msg == null) return;
        // The last argument is true when the message is my own.
        ChatMessage chat = new ChatMessage((int)channel, msg.fromName, msg.content, msg.fromId == MyId);
        chat.senderID = msg.fromId;
        ChatManager.Instance.AddMessage((int)channel, chat);
    }
}
