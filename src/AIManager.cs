/*
 * Coordinates networked NPCs over Photon. A spawn RPC makes every client instantiate the prefab
 * for an NPC type and register it in NPCList under an ID chosen by the sender. Orders are queued
 * in three parallel lists and flushed every updateRate seconds by UpdateNPCs as one NPCBulkCommand
 * RPC, which each client applies by AICommand. A non-master client asks the master for a full
 * snapshot when UpdateNPCs starts, and LoadNPCBulkState rebuilds it locally. When the master
 * changes, the new master takes over the view, shifts its ID range and restarts every NPC's logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AIManager : Photon.MonoBehaviour
{
    [Serializable]
    public class NPCObject
    {
        public GameObject nObject;
        public NPCType nType;
    }
    public enum AICommand
    {
        Move = 1,
        Attack = 2,
        ApplyDamage = 3,
        Die = 4        
    }
    public enum NPCType
    {
        MeleeMinion = 1,
        RangedMinion = 2,
        HealingCrystal = 3
    }    
    /// <summary>
    /// GetOpenID adds this on top of the highest key, and it rises by 1000 each time this client
    /// becomes master. For example, keys {3, 7} give 8 at offset 0 and 1008 after one switch.
    /// </summary>
    private int npcKeysOffset;

    private static AIManager instance;   
    /// <summary>
    /// Finds the scene's AIManager on first access and caches it; it stays null if the scene has
    /// none.
    /// </summary>
    public static AIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AIManager>();
            }
            return instance;
        }
    }

    [SerializeField]
    private Transform redNexus;
    [SerializeField]
    private Transform blueNexus;

    /// <summary>
    /// Seconds between flushes of queued commands in UpdateNPCs.
    /// </summary>
    public float updateRate = 0.5f;
    public int npcLimit = 30;

    /// <summary>
    /// These three lists run in parallel: entry i of npcIDs, npcOrders and npcData together form
    /// one command, so they are only changed together by npcCommand and ClearCommands.
    /// </summary>
    private List<int> npcIDs = new List<int>();
    public List<byte> npcOrders = new List<byte>();
    private List<object> npcData = new List<object>();

    /// <summary>
    /// Each client's own map from network NPC ID to its local instance; the spawner chooses the
    /// IDs.
    /// </summary>
    public Dictionary<int, NPC> NPCList = new Dictionary<int, NPC>();

    /// <summary>
    /// AddNPC instantiates the first entry whose nType matches the received type byte. A type with
    /// no entry makes Find return null, and the spawn throws.
    /// </summary>
    public List<NPCObject> NPCDatabase = new List<NPCObject>();

    /// <summary>
    /// Waits updateRate before every flush, so a command queued just after a flush waits up to one
    /// full period. The loop stops once the client leaves the room.
    /// </summary>
    public IEnumerator UpdateNPCs()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            photonView.RPC("RequestNPCBulkState", PhotonTargets.MasterClient);
        }
        while (PhotonNetwork.inRoom)
        {
            yield return new WaitForSeconds(updateRate);
            if (npcIDs.Count > 0)
            {
                if (photonView != null)
                {
                    // PhotonTargets.All also runs the RPC on this client, so the sender applies
                    // its own commands through the same path as everyone else.
                    photonView.RPC("NPCBulkCommand", PhotonTargets.All, npcIDs.ToArray(), npcOrders.ToArray(), npcData.ToArray());
                }
                // The queues are emptied even when photonView was null and nothing was sent.
                ClearCommands();
            }
        }
    }

    #region Spawning

    /// <summary>
    /// The caller supplies nID, for example from GetOpenID, so every client registers the NPC under
    /// the same key.
    /// </summary>
    public void SpawnNPC(byte npcType, byte npcTeam, int nID, Vector3 pos)
    {
        this.photonView.RPC("SpawnNPCOverNetwork", PhotonTargets.All, npcType, npcTeam, nID, pos);
    }

    [PunRPC]
    public void SpawnNPCOverNetwork(byte npcType, byte npcTeam, int nID, Vector3 pos)
    {
        NPC newNPC = AddNPC(npcType, npcTeam, nID);
        newNPC.transform.position = pos;   
        // Only the master starts the NPC's logic; the other clients mirror it through bulk
        // commands.
        if (PhotonNetwork.isMasterClient)
        {     
            newNPC.InitializeNPC();
        }        
    }

    public void RemoveNPC(int key)
    {
        this.photonView.RPC("RemoveNPCOverNetwork", PhotonTargets.All, key);
    }

    /// <summary>
    /// Stops the flush coroutine, empties the command queues and the prefab list, and
    /// network-destroys this manager's object; NPCList is not cleared here.
    /// </summary>
    public void RemoveNPCs()
    {
        StopAllCoroutines();
        npcIDs.Clear();
        npcOrders.Clear();
        npcData.Clear();
        NPCDatabase.Clear();
        PhotonNetwork.Destroy(photonView);
    }

    [PunRPC]
    public void RemoveNPCOverNetwork(int key)
    {
        // Unknown keys are ignored, so a repeated removal does nothing.
        if (NPCList.ContainsKey(key))
        {
            NPC npcToRemove = NPCList[key];
            Destroy(npcToRemove.gameObject);
            RemoveNPCFromList(key);
        }
    }

    private NPC AddNPC(byte npcType, byte nTeam, int id)
    {
        GameObject nmin = GameObject.Instantiate(NPCDatabase.Find(w => ((byte)w.nType) == npcType).nObject) as GameObject;
        NPC newMin = nmin.GetComponent<NPC>();
        newMin._playerTeam = (PunTeams.Team)nTeam;
        // RegisterNPC skips an ID that is already in NPCList. In that case the new instance is
        // still returned but is not tracked.
        RegisterNPC(newMin, id);
        return newMin;
    }
  
    [PunRPC]
    public void RequestNPCBulkState(PhotonMessageInfo info)
    {
        // Only the master answers; any other receiver ignores the request.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        // Builds six arrays indexed like mids and sends them only to the requesting player
        // (info.sender).
        int[] mids = NPCList.Keys.ToArray();
        byte[] type = new byte[mids.Length];
        Vector3[] pos = new Vector3[mids.Length];
        Vector3[] tar = new Vector3[mids.Length];
        int[] hea = new int[mids.Length];
        byte[] team = new byte[mids.Length];
        for (int i = 0; i < mids.Length; i++)
        {
            int key = mids[i];
            type[i] = (byte)NPCList[key].npcType;
            pos[i] = NPCList[key].transform.position;
            tar[i] = NPCList[key].navAgent.destination;
            hea[i] = NPCList[key].CurrentHealth;
            team[i] = (byte)NPCList[key].PlayerTeam();
        }
        photonView.RPC("LoadNPCBulkState", info.sender, mids, type, pos, tar, hea, team);
    }

    [PunRPC]
    public void LoadNPCBulkState(int[] IDs, byte[] Types, Vector3[] Positions, Vector3[] TargetLocations, int[] Healths, byte[] Teams)
    {
        for (int i = 0; i < IDs.Length; i++)
        {
            NPC nnpc = AddNPC(Types[i], Teams[i], IDs[i]);
            nnpc.transform.position = Positions[i];
            // The agent is enabled first because a disabled NavMeshAgent cannot take a
            // destination.
            nnpc.GetComponent<NavMeshAgent>().enabled = true;
            nnpc.navAgent.SetDestination(TargetLocations[i]);
            nnpc.CurrentHealth = Healths[i];
        }
    }
    #endregion

    #region dictionary
    /// <summary>
    /// Returns 1 for an empty list, otherwise one past the highest key plus the offset. IDs freed
    /// below the maximum are never handed out again.
    /// </summary>
    public int GetOpenID()
    {
        int nid = 1;
        if (NPCList.Keys.Count > 0)
        {
            nid = NPCList.Keys.Max() + npcKeysOffset + 1;
        }
        return nid;
    }

    public void RegisterNPC(NPC npc, int id)
    {
        if (!NPCList.ContainsKey(id))
        {
            NPCList.Add(id, npc);
            npc.npcID = id;
        }
    }   

    private void RemoveNPCFromList(int key)
    {
        NPCList.Remove(key);
    }
    #endregion    
    #region commands
    /// <summary>
    /// Only queues the order; it takes effect on all clients at the next UpdateNPCs flush. data
    /// must suit cmd: a Vector3 for Move and an int for ApplyDamage, while Attack and Die ignore
    /// it.
    /// </summary>
    public void npcCommand(NPC npc, AICommand cmd, object data)
    {
        npcIDs.Add(npc.npcID);
        npcOrders.Add((byte)cmd);
        npcData.Add(data);
    }
 
    public void ClearCommands()
    {
        npcIDs.Clear();
        npcOrders.Clear();
        npcData.Clear();
    }

    [PunRPC]
    private void NPCBulkCommand(int[] IDs, byte[] Orders, object[] data)
    {
        for (int i = 0; i < IDs.Length; i++)
        {
            // Commands for IDs this client doesn't hold, such as already removed NPCs, are
            // skipped, and order values outside AICommand match no case.
            if (NPCList.ContainsKey(IDs[i]))
            {
                NPC character = NPCList[IDs[i]];
                switch ((AICommand)Orders[i])
                {
                    case AICommand.Move:
                        character.NPCMove((Vector3)data[i]);
                        break;
                    case AICommand.Attack:
                        character.NPCAttack();
                        break;
                    case AICommand.ApplyDamage:
                        character.Damage((int)data[i], 0, 0);
                        break;
                    case AICommand.Die:
                        character.NPCDie();
                        break;
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// True once NPCList holds npcLimit or more entries; with the default of 30, the 30th NPC makes
    /// it true.
    /// </summary>
    public bool HasReachedNPCLimit()
    {
        if (NPCList.Count < npcLimit)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Photon callback. A client that becomes master during a match takes over this view, moves its
    /// future IDs 1000 higher and re-initializes every NPC it already mirrors.
    /// </summary>
    private void OnMasterClientSwitched()
    {
        if (PhotonNetwork.isMasterClient && GameManager.Instance.MatchActive)
        {
            photonView.RequestOwnership();
            npcKeysOffset += 1000;

            for (int i = 0; i < NPCList.Count; i++)
            {
                var key = NPCList.Keys.ToArray()[i];

                NPCList[key].InitializeNPC();
            }
        }
    }
#region primary objective
    /// <summary>
    /// Each team's objective is the opposing nexus, and any team other than red gets the red nexus.
    /// </summary>
    public Transform GetPrimaryObjective(PunTeams.Team team)
    {
        if (team == PunTeams.Team.red)
        {
            return blueNexus;
        }
        else
        {
            return redNexus;
        }
    }
    #endregion
}
