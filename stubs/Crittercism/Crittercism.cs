// Stand-in of the Crittercism crash-reporting SDK: no reporting server here; a handled exception is written to the log.
using System;
using UnityEngine;

public static class Crittercism
{
    public static void LogHandledException(Exception e) => Debug.Log("Crittercism handled exception: " + e.GetType().Name + ": " + e.Message);
}
