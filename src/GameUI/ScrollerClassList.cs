/*
 * Builds class selection pages for the scroller, one MenuClassBtn per DataClassList row, and
 * yields null for any other row.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace GameUI
{
	public class ScrollerClassList : ScrollerList
	{
		public MenuClassBtn cellViewClassBtnPrefab;

		#region Cell View Event Handlers
		public override GameObject GetCellView(int dataIndex, int cellIndex)
		{
			if(_data[dataIndex] is DataClassList)
			{
				MenuClassBtn cellViewButton = Instantiate<MenuClassBtn>(cellViewClassBtnPrefab);
				cellViewButton.transform.position = Vector3.zero;
				cellViewButton.name = "Cell " + dataIndex.ToString();

				DataClassList chardata = (_data[dataIndex] as DataClassList);
				// SetData here also rebuilds the page's item and skill icons.
				cellViewButton.SetData(chardata);

				return cellViewButton.gameObject;
			}
			return null;
		}
		#endregion
	}
}
