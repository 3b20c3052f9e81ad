/*
 * Fills the title and content texts from the assigned NewsItem when the view starts, and opens its
 * link when Read More is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsItemView : MonoBehaviour 
{
	public NewsItem item;

	public Text titleText;
	public Text contentText;
	public Button readMoreButton;

	private void Start()
	{
		if(item != null)
		{
			titleText.text = item.title;
			contentText.text = item.content;
		}
	}

	public void OnReadMoreClicked()
	{
		Application.OpenURL(item.link);
	}
}
