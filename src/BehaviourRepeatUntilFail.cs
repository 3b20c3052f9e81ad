/*
 * Decorator that ticks its first child and keeps returning Running while the child succeeds. It
 * finishes with Success once the child fails, and a Running child passes through unchanged.
 */
using UnityEngine;

public class BehaviourRepeatUntilFail : BehaviourNode {

    public BehaviourRepeatUntilFail(string name) : base(name)
    {

    }

    //similar to decorator
    public override void AddChild(BehaviourNode child)
    {
        // Children beyond the second are ignored, and Tick reads only the first child via Peek;
        // with no child, Peek throws.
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

        if(nodeStatus == BehaviourNodeStatus.Failure)
        {
            nodeStatus = BehaviourNodeStatus.Success;
        }else if(nodeStatus == BehaviourNodeStatus.Success)
        {
            nodeStatus = BehaviourNodeStatus.Running;
        }

        CheckStatus();
        return nodeStatus;
    }
}
