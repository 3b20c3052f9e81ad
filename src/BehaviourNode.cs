/*
 * Base class for behaviour-tree nodes. It holds a name, a random GUID, the last status, a queue of
 * children and four optional delegates. Subclasses call base.Tick first, which runs the start
 * delegate once per uninterrupted run of ticks. They then compute nodeStatus and call CheckStatus
 * to fire the success or fail delegate. A delegate that is not set counts as Success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BehaviourNode
{
    public delegate BehaviourNodeStatus Computation();

    protected string name;
    protected string guid;
    protected BehaviourNodeStatus nodeStatus;

    protected Computation computationFunction;
    protected Computation onStartFunction;
    protected Computation onSuccessFunction;
    protected Computation onFailFunction;

    protected Queue<BehaviourNode> children = new Queue<BehaviourNode>();

    protected bool entered = false;
    private float lastTimeEntered = 0.0f;

    //constructor base
    public BehaviourNode(string name)
    {
        this.name = name;
        this.guid = BehaviourUtilities.CreateGUID();
    }
   
    public virtual BehaviourNodeStatus Tick() {

        // The node counts as re-entered when it missed a frame. Ticked at 1.000 and again at
        // 1.0167 with deltaTime 0.0167, the result is 0 and the node stays entered. If the next
        // tick comes at 1.0333 instead, the result is 0.0167, above the threshold, so OnEnter runs
        // again.
        if((Time.time - lastTimeEntered - Time.deltaTime) > 0.0001f)
        {
            ClearEntered();
        }
        
        lastTimeEntered = Time.time;

        if(!entered)
        {
            entered = true;
            OnEnter();
        }

        // Subclasses ignore this value and compute their own status.
        return nodeStatus;
    }

    /// <summary>
    /// Fires on every tick that ends in Success or Failure, not only the first one. Running fires
    /// neither callback, and the callbacks' return values are discarded.
    /// </summary>
    protected void CheckStatus()
    {
        if(nodeStatus == BehaviourNodeStatus.Success)
        {
            OnSuccess();
        }
        if(nodeStatus == BehaviourNodeStatus.Failure)
        {
            OnFail();
        }
    }

    public virtual void AddChild(BehaviourNode child) { children.Enqueue(child); }

    public void SetComputation(Computation method)
    {
        computationFunction = method;
    }

    public BehaviourNodeStatus CallComputation()
    {
        if(computationFunction != null)
        {
            return computationFunction();
        }
        else
        {
            return BehaviourNodeStatus.Success;
        }
    }
    public void SetOnStartMethod(Computation method)
    {
        onStartFunction = method;
    }

    public BehaviourNodeStatus OnEnter()
    {
        if(onStartFunction != null)
        {
            return onStartFunction();
        }
        else
        {
            return BehaviourNodeStatus.Success;
        }
    }

    public void SetOnSuccessMethod(Computation method)
    {
        onSuccessFunction = method;
    }

    private BehaviourNodeStatus OnSuccess()
    {
        if(onSuccessFunction != null)
        {
            return onSuccessFunction();
        }
        else
        {
            return BehaviourNodeStatus.Success;
        }
    }

    public void SetOnFailMethod(Computation method)
    {
        onFailFunction = method;
    }

    private BehaviourNodeStatus OnFail()
    {
        if(onFailFunction != null)
        {
            return onFailFunction();
        }
        else
        {
            return BehaviourNodeStatus.Success;
        }
    }

    protected void ClearEntered()
    {
        entered = false;
    }

	
}
