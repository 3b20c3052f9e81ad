/*
 * Keeps one chat channel's messages in a list capped at historyLimit, dropping the oldest first,
 * and builds UIChatMessage objects from UIPanelChat's prefabs. OnClick marks the channel as joined
 * and asks UIPanelChat to show it, and ReloadChannel rebuilds a container from the stored list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


//this script is attached to UIChannel Prefab for each channel button
public class UIChannel : MonoBehaviour {
    [SerializeField]
    Text nameText;
    public int channelID;
    public string channelName;
    public List<ChatMessage> msgs;
    public bool isJoined;
    public int historyLimit = 200;


    public void Init(int id, string name, int messagesLimit)
    {
        channelID = id;
        nameText.text = channelName = name;
        historyLimit = messagesLimit;
        // The capacity only preallocates the list; AddMessage enforces the cap.
        msgs = new List<ChatMessage>(historyLimit);
        isJoined = false;
    }
    public void OnClick()
    {
        isJoined = true;
        UIPanelChat.Instance.ShowChannel(channelID);
    }
    public void ReloadChannel(Transform container)
    {
        container.ClearChildren();

        // The rebuild runs as a coroutine on UIPanelChat after this frame, not on this object.
        UIPanelChat.Instance.StartCoroutine(ExtensionMethods.DoAfterThisFrame(()=>{
            foreach (var m in msgs)
            {
                var mObj = GetMessage(m);
                mObj.transform.SetParent(container);
                mObj.transform.ResetLocal();
            }
        }));
    }
    public UIChatMessage AddMessage(ChatMessage msg)
    {
        // With a limit of 200, adding the 201st message first removes the one at index 0.
        if(msgs.Count == historyLimit)
        {
            msgs.RemoveAt(0);
        }
        msgs.Add(msg);
        // The returned object has no parent yet; the caller places it.
        return GetMessage(msg);
	}

	public UIChatMessage GetMessage (ChatMessage msg)
	{
		GameObject obj;
		// Own messages and others' messages use different prefabs.
		if(msg.isMine)
			obj = Instantiate(UIPanelChat.Instance.myMessagePrefab);
		else
		obj = Instantiate(UIPanelChat.Instance.messagePrefab);

		UIChatMessage m = obj.GetComponent<UIChatMessage>();

		m.isMine = msg.isMine;
		m.senderText.text = msg.sender;
		m.messageText.text = msg.message;
		return m;
	}
}
