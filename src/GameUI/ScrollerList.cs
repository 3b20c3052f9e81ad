/*
 * Base list behind the scroll-snap menus. Data copies the given rows, reloads the scroller and
 * shows the arrow buttons, and subclasses supply GetCellView to build each page.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace GameUI
{
	public class ScrollerList : MonoBehaviour
	{
		protected ScrollRect _scrollrect;

		protected EnhancedUI.SmallList<Data> _data;
		public virtual EnhancedUI.SmallList<Data> Data 
		{
			set 
			{
				_data = new EnhancedUI.SmallList<Data>();
				for(int i=0;i<value.Count;i++)
				{
					_data.Add(value[i]);
				}
				scroller.ReloadData(this);
				// Both arrows are shown only when exactly two are assigned.
				if(arrowButtons != null && arrowButtons.Length == 2)
				{
					arrowButtons[0].SetActive(true);
					arrowButtons[1].SetActive(true);
				}

			}
		}

		public ScrollSnapRect scroller;
		public GameObject[] arrowButtons;

		protected virtual void Awake()
		{
			_scrollrect = GetComponent<ScrollRect>();
			// The ScrollRect may sit on this object or on a child.
			if(_scrollrect == null)
			{
				_scrollrect = GetComponentInChildren<ScrollRect>();
			}
			// Starts empty, so GetNumberOfCells returns 0 before any data is set.
			_data = new EnhancedUI.SmallList<Data>();
		}

		protected virtual void Start()
		{
		}

		ScrollerButton[] FindButtonChilds()
		{
			return _scrollrect.content.GetComponentsInChildren<ScrollerButton>();
		}

		public int GetNumberOfCells()
		{
			return _data.Count;
		}

		#region Cell View Event Handlers
		public virtual GameObject GetCellView(int dataIndex, int cellIndex)
		{
			return null;
		}
		#endregion

	}
}
