/*
 * A persistent singleton that keeps the name entered on the login screen. The login button passes
 * the input field's text to LoginButtonClicked, which stores it and loads scene index 1; later
 * scenes read it back through GetPlayerName.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class LocalPlayerInfo : MonoBehaviour
{
    private static LocalPlayerInfo instance;
    public Button loginButton;
    public InputField nameInput;

    private string playerName;

    public static LocalPlayerInfo Instance
    {
        get
        {
            // Found lazily on first access; null if no instance is loaded.
            if (instance == null)
            {
                instance = FindObjectOfType<LocalPlayerInfo>();
            }

            return instance;
        }
    }

    void Awake()
    {
        // Survives scene loads and is registered in UILobbyController's list, so
        // UILobbyController.Instance must already exist when this Awake runs.
        DontDestroyOnLoad(this.transform.gameObject);
        UILobbyController.Instance.dontDestroyObjects.Add(this.transform.gameObject);
        loginButton.onClick.AddListener(() =>
        {
            LoginButtonClicked(nameInput.text);
        });
    }

    public void LoginButtonClicked(string toName)
    {
        // An empty name is ignored, so nothing loads until text is entered.
        if (toName == string.Empty)
        {
            return;
        }

        this.playerName = toName;
        StartCoroutine(this.LoadLobbyScene());
    }

    public IEnumerator LoadLobbyScene()
    {
        // A zero wait still defers the level load to a later frame instead of running it inside
        // the click handler.
        yield return new WaitForSeconds(0.0f);
        Application.LoadLevel(1);
    }

    public string GetPlayerName()
    {
        return this.playerName;
    }
}
