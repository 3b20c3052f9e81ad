// Stand-in of the community PlayerPrefsX script: bools as 0/1 ints and arrays as JSON strings, kept in PlayerPrefs.
using Newtonsoft.Json;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetBool(string name, bool value) { PlayerPrefs.SetInt(name, value ? 1 : 0); return true; }
    public static bool GetBool(string name, bool defaultValue) => PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) == 1 : defaultValue;
    /// <summary>
    /// The real PlayerPrefsX saves arrays as Base64-encoded bytes, which these JSON reads cannot
    /// load.
    /// </summary>
    public static bool SetIntArray(string key, int[] intArray) { PlayerPrefs.SetString(key, JsonConvert.SerializeObject(intArray)); return true; }
    public static int[] GetIntArray(string key) => JsonConvert.DeserializeObject<int[]>(PlayerPrefs.GetString(key, "[]")) ?? new int[0];
    public static bool SetStringArray(string key, string[] stringArray) { PlayerPrefs.SetString(key, JsonConvert.SerializeObject(stringArray)); return true; }
    public static string[] GetStringArray(string key) => JsonConvert.DeserializeObject<string[]>(PlayerPrefs.GetString(key, "[]")) ?? new string[0];
}
