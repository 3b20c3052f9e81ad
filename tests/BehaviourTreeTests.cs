/*
 * Builds small behaviour trees from leaves whose computations return fixed or time-driven
 * statuses, then ticks them after stepping engine time. It checks the statuses that sequences,
 * selectors and repeat nodes report, and when their start, success and fail hooks run.
 */
using UnityEngine;
using Xunit;

public class BehaviourTreeTests : EngineTest
{
    /// <summary>
    /// A fixed status is wrapped in a computation that always returns it.
    /// </summary>
    static BehaviourLeaf Leaf(BehaviourNodeStatus status) => Leaf(() => status);
    static BehaviourLeaf Leaf(BehaviourNode.Computation computation)
    {
        var leaf = new BehaviourLeaf("leaf");
        leaf.SetComputation(computation);
        return leaf;
    }

    [Fact]
    public void SequenceRunsUntilItsTimedLeafSucceedsAndStopsAtAFailure()
    {
        float timer = 0;
        int starts = 0, successes = 0;
        // At 0.25 per step the timer reads 0.25, 0.5 and 0.75 on the first three ticks, giving
        // Running, and 1.0 on the fourth, which is no longer below 1, giving Success.
        var wait = Leaf(() => (timer += Time.deltaTime) < 1f ? BehaviourNodeStatus.Running : BehaviourNodeStatus.Success);
        // The start hook zeroes the timer, so each restart of the leaf begins a fresh one-second
        // wait.
        wait.SetOnStartMethod(() => { starts++; timer = 0; return BehaviourNodeStatus.Success; });
        var sequence = new BehaviourSequence("sequence");
        sequence.AddChild(Leaf(BehaviourNodeStatus.Success));
        sequence.AddChild(wait);
        sequence.SetOnSuccessMethod(() => { successes++; return BehaviourNodeStatus.Success; });
        var root = new BehaviourRoot("root");
        root.AddChild(sequence);

        var seen = new System.Collections.Generic.List<BehaviourNodeStatus>();
        for (int i = 0; i < 6; i++) { Engine.Step(0.25f); seen.Add(root.Tick()); }
        Assert.Equal(new[] { BehaviourNodeStatus.Running, BehaviourNodeStatus.Running, BehaviourNodeStatus.Running,
            BehaviourNodeStatus.Success, BehaviourNodeStatus.Success, BehaviourNodeStatus.Success }, seen);
        // A single start over six ticks shows the leaf is not restarted while it is ticked every
        // step. The three success-hook calls match ticks four to six, because the timer keeps
        // growing past 1.
        Assert.Equal(1, starts);
        Assert.Equal(3, successes);

        // A frame without a tick makes the leaf start over when ticked again.
        Frames(1, 0.25f);
        Engine.Step(0.25f);
        // The reset timer plus one 0.25 step gives 0.25, so the leaf reports Running again.
        Assert.Equal(BehaviourNodeStatus.Running, root.Tick());
        Assert.Equal(2, starts);

        int reached = 0;
        var failing = new BehaviourSequence("failing");
        failing.AddChild(Leaf(BehaviourNodeStatus.Failure));
        failing.AddChild(Leaf(() => { reached++; return BehaviourNodeStatus.Success; }));
        Engine.Step(0.25f);
        // The first child's Failure ends the sequence, so the second child's computation never
        // runs.
        Assert.Equal(BehaviourNodeStatus.Failure, failing.Tick());
        Assert.Equal(0, reached);
    }

    [Fact]
    public void SelectorTakesTheFirstChildThatDoesNotFail()
    {
        int fails = 0, reached = 0;
        var selector = new BehaviourSelector("selector");
        selector.AddChild(Leaf(BehaviourNodeStatus.Failure));
        selector.AddChild(Leaf(BehaviourNodeStatus.Running));
        selector.AddChild(Leaf(() => { reached++; return BehaviourNodeStatus.Success; }));
        Engine.Step(0.1f);
        // The Running second child is returned at once, and the third child is never computed.
        Assert.Equal(BehaviourNodeStatus.Running, selector.Tick());
        Assert.Equal(0, reached);

        var allFail = new BehaviourSelector("allFail");
        allFail.AddChild(Leaf(BehaviourNodeStatus.Failure));
        allFail.AddChild(Leaf(BehaviourNodeStatus.Failure));
        allFail.SetOnFailMethod(() => { fails++; return BehaviourNodeStatus.Success; });
        Engine.Step(0.1f);
        // The fail hook runs once, and its own Success return does not change the selector's
        // Failure result.
        Assert.Equal(BehaviourNodeStatus.Failure, allFail.Tick());
        Assert.Equal(1, fails);
    }

    [Fact]
    public void RepeatNodesRunUntilTheirChildFailsOrSucceeds()
    {
        var status = BehaviourNodeStatus.Success;
        var untilFail = new BehaviourRepeatUntilFail("untilFail");
        untilFail.AddChild(Leaf(() => status));
        var untilSuccess = new BehaviourRepeatUntilSuccess("untilSuccess");
        untilSuccess.AddChild(Leaf(() => status));

        Engine.Step(0.1f);
        // untilFail reports Running while its child succeeds and Success once the child fails;
        // untilSuccess does the reverse, and a Running child leaves both Running.
        Assert.Equal(BehaviourNodeStatus.Running, untilFail.Tick());
        Assert.Equal(BehaviourNodeStatus.Success, untilSuccess.Tick());
        status = BehaviourNodeStatus.Failure;
        Engine.Step(0.1f);
        Assert.Equal(BehaviourNodeStatus.Success, untilFail.Tick());
        Assert.Equal(BehaviourNodeStatus.Running, untilSuccess.Tick());
        status = BehaviourNodeStatus.Running;
        Engine.Step(0.1f);
        Assert.Equal(BehaviourNodeStatus.Running, untilFail.Tick());
        Assert.Equal(BehaviourNodeStatus.Running, untilSuccess.Tick());
    }
}
