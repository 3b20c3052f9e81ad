/*
 * Leaf node: each tick runs its computation, stores the result as its status and fires the
 * matching success or fail callback.
 */
using UnityEngine;

public class BehaviourLeaf : BehaviourNode {

    public BehaviourLeaf(string name) : base(name)
    {

    }

    public override BehaviourNodeStatus Tick()
    {
        base.Tick();
        nodeStatus = CallComputation();
        CheckStatus();
        return nodeStatus;
    }
}
