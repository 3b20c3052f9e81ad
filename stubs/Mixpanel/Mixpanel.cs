// Stand-in of the Mixpanel analytics SDK: no analytics server here; each event is written to the log with its properties.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class Mixpanel
{
    public static string Token { get; set; }
    public static void SendEvent(string eventName) => Debug.Log("Mixpanel event: " + eventName);
    public static void SendEvent(string eventName, Dictionary<string, object> properties) =>
        Debug.Log("Mixpanel event: " + eventName + " " + JsonConvert.SerializeObject(properties));
}
