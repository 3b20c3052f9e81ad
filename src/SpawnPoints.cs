using System;
using UnityEngine;

/// <summary>
/// Stores spawn areas for the red and blue teams.
/// </summary>
public class SpawnPoints : MonoBehaviour
{
    /// <summary>
    /// Gets a random spawn position for the given team, or Vector3.zero if there is none.
    /// </summary>
    /// <param name="t">Team to spawn</param>
    public Vector3 this[PunTeams.Team t]
    {
        get
        {
            if (t == PunTeams.Team.red)
                return RedSpawnPoints != null && RedSpawnPoints.Length > 0 ? RedSpawnPoints[UnityEngine.Random.Range(0, RedSpawnPoints.Length)] : Vector3.zero;
            if (t == PunTeams.Team.blue)
                return BlueSpawnPoints != null && BlueSpawnPoints.Length > 0 ? BlueSpawnPoints[UnityEngine.Random.Range(0, BlueSpawnPoints.Length)] : Vector3.zero;

            // Teams other than red and blue spawn at the origin.
            return Vector3.zero;
        }
    }
	
    /// <summary>
    /// Position array for Red team spawns.
    /// </summary>
    [SerializeField]
    public Vector3[] RedSpawnPoints;
    /// <summary>
    /// Position array for blue team spawns.
    /// </summary>
    [SerializeField]
    public Vector3[] BlueSpawnPoints;
}
