namespace Game.Component
{
	/// <summary>
	/// Bread maker. (scriptType 59)
	/// </summary>
	public class BreakMakerItem : BaseItem
	{
	}
}
