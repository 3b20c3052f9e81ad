/*
 * Asset that lists NPC behaviours and names the one used by default.
 */
using System.Collections.Generic;
using UnityEngine;

public class BehaviourTree : ScriptableObject {

	public List<NPCBehaviour> Behaviours;
    public NPCBehaviour DefaultBehaviour;
}
