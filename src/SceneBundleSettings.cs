using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-level asset with the bundle and scene names used for loading, the capture points, and the
/// red and blue spawn positions.
/// </summary>
public class SceneBundleSettings : ScriptableObject 
{
    public string sceneAssetBundle;
    public string sceneName;
    //A list of of all CapturePoints and their settings, this is used both by gamemodes
    //where we need to set up specific capture points for the gamemode, and in level
    //editing
    public List<CapturePointSettings> CapturePoints;
    public List<Vector3> RedSpawnPoints;
    public List<Vector3> BlueSpawnPoints;
}

//Used to transfer stats from a level editor to an actual game
[System.Serializable]
public class CapturePointSettings
{
    public Vector3 PointLocation;
    public float PointRadius;

    /// <summary>
    /// Values are stored as given, with no range check on the radius.
    /// </summary>
    public CapturePointSettings(Vector3 pos, float radius)
    {
        PointLocation = pos;
        PointRadius = radius;
    }
}
