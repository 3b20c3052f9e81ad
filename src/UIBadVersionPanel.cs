/*
 * Shows either the update-required or the update-recommended panel, never both, opens the store
 * page for updating, and hides itself when closed.
 */
using UnityEngine;

public class UIBadVersionPanel : MonoBehaviour
{
	[SerializeField]
	GameObject updateRequiredPanel;
	[SerializeField]
	GameObject updateRecommendedPanel;

	public void ShowPanelRequired()
	{
		gameObject.SetActive(true);
		updateRequiredPanel.SetActive(true);
		updateRecommendedPanel.SetActive(false);
	}

	public void ShowPanelRecommended()
	{
		gameObject.SetActive(true);
		updateRequiredPanel.SetActive(false);
		updateRecommendedPanel.SetActive(true);
	}

	public void UpdateGame()
	{
		Application.OpenURL("market://details?id=com.example.game");
	}

	public void ClosePanel()
	{
		gameObject.SetActive(false);
	}
}
