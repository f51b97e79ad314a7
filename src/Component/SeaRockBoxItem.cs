namespace Game.Component
{
	/// <summary>
	/// Box of sea rocks. (scriptType 43)
	/// </summary>
	public class SeaRockBoxItem : BaseItem
	{
	}
}
