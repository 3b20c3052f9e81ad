// Stand-in of Photon PUN classic's PhotonNetwork, rooms and players: played on this machine, the local player alone and master, callbacks a frame later.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting }

public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }

public class RoomOptions { public bool isVisible = true; public int maxPlayers; }

public class RoomInfo { public Hashtable customProperties { get; } = new Hashtable(); }

public class Room : RoomInfo
{
    internal Room() { }
    public bool open { get; set; } = true;

    /// <summary>
    /// webForward is ignored and the expectedValues check is made locally, where PUN has the server
    /// compare them.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (expectedValues != null && expectedValues.Any(e => !Equals(customProperties[e.Key], e.Value))) return;
        var changed = PhotonNetwork.Apply(customProperties, propertiesToSet);
        PhotonNetwork.Later(() => Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed));
    }
}

public class PhotonPlayer
{
    internal PhotonPlayer() { }
    public int ID { get; internal set; } = -1;
    public string name { get; set; } = "";
    public Hashtable customProperties { get; } = new Hashtable();
    public bool isMasterClient => this == PhotonNetwork.player && PhotonNetwork.isMasterClient;

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        var changed = PhotonNetwork.Apply(customProperties, propertiesToSet);
        if (PhotonNetwork.inRoom)
            PhotonNetwork.Later(() => Engine.Broadcast("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } }));
    }
}

public static class PhotonNetwork
{
    const double SerializationInterval = 0.1;

    internal sealed class State
    {
        internal PhotonHandler handler;
        internal ConnectionState state;
        internal bool offline, lobby;
        internal Room room;
        internal readonly PhotonPlayer player = new PhotonPlayer();
        internal int session;
        internal double nextSerialize;
        internal readonly List<(int frame, int session, Action action)> queue = new List<(int, int, Action)>();
    }

    static State s;
    // A fresh network state whenever the engine was reset (its handler object is then gone).
    internal static State Net
    {
        get
        {
            if (s != null && s.handler) return s;
            s = new State();
            var go = new GameObject("PhotonMono");
            Object.DontDestroyOnLoad(go);
            s.handler = go.AddComponent<PhotonHandler>();
            return s;
        }
    }

    internal static void Later(Action action) => Net.queue.Add((Time.frameCount, Net.session, action));

    internal static Hashtable Apply(Hashtable into, Hashtable changes)
    {
        var copy = new Hashtable();
        foreach (var e in changes)
        {
            copy[e.Key] = e.Value;
            if (e.Value == null) into.Remove(e.Key); else into[e.Key] = e.Value;
        }
        return copy;
    }

    internal static void Dispatch(PhotonHandler handler)
    {
        var n = Net;
        if (n.handler != handler) return;
        var due = n.queue.FindAll(q => q.frame < Time.frameCount);
        n.queue.RemoveAll(q => q.frame < Time.frameCount);
        foreach (var q in due)
            if (q.session == n.session)
                try { q.action(); } catch (Exception e) { Debug.LogException(e); }
        if (n.room != null && Time.realtimeSinceStartup >= n.nextSerialize)
        {
            n.nextSerialize = Time.realtimeSinceStartup + SerializationInterval;
            PhotonView.SerializeOwn();
        }
    }

    public static PhotonPlayer player => Net.player;
    public static Room room => Net.room;
    public static bool inRoom => Net.room != null;
    public static ConnectionState connectionState => Net.state;
    public static bool isMasterClient => Net.offline || Net.room != null;
    /// <summary>
    /// Only the local player is ever listed, once a room is joined; PUN lists every player in the
    /// room.
    /// </summary>
    public static PhotonPlayer[] playerList => Net.room != null ? new[] { Net.player } : new PhotonPlayer[0];
    /// <summary>
    /// PUN's value is the server time shared by all clients; here it is this machine's time since
    /// startup.
    /// </summary>
    public static double time => Time.realtimeSinceStartup;
    /// <summary>
    /// Always 0 here; PUN returns the measured round-trip time to the server in milliseconds.
    /// </summary>
    public static int GetPing() => 0;

