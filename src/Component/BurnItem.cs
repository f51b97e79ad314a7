namespace Game.Component
{
	/// <summary>
	/// Item that burns. (scriptType 91)
	/// </summary>
	public class BurnItem : BaseItem
	{
	}
}
