using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
	/// <summary>
	/// Snapping pager over a ScrollerList: one page per cell of the list, currentPage is the one in
	/// view, and a page is told when it becomes current.
	/// </summary>
	public class ScrollSnapRect : MonoBehaviour
	{
		[SerializeField] Transform content;

		public List<ScrollerButton> pages = new List<ScrollerButton>();
		public int currentPage;

		/// <summary>
		/// Replaces the pages with new cells from the list and shows the first one.
		/// </summary>
		public void ReloadData(ScrollerList list)
		{
			foreach (ScrollerButton page in pages)
			{
				if (page != null) Destroy(page.gameObject);
			}
			pages.Clear();
			for (int i = 0; i < list.GetNumberOfCells(); i++)
			{
				GameObject cell = list.GetCellView(i, i);
				cell.transform.SetParent(content, false);
				pages.Add(cell.GetComponent<ScrollerButton>());
			}
			currentPage = 0;
			if (pages.Count > 0) pages[0].OnPageSelected();
		}

		public void NextScreen()
		{
			GoToPage(currentPage + 1);
		}

		public void PreviousScreen()
		{
			GoToPage(currentPage - 1);
		}

		void GoToPage(int page)
		{
			if (page < 0 || page >= pages.Count) return;
			currentPage = page;
			pages[page].OnPageSelected();
		}
	}
}
