/*
 * A serializable list of waypoints, each a position with a pause length. GetAllPoints copies out
 * only the positions, in list order.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WaypointMap
{
    public List<Waypoint> Points = new List<Waypoint>();

    public List<Vector3> GetAllPoints()
    {
        List<Vector3> result = new List<Vector3>();
        for (int i = 0; i < Points.Count; i++)
        {
            result.Add(Points[i].point);
        }

        return result;
    }
}

[System.Serializable]
public class Waypoint
{
    public Vector3 point;
    public float pauseLength;

    /// <summary>
    /// With this constructor pauseLength stays at its default of 0.
    /// </summary>
    public Waypoint(Vector3 p)
    {
        point = p;
    }
}
