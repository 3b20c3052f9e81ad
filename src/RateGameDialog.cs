/*
 * Handles three rating choices, and each one deactivates this dialog: good opens a store page, bad
 * opens the rate-bad screen, and later postpones the prompt.
 */
using System.Security.Policy;
using UnityEngine;
public class RateGameDialog : MonoBehaviour
{
    public RateBadScreen rateBadScreen;
	
    public void RateGameGood()
	{
	    Application.OpenURL("market://details?id=com.getwrecked.game");
	    CloseRateGameDialog();
	}
	
	public void RateGameBad()
	{
	    rateBadScreen.OpenRateBadDialog();
	    CloseRateGameDialog();
	}

    public void RateGameLater()
    {
        // Adds 10 to the stored match count before the prompt returns; GetInt yields 0 when the
        // key is missing, so the first postpone stores 10.
        PlayerPrefs.SetInt("PlayedMatchsToShowRateScreen", PlayerPrefs.GetInt("PlayedMatchsToShowRateScreen") + 10);
        CloseRateGameDialog();
    }
	
	public void OpenRateGameDialog()
	{
	    gameObject.SetActive(true);
	}
	
	public void CloseRateGameDialog()
	{
	    gameObject.SetActive(false);
	}
}
