// Stand-in of the MediaPlayerCtrl video plugin: a component that plays nothing; Instance finds or creates it.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    static MediaPlayerCtrl instance;

    public static MediaPlayerCtrl Instance
    {
        get
        {
            if (instance == null) instance = FindObjectOfType<MediaPlayerCtrl>() ?? new GameObject("MediaPlayerCtrl").AddComponent<MediaPlayerCtrl>();
            return instance;
        }
    }

    public void Stop() { }
}
