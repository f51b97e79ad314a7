namespace Game.Component
{
	/// <summary>
	/// Rock on the sea bed. (scriptType 42)
	/// </summary>
	public class SeaRockItem : BaseItem
	{
	}
}
