using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	/// <summary>
	/// Small skill icon in a class's skill list on the hero creation pages.
	/// </summary>
	public class UISkillButtonMini : MonoBehaviour
	{
		public Skill _item;
		public Image icon;
	}
}
