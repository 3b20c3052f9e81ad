/*
 * Holds one news entry. SanitizeContent turns its HTML content into plain text by converting
 * breaks, stripping tags, collapsing whitespace and restoring apostrophes.
 */
using UnityEngine;
using System.Text.RegularExpressions;

[System.Serializable]
public class NewsItem 
{
	public string title;
	public string content;
	public string link;

	public void SanitizeContent()
	{
		string withBreaks = content.Replace("<br />", "\n");
		string withoutTags = Regex.Replace(withBreaks, "<[^>]+>|&nbsp;", string.Empty).Trim();
		string collapsed = Regex.Replace(withoutTags, "\\s{2,}", " ");

		content = collapsed.Replace("&#039;", "'");
	}
}
