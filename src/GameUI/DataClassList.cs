using UnityEngine;

namespace GameUI
{
	/// <summary>
	/// One playable class in the class list; ClassId is its position in that list.
	/// </summary>
	public class DataClassList : Data
	{
		public int ClassId;
		public string CharClass;
		public Sprite CharSprite;
	}
}
