using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Root of the lobby UI. It and the objects on its keep list live through the load of the battle
/// and back: the lobby hides for the battle and comes back when "Login" loads again, where the
/// reloaded scene's copy of the lobby removes itself.
/// </summary>
public class UILobbyController : MonoBehaviour
{
    const string LobbyScene = "Login";
    const string RateCountKey = "PlayedMatchsToShowRateScreen";

    public List<GameObject> dontDestroyObjects = new List<GameObject>();
    public BattleRecap matchRecap;
    public BattleMatchStarting matchStarting;
    public BattleLevelUpDialog levelUpDialog;
    [SerializeField] private RateGameDialog _rateGameDialog;
    [SerializeField] private int _matchesBeforeRating = 3;
    [SerializeField] private float _returnTimeout = 10f;

    public bool isReturningForMatchSummary;

    private static UILobbyController _instance;

    public static UILobbyController Instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<UILobbyController>();
            return _instance;
        }
    }

    void Awake()
    {
        if (Instance != this)
        {
            // A reloaded lobby scene: the kept lobby returns and this copy goes with its children.
            gameObject.SetActive(false);
            Destroy(gameObject);
            _instance.ShowLobby();
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Hides the lobby for the battle. Kept objects inside it (not inside another kept one) move to
    /// the root first, so they stay active and survive the load.
    /// </summary>
    public void DisableUILobby()
    {
        dontDestroyObjects.RemoveAll(o => o == null);
        foreach (GameObject o in dontDestroyObjects)
        {
            if (o.transform.IsChildOf(transform) && !dontDestroyObjects.Exists(p => p != o && o.transform.IsChildOf(p.transform)))
                o.transform.SetParent(null);
            DontDestroyOnLoad(o);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on a kept object at the end of a match: waits for the lobby scene (loading it when the
    /// battle has not done so within the timeout), then shows the lobby again.
    /// </summary>
    public IEnumerator ResetLobby()
    {
        float giveUp = Time.time + _returnTimeout;
        while (SceneManager.GetActiveScene().name != LobbyScene)
        {
            if (Time.time > giveUp)
            {
                Debug.Log("ResetLobby: no return to the lobby, loading " + LobbyScene);
                SceneManager.LoadScene(LobbyScene);
                giveUp = float.MaxValue;
            }
            yield return null;
        }
        ShowLobby();
    }

    void ShowLobby()
    {
        gameObject.SetActive(true);
        if (isReturningForMatchSummary && matchRecap != null)
        {
            isReturningForMatchSummary = false;
            matchStarting.gameObject.SetActive(false);
            matchRecap.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Counts down the matches left before the rating dialog; it shows when the count reaches 0.
    /// </summary>
    public void PlayedMatch()
    {
        int left = PlayerPrefs.GetInt(RateCountKey, _matchesBeforeRating);
        if (left <= 0) return;
        PlayerPrefs.SetInt(RateCountKey, --left);
        if (left == 0) _rateGameDialog.OpenRateGameDialog();
    }
}
