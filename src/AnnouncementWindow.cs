/*
 * Fetches an announcement from the game service and shows its title and text in this window, or
 * shows caller-supplied text through ShowCustomAnnouncement; OnMore opens the stored link. The
 * request callback keeps the last title it displayed and skips any response with the same title,
 * so repeated fetches of one announcement reopen the window only once. Failed requests that carry
 * a message, and every disabling of the window, switch the reward's unlocked particle back on.
 * Instance is looked up in the scene on first use and then cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class AnnouncementWindow : MonoBehaviour
{
    public Text titleText;
    public Text announceText;
    public Image announceImage;
    public Button moreButton;
    /// <summary>
    /// Starts empty, so a first announcement whose title is also empty matches here and is never
    /// shown; any other first title is shown.
    /// </summary>
    private string lastTitle = string.Empty;
    /// <summary>
    /// Filled from the announcement's link, or emptied by ShowCustomAnnouncement, and read only by
    /// OnMore.
    /// </summary>
    private string moreLink;
    private static AnnouncementWindow instance;

    /// <summary>
    /// Runs whenever the window is hidden, so the reward particle comes back however the window was
    /// closed.
    /// </summary>
    private void OnDisable()
    {
        Reward.Instance.SetActiveUnlockedParticle(true);
    }

    public static AnnouncementWindow Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AnnouncementWindow>();
            }
            return instance;
        }
    }

    public void GetAnnouncement()
    {
        string nubucksURL = ("https://api.game-service.example/announce/");
        EraDB.GameDatabase.Get(nubucksURL, delegate (HTTP.Request resp)
        {
            if (resp.exception == null)
            {
                // Success is judged by the status message text "OK", not by a numeric status code.
                if (resp.response.message == "OK")
                {
                    Debug.Log("Get Announcement Successful! " + resp.response.Text);
                    Announcement data = JsonConvert.DeserializeObject<Announcement>(resp.response.Text);
                    // Example: two fetches both returning title "Patch notes" leave the second one
                    // here, so the window is not reactivated even if the player closed it.
                    if (data.title.Equals(lastTitle))
                    {
                        return;
                    }
                    lastTitle = data.title;
                    titleText.text = data.title;
                    announceText.text = data.announcement;
                    moreLink = data.link;
                    this.gameObject.SetActive(true);
                }
                else
                {
                    // A non-OK body is read as an ErrorResponse, else the status text stands for its
                    // errorMessage. Only a non-empty errorMessage switches the particle back on.
                    ErrorResponse eResp = ErrorResponse.Of(resp.response);
                    if (!String.IsNullOrEmpty(eResp.errorMessage))
                    {
                        string errorMsg = ("Get Announcement Failed! " + eResp.errorMessage);
                        Debug.Log(errorMsg);
                        Reward.Instance.SetActiveUnlockedParticle(true);
                    }
                }
            }
            else
            {
                Debug.Log("Get Announcement Failed! " + resp.exception.Message);
                // The particle is restored only when the exception has a non-empty message;
                // otherwise the failure is just logged.
                if (!String.IsNullOrEmpty(resp.exception.Message))
                {
                    string errorMsg = ("Get Announcement Failed! " + resp.exception.Message);
                    Debug.Log(errorMsg);
                    Reward.Instance.SetActiveUnlockedParticle(true);
                }
            }
        }, false);
    }

    /// <summary>
    /// Leaves lastTitle untouched, so a later server announcement is still compared with the last
    /// server title, not with this one.
    /// </summary>
    public void ShowCustomAnnouncement(string title, string text)
    {
        titleText.text = title;
        announceText.text = text;
        moreLink = String.Empty;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Coroutine, to be run with StartCoroutine: waits for the download, then builds a sprite over
    /// the full texture with its pivot at the bottom-left (Vector2.zero). If no texture arrives,
    /// the current image is left as it is.
    /// </summary>
    private IEnumerator LoadImage(string link)
    {
        var imageURLWWW = new WWW(link);
        yield return imageURLWWW;
        if (imageURLWWW.texture != null)
        {
            var sprite = new Sprite();
            sprite = Sprite.Create(imageURLWWW.texture,
                new Rect(0f, 0f, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
            this.announceImage.sprite = sprite;
        }
        yield return null;
    }

    public void OnMore()
    {
        try
        {
            // Any exception from opening the link is caught and discarded.
            Application.OpenURL(moreLink);
        }
        catch (Exception e)
        {
        }
    }
}
