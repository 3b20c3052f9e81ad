/// <summary>
/// One clan member as the server lists it.
/// </summary>
[System.Serializable]
public class ClanMemberRankItem
{
    public int id;
    public string name;
    public int medals;
    public int globalRank;
}
