/*
 * Chat panel with a channel list tab and a message tab. Start builds the list one frame later: a
 * header plus four generated UIChannel entries with IDs 0 to 3. ShowChannel switches to the
 * message tab and reloads a channel into the message container only when it differs from the last
 * one shown. A sent message is added locally right away, then handed to SendMessage. Received
 * messages from the current user are dropped, since they were already added. AddMessage routes
 * each message to its joined channel and shows it only if that channel is selected.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class UIPanelChat : MonoBehaviour
{
	public GameObject channelHeaderPrefab;
	public GameObject channelPrefab;
	public GameObject messagePrefab;
	public GameObject myMessagePrefab;

	[SerializeField]
	private Toggle messageToggle;
	[SerializeField]
	private GameObject messageTab;
	[SerializeField]
	private Transform messageContainer;

	[SerializeField]
	private Toggle channelToggle;
	[SerializeField]
	private GameObject channelTab;
	[SerializeField]
	private Transform channelContainer;

	[SerializeField]
	private InputField messageText;
	[SerializeField]
	private GameObject messageSendButton;

	public List<UIChannel> channels;

	/// <summary>
	/// -1 means no channel yet, so the first ShowChannel always reloads, because channel IDs start
	/// at 0.
	/// </summary>
	public int selectChannelID = -1; // lastSelectedChannelID

	private static UIPanelChat instance;
	public static UIPanelChat Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<UIPanelChat>();
			}
			return instance;
		}
	}
	
	public void Start()
	{
		channels = new List<UIChannel>();
		GetChannelsList();
	}

	public void GetChannelsList()
	{
		this.channelContainer.ClearChildren();
		// Entries are created after this frame, so channels stays empty until then.
		this.StartCoroutine(ExtensionMethods.DoAfterThisFrame(() =>
		   {
			    GameObject headerObj = Instantiate(this.channelHeaderPrefab) as GameObject;
				headerObj.transform.SetParent(this.channelContainer);
				headerObj.transform.ResetLocal();

			    int count = 4;   // fake data
			    for (int i = 0 ; i < count ; i++)
			    {
				    GameObject chanObj = Instantiate(this.channelPrefab) as GameObject;
				    channels.Add(chanObj.GetComponent<UIChannel>());
				    // Example: i = 2 gives channel ID 2 named "Get-Wrecked 2".
				    chanObj.GetComponent<UIChannel>().Init(i, "Get-Wrecked " + i, 10);
				    chanObj.transform.SetParent(this.channelContainer);
				    chanObj.transform.ResetLocal();
			    }
		   })
		);
	}
	
	public void ShowChannel(int id)
	{
		// Sets both toggles so the tabs match the message view.
		channelToggle.isOn = false;       // block one frame
		messageToggle.interactable = true;// block one frame
		messageToggle.isOn = true;        // block one frame
		channelTab.SetActive(false);
		messageTab.SetActive(true);
		messageText.gameObject.SetActive(true);
		messageSendButton.SetActive(true);

		// minimize cpu/memory 
		if (selectChannelID != id)
		{
			channels.Find(ch => ch.channelID == id).ReloadChannel(messageContainer);
		}
		selectChannelID = id;
	}

	public void SwitchChatChannelTab(Toggle t)
	{
		// Acts only on the toggle being turned on, so the other toggle's "off" event does not flip
		// the tabs back.
		if (t.isOn)
		{
			channelTab.SetActive(true);
			messageTab.SetActive(false);
			messageSendButton.SetActive(false);
			messageText.gameObject.SetActive(false);
		}
	}

	public void SwitchChatMessageTab(Toggle t)
	{
		if (t.isOn)
		{
			channelTab.SetActive(false);
			messageTab.SetActive(true);
			messageSendButton.SetActive(true);
			messageText.gameObject.SetActive(true);
		}
	}

	public void SendButton_OnClick()
	{
		// The final true marks the message as the user's own.
		ChatMessage message = new ChatMessage(selectChannelID, EraDB.GameDatabase.CurrentUserName, messageText.text, true);
		AddMessage(message);
		
		// pass message to Socket , Xmpp or SignalR ...
		SendMessage(message);
	}

	/// <summary>
	/// Socket, SignalR ... 
	/// </summary>
	/// <param name="msg"></param>
	public void SendMessage(ChatMessage msg)
	{
	}

	/// <summary>
	/// Socket, SignalR ... 
	/// </summary>
	/// <param name="msg"></param>
	public void ReceiveMessage(ChatMessage msg)
	{
		// isMine is recomputed from the sender, whatever the incoming flag said; own echoes would
		// otherwise appear twice.
		msg.isMine = (msg.senderID == EraDB.GameDatabase.CurrentUserID);
		if (msg.isMine) return;

		AddMessage(msg);
	}

	public void AddMessage(ChatMessage msg)
	{
		// Messages for unknown or unjoined channels are dropped without notice.
		UIChannel channel = channels.Find(ch => ch.channelID == msg.channelID && ch.isJoined);
		
		if (channel != null)
		{
			UIChatMessage cM = channel.AddMessage(msg);
			// A message for another channel stays with that channel only and is not placed in the
			// visible container.
			if (selectChannelID == msg.channelID)
			{
				cM.transform.SetParent(messageContainer);
				cM.transform.ResetLocal();
			}
		}
	}
}
