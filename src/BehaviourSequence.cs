/*
 * Ticks its children in order and stops at the first one that doesn't succeed, returning that
 * child's status. It returns Success only when all children succeed.
 */
using UnityEngine;

public class BehaviourSequence : BehaviourNode {

    public BehaviourSequence(string name) : base(name)
    {

    }

    public override BehaviourNodeStatus Tick()
    {
        base.Tick();

        // Earlier children are re-ticked on every tick, so while a later child is Running, all the
        // ones before it run again.
        foreach(BehaviourNode child in children)
        {
            nodeStatus = child.Tick();

            if(nodeStatus != BehaviourNodeStatus.Success)
            {
                CheckStatus();
                return nodeStatus;
            }
        }

        CheckStatus();
        return nodeStatus; 
    }
}
