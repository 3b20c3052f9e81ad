/*
 * A behaviour for an NPC, with a coroutine Behave and a list of named transitions. TriggerExit
 * finds the transition with the given ID and starts the target behaviour's coroutine on the NPC.
 * An unknown ID does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class NPCBehaviour : MonoBehaviour
{
    public string BehaviourName;
    public float ActionFrequency;
    public abstract IEnumerator Behave(NPC npc);
    public List<Transition> BehaviourTransitions = new List<Transition>();

    public void TriggerExit(NPC npc, string transition)
    {
        if (!BehaviourTransitions.Exists(w => w.TransitionID == transition)) return;
        
        npc.StopCoroutine("Behave");
        // If several transitions share an ID, the first one in the list is used.
        npc.StartCoroutine(BehaviourTransitions.Find(w => w.TransitionID == transition).TargetBehaviour.Behave(npc));
    }

}

[System.Serializable()]
public class Transition
{
    public string TransitionID;
    public NPCBehaviour TargetBehaviour;
}
