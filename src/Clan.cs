/// <summary>
/// A clan: its summary as the server sends it and its members.
/// </summary>
public class Clan
{
    public ScoreData description;
    public ClanMemberRankItem[] members;
}
