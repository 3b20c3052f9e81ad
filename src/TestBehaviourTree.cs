/*
 * Builds a small tree once in Start and ticks its root every frame. A main sequence runs a
 * sub-sequence (an A leaf, an S leaf and a 10-second timer leaf) and then a done leaf. The A, S
 * and done leaves always return Success without reading input. The tree therefore returns Running
 * for about ten seconds and Success from then on.
 */
using UnityEngine;

/* Building a behaviour tree
    Main Sequence Node
            |                           \.....\---------DONE------/...../
            |    sub sequence node                            /
        press A                \           /
                        Press S         10 seconds
*/
public class TestBehaviourTree : MonoBehaviour {
    BehaviourRoot rootNode = new BehaviourRoot("rootNode");
    /// <summary>
    /// Elapsed seconds of the timer leaf; Reach10SecondsStart resets it when the leaf is entered.
    /// </summary>
    float timer;
    float maxTime;

    private void Start()
    {
        //left branch/first sequence node

        //pressingALeaf
        BehaviourLeaf pressedA = new BehaviourLeaf("pressedALeaf");
        pressedA.SetComputation(PressedA);
        


        //pressingSLeaf
        BehaviourLeaf pressedS = new BehaviourLeaf("pressedBLeaf");
        pressedS.SetComputation(PressedS);
        



        //10seconds
        BehaviourLeaf time10 = new BehaviourLeaf("countLeaf");
        time10.SetComputation(Reach10Seconds);
        // The start method runs only when the leaf is entered after not being ticked on the
        // previous frame, so the timer resets once at the start of a continuous run.
        time10.SetOnStartMethod(Reach10SecondsStart);

        //sub sequence node
        BehaviourSequence subSeq = new BehaviourSequence("subSequence");        
        subSeq.AddChild(pressedA);
        subSeq.AddChild(pressedS);
        subSeq.AddChild(time10);




        //node that has to be executed after countLeaf
        BehaviourLeaf doneNode = new BehaviourLeaf("doneLeaf");
        doneNode.SetComputation(Done);



        //last
        BehaviourSequence sequenceNode = new BehaviourSequence("mainSequence");
        sequenceNode.AddChild(subSeq);
        sequenceNode.AddChild(doneNode);


        //adding to root 
        rootNode.AddChild(sequenceNode);
    }

    private void Update()
    {
        // The sequences re-tick every child each frame, so the timer leaf stays entered and its
        // timer keeps growing past maxTime, returning Success on every later tick.
        rootNode.Tick();
    }

    private BehaviourNodeStatus PressedA()
    {
        return BehaviourNodeStatus.Success;
    }

    private BehaviourNodeStatus PressedS()
    {
        return BehaviourNodeStatus.Success;
    }

    private BehaviourNodeStatus Done()
    {
        return BehaviourNodeStatus.Success;
    }

    private BehaviourNodeStatus Reach10SecondsStart()
    {
        timer = 0;
        maxTime = 10;
        return BehaviourNodeStatus.Success;
    }
    private BehaviourNodeStatus Reach10Seconds()
    {
        // At 60 fps the timer grows by about 0.0167 per tick and reaches 10 after about 600 ticks.
        timer += Time.deltaTime;

        //still going on
        if(timer < maxTime)
        {
            return BehaviourNodeStatus.Running;

        }
        else
        {
            return BehaviourNodeStatus.Success;
        }
    }
}
