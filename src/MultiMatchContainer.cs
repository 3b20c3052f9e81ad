using System.Collections.Generic;

/// <summary>
/// A match made of two teams of parties; id names its Photon room and the times are the realtime
/// clock's milliseconds.
/// </summary>
public class MultiMatchContainer
{
    public string id;
    public List<Party> redTeam;
    public List<Party> blueTeam;
    public long lastServerUpdate;
    public long startTime;
    public string currentMatch;
}
