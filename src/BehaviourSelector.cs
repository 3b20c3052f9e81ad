/*
 * Tries its children in queue order each tick and returns the first status that isn't Failure. It
 * returns Failure only when every child fails.
 */
using UnityEngine;

public class BehaviourSelector : BehaviourNode {

    public BehaviourSelector(string name) : base(name)
    {

    }
	
    public override BehaviourNodeStatus Tick()
    {
        base.Tick();

        foreach(BehaviourNode child in children)
        {
            nodeStatus = child.Tick();

            // Starts again from the first child on every tick, with no memory of a child left
            // Running.
            if(nodeStatus != BehaviourNodeStatus.Failure)
            {
                CheckStatus();
                return nodeStatus;
            }
        }

        CheckStatus();
        return nodeStatus;

    }
}
