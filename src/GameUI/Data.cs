namespace GameUI
{
	/// <summary>
	/// Base of the entries the hero and class scrollers list.
	/// </summary>
	public class Data
	{
	}
}
