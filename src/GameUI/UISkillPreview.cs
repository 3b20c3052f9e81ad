using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	/// <summary>
	/// One skill of a class's skill preview: its icon and name.
	/// </summary>
	public class UISkillPreview : MonoBehaviour
	{
		public Image Icon;
		public Text Name;
	}
}
