/*
 * Developer shortcuts for the lobby: keys F1 to F4 and 1 to 3 each trigger one test action. Most
 * actions serialize a request with Json.NET, often built from HeroData.Instance.charId, and post
 * it through EraDB.GameDatabase. Each posting handler first turns on GameUI.LoadScreen with a
 * message and switches it off in the callback on every outcome: a transport exception, a non-OK
 * message or success. Keys 1 and 2 act locally, through RewardManager and SocialPopupNotification.
 */
using UnityEngine;
using HTTP;
using Newtonsoft.Json;

public class LobbyDebugAPI : MonoBehaviour
{
    /// <summary>
    /// Resolved on each access, so every Post goes through whatever EraDB.GameDatabase is at that
    /// moment.
    /// </summary>
    static EraDB GameDatabase { get { return EraDB.GameDatabase; } }
    /// <summary>
    /// The experience value sent by the F3 action; it can be set per scene in the Inspector.
    /// </summary>
    [SerializeField]
    private int _exp = 1000;    

    void Start()
    {
    }

    void Update()
    {
        // GetKeyDown is true only in the frame the key goes down; because of the else-if chain,
        // only the first listed key is handled if several go down together.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            DebugSetGold();
        }
        else if (Input.GetKeyDown(KeyCode.F2))
        {
            DebugSetRuby();
        }
        else if (Input.GetKeyDown(KeyCode.F3))
        {
            DebugSetExp();
        }
        else if (Input.GetKeyDown(KeyCode.F4))
        {
            DebugResetRuby();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // Makes no request; it only bumps RewardManager's current counter.
            RewardManager.Instance.AddCurrentCounter();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            // Builds a local Message and queues it to exercise the popup display.
            Message msg = new Message(0, "This", "Test Popup!", 1, "Sender", 0);
            SocialPopupNotification.Add(msg);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            DebugResetReward();
        }
    }

    private void DebugSetGold()
    {
        // The load screen stays up until the callback, which switches it off on every branch.
        GameUI.LoadScreen.Instance.On("Test! Set gold...");

        int charId = HeroData.Instance.charId;
        // Sets 100000 gold for the current character.
        string data = JsonConvert.SerializeObject(new TestSetGoldRequest(charId, 100000));

        GameDatabase.Post("https://api.game-server.example/test/setgold", data, (resp) =>
        {
            // A non-null exception means no usable response arrived; otherwise the server's
            // message is compared with "OK".
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    string str2 = "Testing! Set Gold successful! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
                else
                {
                    string str2 = "Testing! Set Gold failed! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
            }
            else
            {
                GameUI.LoadScreen.Instance.Off();

                string str = "Testing! Set Gold failed!  " + resp.exception.Message;
            }
        });
    }

    private void DebugSetRuby()
    {
        GameUI.LoadScreen.Instance.On("Test! Set rubies...");

        int charId = HeroData.Instance.charId;        
        // This request carries only the amount, 10000, with no character ID.
        string data = JsonConvert.SerializeObject(new TestSetRubyRequest(10000));

        GameDatabase.Post("https://api.game-server.example/test/setrubies", data, (resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    string str2 = "Testing! Set rubies successful! " + resp.response.Text;                    

                    GameUI.LoadScreen.Instance.Off();
                }
                else
                {
                    string str2 = "Testing! Set rubies failed! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
            }
            else
            {
                GameUI.LoadScreen.Instance.Off();
                string str = "Testing! Set rubies failed!  " + resp.exception.Message;
            }
        });
    }

    private void DebugResetRuby()
    {
        GameUI.LoadScreen.Instance.On("Test! Reset rubies to 0...");

        int charId = HeroData.Instance.charId;
        // Same request and endpoint as the F2 action but with amount 0, so it resets rubies.
        string data = JsonConvert.SerializeObject(new TestSetRubyRequest(0));

        GameDatabase.Post("https://api.game-server.example/test/setrubies", data, (resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    string str2 = "Testing! Set rubies successful! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
                else
                {
                    string str2 = "Testing! Set rubies failed! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
            }
            else
            {
                GameUI.LoadScreen.Instance.Off();
                string str = "Testing! Set rubies failed!  " + resp.exception.Message;
            }
        });
    }

    private void DebugSetExp()
    {
        GameUI.LoadScreen.Instance.On("Test! Set char data...");

        // All values except exp are fixed test numbers; exp comes from the serialized _exp. They
        // are passed to CharacterSaveRequest in the order its constructor takes.
        int id = HeroData.Instance.charId;
        int exp = _exp;
        int gold = 1000000;
        int level = 210;
        int worldMasteryLevel = 199;
        int arenaMasteryLevel = 25;
        int arenaWin = 16;
        int arenaLose = 20;

        string data = JsonConvert.SerializeObject(new CharacterSaveRequest(id, exp, gold, level, 
            worldMasteryLevel, arenaMasteryLevel, arenaWin, arenaLose));

        GameDatabase.Post("https://api.game-server.example/character/data/update", data, (resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    string str2 = "Testing! Set Char successful! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
                else
                {
                    string str2 = "Testing! Set Char failed! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
            }
            else
            {
                GameUI.LoadScreen.Instance.Off();

                string str = "Testing! Set Gold failed!  " + resp.exception.Message;
            }
        });        
    }

    private void DebugResetReward()
    {
        GameUI.LoadScreen.Instance.On("Test! Reset reward...");

        int charId = HeroData.Instance.charId;
        // RewardChestUnlockRequest serves as the body carrying the character ID for the rewards
        // delete request.
        string data = JsonConvert.SerializeObject(new RewardChestUnlockRequest(charId));

        GameDatabase.Post("https://api.game-server.example/rewards/delete", data, (resp) =>
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    string str2 = "Testing! Reset reward successful! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
                else
                {
                    string str2 = "Testing! Reset reward failed! " + resp.response.Text;

                    GameUI.LoadScreen.Instance.Off();
                }
            }
            else
            {
                GameUI.LoadScreen.Instance.Off();
                string str = "Testing! Reset reward failed!  " + resp.exception.Message;
            }
        });
    }
}
