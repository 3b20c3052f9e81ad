/*
 * Shows one line of kill or capture text for showTime seconds. ShowAnnouncement builds the text
 * from the achievement type, shows it and restarts the hide coroutine, which hides the text when
 * its wait ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIInGameAnnouncement : MonoBehaviour
{
    private static UIInGameAnnouncement _instance;
    public static UIInGameAnnouncement instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<UIInGameAnnouncement>();
            }
            return _instance;
        }
    }

    [SerializeField] private Text announcementText;
    [SerializeField] private float showTime = 3f;

    void Awake()
    {
        announcementText.gameObject.SetActive(false);
    }

    // A new announcement replaces the one showing and restarts its time.
    public void ShowAnnouncement(string who, InGameAchievmentType type, string name)
    {
        // Types with no case below show an empty line. name is used only for SingleKill and
        // CapturePoint.
        string text = string.Empty;
        switch (type)
        {
            case InGameAchievmentType.SingleKill: text = who + " killed " + name; break;
            case InGameAchievmentType.DoubleKill: text = who + ": Double Kill!"; break;
            case InGameAchievmentType.TripleKill: text = who + ": Triple Kill!"; break;
            case InGameAchievmentType.UltraKill: text = who + ": Ultra Kill!"; break;
            case InGameAchievmentType.Rampage: text = who + ": Rampage!"; break;
            case InGameAchievmentType.CapturePoint: text = who + " captured " + name; break;
        }
        announcementText.gameObject.SetActive(true);
        announcementText.text = text;
        // Stopping by name works only because the coroutine is also started by name. This keeps an
        // older timer from hiding the new text early.
        StopCoroutine("HideAfterTime");
        StartCoroutine("HideAfterTime");
    }

    IEnumerator HideAfterTime()
    {
        yield return new WaitForSeconds(showTime);
        announcementText.gameObject.SetActive(false);
    }
}
