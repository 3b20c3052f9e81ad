/*
 * Decorator that ticks its first child and turns a child Failure into Running, so it keeps
 * retrying until the child succeeds. Success and Running pass through unchanged.
 */
using UnityEngine;

public class BehaviourRepeatUntilSuccess : BehaviourNode{

    public BehaviourRepeatUntilSuccess(string name) : base(name)
    {

    }

    // should only have 1 child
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
        // With no child, Peek throws InvalidOperationException.
        BehaviourNode child = children.Peek();
        nodeStatus = child.Tick();

        if(nodeStatus == BehaviourNodeStatus.Failure)
        {
            nodeStatus = BehaviourNodeStatus.Running;
        }

        CheckStatus();
        return nodeStatus;
    }
}
