/*
 * Feeds the hero list scroller. Setting Data replaces the rows, rebuilds the pages and later
 * records them in the hero button group. GetCellView turns each row into a hero button or an
 * add-hero button, chosen by its data type.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace GameUI
{
	public class ScrollerCharList : ScrollerList
	{
		public MenuCharBtn cellViewPrefab;
		public MenuCharAddBtn cellViewAddBtnPrefab;

		public override EnhancedUI.SmallList<Data> Data 
		{
			set 
			{

				_data = new EnhancedUI.SmallList<Data>();
				// The array gets one slot per row, add rows included, and its entries stay null
				// until the delayed fill below.
				UIHeroCustomizeMenu.Instance.charBtnGroup.buttons = new MenuCharBtn[value.Count];
				for(int i=0;i<value.Count;i++)
				{
					_data.Add(value[i]);
				}
				scroller.ReloadData(this);

				// After 0.15 seconds, slot i gets scroller.pages[i]; pages that are not a
				// MenuCharBtn, such as the add button, leave the slot null.
				UILobbyController.Instance.StartCoroutine(ExtensionMethods.DoAfterSeconds(0.15f, () =>
				{
					for(int i = 0; i < value.Count; ++i)
						UIHeroCustomizeMenu.Instance.charBtnGroup.buttons[i] = scroller.pages[i] as MenuCharBtn;
				}));

				if(arrowButtons != null && arrowButtons.Length == 2)
				{
					arrowButtons[0].SetActive(true);
					arrowButtons[1].SetActive(true);
				}
			}
		}

		#region Cell View Event Handlers
		public override GameObject GetCellView(int dataIndex, int cellIndex)
		{
			if(_data[dataIndex] is DataCharList)
			{
				MenuCharBtn cellView = Instantiate<MenuCharBtn>(cellViewPrefab);
				cellView.transform.position = Vector3.zero;
				cellView.name = "Cell " + dataIndex.ToString();

				DataCharList chardata = (_data[dataIndex] as DataCharList);
				cellView.SetData(chardata);

				return cellView.gameObject;
			}
			if(_data[dataIndex] is DataCharAdd)
			{
				MenuCharAddBtn cellViewButton = Instantiate<MenuCharAddBtn>(cellViewAddBtnPrefab);
				cellViewButton.transform.localPosition = Vector3.zero;
				cellViewButton.name = "Cell " + dataIndex.ToString();

				DataCharAdd chardata = (_data[dataIndex] as DataCharAdd);
				cellViewButton.SetData(chardata);

				return cellViewButton.gameObject;
			}

			// Rows of any other type get no cell.
			return null;
		}
		#endregion

	}
}
