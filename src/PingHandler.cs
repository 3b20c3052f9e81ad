/// <summary>
/// Keeps a ring of the last four pings, all starting at 999, and averages every slot, so early
/// averages run high: a single ping of 50 averages 761.75.
/// </summary>
public class PingHandler
{
    int pingIndex = 0;
    int[] pings = new int[4];

    public PingHandler()
    {
        pingIndex = 0;
        for (int i = 0; i < pings.Length; i++)
        {
            pings[i] = 999;
        }
    }

    public void AddPing(int ping)
    {
        pings[pingIndex] = ping;
        pingIndex++;
        if (pingIndex >= pings.Length)
        {
            pingIndex = 0;
        }
    }

    public float AveragePing()
    {
        float average = 0;
        for (int i = 0; i < pings.Length; i++)
        {
            average += pings[i];
        }
        return average / pings.Length;
    }
}
