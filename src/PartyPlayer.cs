/// <summary>
/// A party member as kept in the realtime party data; lastPing is the realtime clock's time of its
/// last sync, in milliseconds.
/// </summary>
public class PartyPlayer
{
    public int id;
    public string name;
    public PartyCharacter character;
    public long lastPing;

    public PartyPlayer(int id, PartyCharacter character, string name)
    {
        this.id = id;
        this.character = character;
        this.name = name;
    }
}
