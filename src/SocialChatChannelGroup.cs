/*
 * Component with empty Start and Update, carrying no state or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialChatChannelGroup : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
