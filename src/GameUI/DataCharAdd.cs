namespace GameUI
{
	/// <summary>
	/// The "add a hero" entry at the end of the hero list.
	/// </summary>
	public class DataCharAdd : Data
	{
	}
}
