/// <summary>
/// Outcome a node reports: succeeded, failed, or still running.
/// </summary>
public enum BehaviourNodeStatus
{
    Success,
    Failure,
    Running
}