    public static bool offlineMode
    {
        get => Net.offline;
        set
        {
            var n = Net;
            if (value == n.offline) return;
            if (value && n.state != ConnectionState.Disconnected) { Debug.LogError("PhotonNetwork.offlineMode can't be switched on while connected."); return; }
            n.offline = value; n.session++;
            if (value) { n.state = ConnectionState.Connected; Later(() => Engine.Broadcast("OnConnectedToMaster")); }
            else { n.state = ConnectionState.Disconnected; n.room = null; n.lobby = false; n.player.ID = -1; }
        }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        var n = Net;
        if (n.state != ConnectionState.Disconnected) { Debug.LogWarning("ConnectUsingSettings() needs state Disconnected, not " + n.state); return false; }
        n.state = ConnectionState.Connecting;
        Later(() =>
        {
            n.state = ConnectionState.Connected;
            Engine.Broadcast("OnConnectedToPhoton");
            Later(() => { n.lobby = true; Engine.Broadcast("OnJoinedLobby"); });
        });
        return true;
    }

    /// <summary>
    /// roomOptions and typedLobby are ignored, and a new room is always made with OnCreatedRoom
    /// raised, where PUN would join an existing room of that name.
    /// </summary>
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var n = Net;
        if (n.state != ConnectionState.Connected || n.room != null) { Debug.LogError("JoinOrCreateRoom failed: not connected, or already in a room (state " + n.state + ")."); return false; }
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinOrCreateRoom failed: a room name is required."); return false; }
        Later(() =>
        {
            n.lobby = false;
            n.room = new Room();
            n.player.ID = 1;
            Engine.Broadcast("OnCreatedRoom");
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    public static bool LeaveLobby()
    {
        var n = Net;
        if (!n.lobby) return false;
        n.lobby = false;
        Later(() => Engine.Broadcast("OnLeftLobby"));
        return true;
    }

    public static void Disconnect()
    {
        var n = Net;
        if (n.state == ConnectionState.Disconnected || n.state == ConnectionState.Disconnecting) return;
        bool hadRoom = n.room != null;
        n.session++;
        n.room = null; n.lobby = false; n.offline = false; n.player.ID = -1;
        n.state = ConnectionState.Disconnecting;
        Later(() =>
        {
            n.state = ConnectionState.Disconnected;
            if (hadRoom)
            {
                foreach (var v in Object.FindObjectsOfType<PhotonView>()) if (v.instantiated) Object.Destroy(v.gameObject);
                Engine.Broadcast("OnLeftRoom");
            }
            Engine.Broadcast("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// No change of master is ever made; it returns true only when the local master names itself,
    /// whereas PUN sends the switch to the server.
    /// </summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) => isMasterClient && playerList.Contains(masterClientPlayer);

    /// <summary>
    /// group is ignored; PUN uses it as the interest group for the object's updates.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!inRoom) { Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") failed: not in a room."); return null; }
        var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        var views = prefab ? prefab.GetComponentsInChildren<PhotonView>(true) : new PhotonView[0];
        if (views.Length == 0) { Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") failed: no prefab with a PhotonView under that name."); return null; }
        GameObject go;
        try
        {
            foreach (var v in views) { v.ownerActor = player.ID; v.instantiated = true; }
            go = (GameObject)Object.Instantiate(prefab, position, rotation);
        }
        finally { foreach (var v in views) { v.ownerActor = 0; v.instantiated = false; } }
        var info = new PhotonMessageInfo(player, time);
        foreach (var mb in go.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnPhotonInstantiate", info);
        return go;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (!targetView) { Debug.LogError("PhotonNetwork.Destroy: the PhotonView is null or destroyed."); return; }
        Destroy(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo ? targetGo.GetComponent<PhotonView>() : null;
        if (!view) { Debug.LogError("PhotonNetwork.Destroy: the object has no PhotonView."); return; }
        if (!view.isMine) { Debug.LogError("PhotonNetwork.Destroy: " + targetGo.name + " is neither this client's nor a scene object of the master."); return; }
        Object.Destroy(targetGo);
    }
}

// Runs the network's side of each frame, as PUN's own hidden object does.
sealed class PhotonHandler : MonoBehaviour
{
    void Update() => PhotonNetwork.Dispatch(this);
}
