/*
 * Stores each player's match counters as integers under fixed custom-property keys. Every Add
 * method reads the current value through Get and writes back the sum through Set. Set sends a
 * Hashtable with one key, so the player's other keys stay as they are.
 */
using ExitGames.Client.Photon;

/// <summary>
/// A player's match score (kills), deaths, captures and hero class, kept in the player's custom properties.
/// </summary>
public static class PlayerScoreExtensions
{
    public const string ScoreProp = "score";
    public const string DeathsProp = "deaths";
    public const string ScoreCPProp = "scoreCP";
    public const string CharacterTypeProp = "charType";

    public static void SetScore(this PhotonPlayer player, int score, int deaths, int scoreCP)
    {
        // Writes all three counters in one Hashtable, so score, deaths and captures are
        // overwritten together.
        player.SetCustomProperties(new Hashtable { { ScoreProp, score }, { DeathsProp, deaths }, { ScoreCPProp, scoreCP } });
    }

    /// <summary>
    /// amount may be negative. For example, a score of 5 followed by AddScore(2) writes 7.
    /// </summary>
    public static void AddScore(this PhotonPlayer player, int amount) { Set(player, ScoreProp, player.GetScore() + amount); }
    public static int GetScore(this PhotonPlayer player) { return Get(player, ScoreProp); }

    public static void AddDeath(this PhotonPlayer player) { Set(player, DeathsProp, player.GetDeath() + 1); }
    public static int GetDeath(this PhotonPlayer player) { return Get(player, DeathsProp); }

    public static void AddScoreCP(this PhotonPlayer player) { Set(player, ScoreCPProp, player.GetScoreCP() + 1); }
    public static int GetScoreCP(this PhotonPlayer player) { return Get(player, ScoreCPProp); }

    public static void SetCharacterType(this PhotonPlayer player, int classId) { Set(player, CharacterTypeProp, classId); }
    public static int GetCharacterType(this PhotonPlayer player) { return Get(player, CharacterTypeProp); }

    static void Set(PhotonPlayer player, string key, int value)
    {
        player.SetCustomProperties(new Hashtable { { key, value } });
    }

    static int Get(PhotonPlayer player, string key)
    {
        object value = player.customProperties[key];
        // A key that was never set reads as 0. A stored value that is not a boxed int makes the
        // cast throw.
        return value == null ? 0 : (int)value;
    }
}
