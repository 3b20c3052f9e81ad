/*
 * Top node of a tree: each tick runs the base bookkeeping, ticks its first child and returns that
 * child's status unchanged.
 */
using UnityEngine;

public class BehaviourRoot : BehaviourNode {

    public BehaviourRoot(string name) : base(name)
    {

    }

    public override void AddChild(BehaviourNode child)
    {
        if(children.Count > 1)
        {
            return;
        }

        children.Enqueue(child);
    }

    public override BehaviourNodeStatus Tick()
    {
        base.Tick();
        BehaviourNode child = children.Peek();
        nodeStatus = child.Tick();

        CheckStatus();
        return nodeStatus;
    }
}
