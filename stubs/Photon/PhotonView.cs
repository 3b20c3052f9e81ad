// Stand-in of Photon PUN classic's PhotonView and its kin: ownership, RPCs run on this machine by name, observed views written in order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual PhotonView photonView => GetComponent<PhotonView>();
    }
}

public enum PhotonTargets { All, MasterClient, AllBuffered }

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    internal PhotonMessageInfo(PhotonPlayer sender, double timestamp) { this.sender = sender; this.timestamp = timestamp; }
}

public class PhotonStream
{
    readonly List<object> values;
    int next;
    internal PhotonStream(bool write, List<object> values) { isWriting = write; this.values = values; }
    public bool isWriting { get; }
    public void SendNext(object obj) { if (isWriting) values.Add(obj); else Debug.LogError("PhotonStream.SendNext on a reading stream."); }
    public object ReceiveNext()
    {
        if (isWriting) { Debug.LogError("PhotonStream.ReceiveNext on a writing stream."); return null; }
        return next < values.Count ? values[next++] : null;
    }
}

public class PhotonAnimatorView : UnityEngine.MonoBehaviour { }

public class PhotonView : Photon.MonoBehaviour
{
    internal int ownerActor;
    internal bool instantiated;

    public int ownerId => ownerActor;
    public PhotonPlayer owner => PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ownerActor);
    public bool isMine => ownerActor == 0 ? PhotonNetwork.isMasterClient : ownerActor == PhotonNetwork.player.ID;

    /// <summary>
    /// Ownership passes at once here; PUN sends a request to the current owner, and views with
    /// Fixed ownership transfer, the default, ignore it.
    /// </summary>
    public void RequestOwnership() { if (PhotonNetwork.inRoom) ownerActor = PhotonNetwork.player.ID; }

    /// <summary>
    /// AllBuffered keeps nothing for later joiners here; PUN stores such calls on the server and
    /// replays them to players who join afterwards.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) =>
        Execute(methodName, target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient, parameters);

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null) { Debug.LogError("RPC " + methodName + " to a null player."); return; }
        Execute(methodName, targetPlayer == PhotonNetwork.player, parameters);
    }

    // Only this machine's player exists: an RPC runs here when it is addressed here, else no one receives it.
    void Execute(string methodName, bool here, object[] args)
    {
        if (!PhotonNetwork.inRoom) { Debug.LogWarning("RPC " + methodName + " not sent: not in a room."); return; }
        if (!here) return;
        args = args ?? new object[0];
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time);
        bool found = false;
        foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>())
            foreach (var m in RpcMethods(mb.GetType(), methodName))
            {
                var ps = m.GetParameters();
                object[] call = ps.Length == args.Length && Fits(ps, args) ? args
                    : ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo) && Fits(ps, args)
                        ? args.Append(info).ToArray() : null;
                if (call == null) continue;
                found = true;
                try { if (m.Invoke(mb, call) is IEnumerator routine) mb.StartCoroutine(routine); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                break;
            }
        if (!found)
            Debug.LogError("PhotonView on " + name + " has no [PunRPC] method " + methodName + " taking ("
                + string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")) + ")");
    }

    static bool Fits(ParameterInfo[] ps, object[] args) =>
        args.Select((a, i) => a == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(a)).All(ok => ok);

    static readonly Dictionary<(Type, string), List<MethodInfo>> rpcs = new Dictionary<(Type, string), List<MethodInfo>>();
    static List<MethodInfo> RpcMethods(Type type, string name)
    {
        if (rpcs.TryGetValue((type, name), out var list)) return list;
        list = new List<MethodInfo>();
        var seen = new HashSet<MethodInfo>();
        for (var t = type; t != null; t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && seen.Add(m.GetBaseDefinition()) && Attribute.IsDefined(m, typeof(PunRPC), true)) list.Add(m);
        return rpcs[(type, name)] = list;
    }

    // The writing half of a serialization tick: observed components of the views this machine controls write their state.
    internal static void SerializeOwn()
    {
        foreach (var view in FindObjectsOfType<PhotonView>())
        {
            if (!view.enabled || !view.isMine) continue;
            var stream = new PhotonStream(true, new List<object>());
            var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time);
            // PUN calls only the components in the view's observed list; here every other
            // MonoBehaviour on the object is called, and the written values are dropped, as nobody
            // reads them.
            foreach (var mb in view.GetComponents<UnityEngine.MonoBehaviour>())
                if (mb != view) Engine.Call(mb, "OnPhotonSerializeView", new object[] { stream, info });
        }
    }
}
