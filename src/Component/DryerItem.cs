namespace Game.Component
{
	/// <summary>
	/// Car dryer. (scriptType 19)
	/// </summary>
	public class DryerItem : BaseItem
	{
	}
}
