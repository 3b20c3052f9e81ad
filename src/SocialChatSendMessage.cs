/*
 * Sends the typed text to the current chat channel, with the channel choosing a destination
 * string. The text is wrapped in a STANDART Message with the current user's id and name,
 * serialized to JSON and posted. Failures come back through the callback as red notifications. The
 * input is cleared right after posting, without waiting for the reply.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using HTTP;

public class SocialChatSendMessage : MonoBehaviour
{
    [SerializeField]
    private SocialChatSection _parentView;
    [SerializeField]
    private Button _sendButton;
    [SerializeField]
    private InputField _messageInput;
    
    void Start()
    {
    }

    void Update()
    {
    }

    public void OnButton()
    {
        // If the channel is none of ALL, CLAN or PARTY, dest stays null and the message is posted
        // with no destination.
        string dest = null;

        if (ChatManager.Instance.currentChannel == (int)ChatManager.Channels.ALL)
        {
            dest = "global:all";
        }
        else if (ChatManager.Instance.currentChannel == (int)ChatManager.Channels.CLAN)
        {
            // A clan id of 42 gives the destination "clan:42".
            dest = "clan:" + ClanManager.Instance.playerClanId;
        }
        else if (ChatManager.Instance.currentChannel == (int)ChatManager.Channels.PARTY)
        {
            if (PartyManager.currentParty == null)
            {
                string text = "You're not in a party!";
                UINotification.Add(text, Color.red);
                // Returning here leaves the typed text in the input field.
                return;
            }

            dest = "party:" + PartyManager.currentParty.id;
        }

        string jsonMsg = JsonConvert.SerializeObject(new Message(
            (int)MType.STANDART, dest, _messageInput.text, EraDB.GameDatabase.CurrentUserID, EraDB.GameDatabase.CurrentUserName, 0));

        EraDB.GameDatabase.Post("https://api.game-service.example/message", jsonMsg
        , delegate (Request resp)
        {
            if (resp.exception == null)
            {
                if (resp.response.message == "OK")
                {
                    string text = "Message request sent " + resp.response.Text;
                }
                else
                {
                    // Any reply other than OK is read as an ErrorResponse body, and its
                    // errorMessage is shown.
                    ErrorResponse eresponse = JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text);
                    string text = "Message Failed! " + eresponse.errorMessage;
                    UINotification.Add(text, Color.red);
                }
            }
            else
            {
                string text = "Party finding failed." + resp.exception.Message;
                UINotification.Add(text, Color.red);
            }
        }, false, false);

        _messageInput.text = string.Empty;
    }
}
