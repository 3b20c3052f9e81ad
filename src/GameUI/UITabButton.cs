using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	/// <summary>
	/// A tab of a UITabButtonGroup: its index, the highlight image and the label shown while selected.
	/// </summary>
	public class UITabButton : MonoBehaviour
	{
		public int id;
		public Image highlightImage;
		public Text buttonText;
	}
}
