/*
 * The first time it is enabled while neverDragged is set, it clears the flag, hides itself and
 * shows the parent item button's drag tooltip instead.
 */
using UnityEngine;

public class SelectButton : MonoBehaviour
{

	void OnEnable()
	{
		if (UIDragIcon.Instance.neverDragged)
		{
			UIDragIcon.Instance.neverDragged = false;
			this.gameObject.SetActive(false);

			ItemButton itemButton = transform.parent.gameObject.GetComponent<ItemButton>();
			if (itemButton != null)
			{
				itemButton.dragToolTip.SetActive(true);
			}

		}
	}
}
