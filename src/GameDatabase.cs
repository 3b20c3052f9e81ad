using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;
using PeltaVo = EraDB;

public static class GameDatabase
{
    /// <summary>
    /// Stays empty until the login request succeeds, so lookups before then throw
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, string> gameData = new Dictionary<string, string>();

    /// <summary>
    /// Request all game data from the server and store it in the dictionary when a response is received.
    /// </summary>
    public static void UpdateGameDataFromLogin()
    {
        // Establish target URL
        string url = "https://api.game-service.example/game/configs/all";

        Action<HTTP.Request> NewResponse = delegate(HTTP.Request resp)
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    // A successful response replaces the whole dictionary; on failure the old
                    // contents are kept.
                    gameData = JsonConvert.DeserializeObject<Dictionary<string, string>>(resp.response.Text);
                }
                else
                {
                    //game data is CRITICAL, show an error if it doesn't work
                    ErrorResponse errorResponse = ErrorResponse.Of(resp.response);

                    if(!string.IsNullOrEmpty(errorResponse.errorMessage))
                    {
                        string msg = "Get All Game Data Failed! " + errorResponse.errorMessage;
                        UINotification.Add(msg, Color.red);
                    }
                }
            }
            else
            {
                //game data is CRITICAL, show an error if it doesn't work
                if (!string.IsNullOrEmpty(resp.exception.Message))
                {
                    string msg = "Get All Game Data Failed! " + resp.exception.Message;
                    UINotification.Add(msg, Color.red);
                }
            }
        };

        //start the request
        PeltaVo.GameDatabase.Get(url, NewResponse, false);
    }

    /// <summary>
    /// Retrieve game data based on passed key. 
    /// </summary>
    /// <param name="id">Key for value in the game data dictionary</param>
    /// <returns>Value for the data pair</returns>
    public static string GetGameData(string id)
    {
        //return the data piece from the dictionary
        return gameData[id];
    }

    /// <summary>
    /// Gets the entire game data dictionary.
    /// </summary>
    /// <returns>String, String Dictionary (game data pairs)</returns>
    public static Dictionary<string, string> GetAllGameData()
    {
        //return the entire dictionary
        return gameData;
    }
}
