/*
 * Keeps a grid's content rect tall enough for its children. Whenever the child count changes, it
 * recalculates the height from the number of rows, the cell height, the padding and the spacing.
 */
using UnityEngine;

using UnityEngine.UI;

public class UIResizeHScrollBar : MonoBehaviour
{
	[SerializeField]
	private RectTransform content;
	[SerializeField]
	private GridLayoutGroup gridSettings;

	private int lastChildCount = -1;

	void OnEnable()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (lastChildCount != content.childCount)
		{
			lastChildCount = content.childCount;

			// With 7 children and a constraintCount of 3, this gives 3 rows, and the height
			// becomes 3 cell heights plus top and bottom padding plus 2 spacings.
			int rowPer = Mathf.CeilToInt((float)content.childCount / (float)gridSettings.constraintCount);

			float scrollMaxHeight = (gridSettings.cellSize.y * rowPer) + gridSettings.padding.top + gridSettings.padding.bottom + (gridSettings.spacing.y * (rowPer - 1));

			content.sizeDelta = new Vector2(content.sizeDelta.x, scrollMaxHeight);
		}
	}
}
