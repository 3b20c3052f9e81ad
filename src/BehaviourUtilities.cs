/*
 * Returns a new random GUID string, giving each behaviour node its own ID.
 */
using System;
using UnityEngine;

public static class BehaviourUtilities {

    public static string CreateGUID()
    {
        Guid g = Guid.NewGuid();
        return g.ToString();
    }
}
