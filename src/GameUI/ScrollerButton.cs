/*
 * Base for scroller pages; subclasses override OnPageSelected to react when shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ScrollerButton : MonoBehaviour
	{
		public Image[] dimOverlayImages;

		public virtual void OnPageSelected()
		{
		}
	}
}
