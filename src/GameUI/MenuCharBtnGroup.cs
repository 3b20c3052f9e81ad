/*
 * Holds the hero list buttons and the selected one's group_id, with -1 meaning none selected.
 */
using UnityEngine;

namespace GameUI
{
	public class MenuCharBtnGroup : MonoBehaviour
	{
		public MenuCharBtn[] buttons;
		[SerializeField] Sprite normalSprite;
		[SerializeField] Sprite highlightSprite;

		public GameObject deleteButton;

		public int selectedButton = -1;

		void Start ()
		{
		}

		public void ChangeButton(MenuCharBtn btn)
		{
			int id = btn.group_id;
			// With three buttons, ids 0 to 2 pass; when buttons is null, any non-negative id is
			// accepted.
			if(id < 0 || (buttons != null && id >= buttons.Length))
			{
				return;
			}
			selectedButton = id;

			UIHeroCustomizeMenu.Instance.currentCharClassText.text = "Choose " + btn.CharClass.text;
		}
	}
}
