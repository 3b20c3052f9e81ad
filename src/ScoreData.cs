/// <summary>
/// A clan's summary row from the server. type is 0 for a public clan and 1 for a private one.
/// </summary>
public class ScoreData
{
    public int id;
    public string name;
    public string motto;
    public int ownerId;
    public int rank;
    public int medals;
    public int members;
    public int maxMembers;
    public int type;

    public bool IsPublic()
    {
        return type == 0;
    }

    public static int SetPublic(bool isPublic)
    {
        return isPublic ? 0 : 1;
    }
}
