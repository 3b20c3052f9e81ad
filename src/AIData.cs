/// <summary>
/// AI ids; an AIType is an AIManager.NPCType number (a deployable is the healing crystal NPC).
/// </summary>
public static class AIData
{
    public enum AIType
    {
        Deployable = 3
    }
}
