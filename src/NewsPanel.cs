/*
 * Opens the game's website or community forums in the system browser from the panel's link
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ERA;

public class NewsPanel : MonoBehaviour 
{
	[SerializeField]
	private NewsContentCreator _creator;

	[SerializeField]
	private List<Button> _newsButtonList = new List<Button>();

	private void OnEnable()
	{
		
	}

	private void Start()
	{
		
	}

	public void OnWebsiteClick()
	{
		Application.OpenURL("http://www.game-site.example");
	}

	public void OnForumsClick()
	{
		Application.OpenURL("http://community.game-site.example");
	}
}
