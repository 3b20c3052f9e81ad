using UnityEngine;

namespace GameUI
{
	/// <summary>
	/// The last page of the hero list, which opens the hero creation.
	/// </summary>
	public class MenuCharAddBtn : ScrollerButton
	{
		public void SetData(DataCharAdd data)
		{
			transform.localPosition = Vector3.zero;
		}

		public void OnClick()
		{
			MenuController.Instance.ShowCreateMenuNEW();
		}
	}
}
