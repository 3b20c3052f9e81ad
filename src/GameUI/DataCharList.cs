using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	/// <summary>
	/// One of the player's heroes in the hero list.
	/// </summary>
	public class DataCharList : Data
	{
		public string CharName;
		public string CharClass;
		public string CharLevel;
		public Sprite CharSprite;
		public Texture CharAvatar1;
		public Vector3 CharPreviewPos;
		public int type;
		public int char_id;
		public int group_id;
		public Text statusLbl;
	}
}
