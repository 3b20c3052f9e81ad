/*
 * Carries one notification's message text and the colour it is shown in.
 */
using UnityEngine;

public class NotificationData
{
    public string messageText;
    public Color messageColor;
}
