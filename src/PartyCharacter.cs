/// <summary>
/// The hero a party member plays: type is its class id; the item ids are in ItemType order.
/// </summary>
public class PartyCharacter
{
    public int id;
    public int type;
    public int level;
    public int[] visibleSkills;
    public int[] visibleItems;

    public PartyCharacter(int id, int type, int level, int[] visibleSkills, int[] visibleItems)
    {
        this.id = id;
        this.type = type;
        this.level = level;
        this.visibleSkills = visibleSkills;
        this.visibleItems = visibleItems;
    }
}
