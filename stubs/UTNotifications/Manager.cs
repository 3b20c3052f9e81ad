// Stand-in of UTNotifications' Manager: no device notifications here; it initializes and shows nothing.
using UnityEngine;

namespace UTNotifications
{
    public class Manager : MonoBehaviour
    {
        static Manager instance;

        public static Manager Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<Manager>() ?? new GameObject("UTNotificationsManager").AddComponent<Manager>();
                return instance;
            }
        }

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) => true;
    }
}
