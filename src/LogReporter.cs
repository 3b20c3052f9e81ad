/*
 * A persistent singleton that hooks Unity's log callback and sends each distinct error or
 * exception to the game server as a JSON ErrorReport through EraDB.GameDatabase. Any duplicate
 * instance destroys itself, so only one hook is registered.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using HTTP;

public class LogReporter : MonoBehaviour
{
    private static LogReporter instance;
    public static LogReporter Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LogReporter>();
            }

            return instance;
        }
    }
	
    void Awake()
    {
        // Instance resolves through FindObjectOfType, which can return this object; only a
        // different existing instance causes self-destruction.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            Application.RegisterLogCallback(RecordLog);
            // DontDestroyOnLoad keeps this object alive, and its hook registered, across scene
            // loads.
            DontDestroyOnLoad(this);
        }        
    }

    public List<string> reportedErrors = new List<string>(); 
    void RecordLog(string condition, string stacktrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error)
        {
            // Duplicates are detected by condition text alone, so the same message from different
            // stack traces is sent only once per run.
            if (reportedErrors.Contains(condition)) return;
            reportedErrors.Add(condition);
            
            // The body is the log type and seconds since startup, then the message, then the stack
            // trace, separated by CRLF.
            string strBody = type.ToString() + " " + Time.realtimeSinceStartup.ToString() + "\r\n" +                             
                             condition + "\r\n" +                             
                             stacktrace;
            string postData = JsonConvert.SerializeObject(new ErrorReport(strBody));

            // The callback is empty, so a failed post is neither retried nor logged.
            EraDB.GameDatabase.Post("https://api.game-server.example/report/unity/error", postData, (resp) =>
            {
            });
        }
    }
}
