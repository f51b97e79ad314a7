namespace Game.Component
{
	/// <summary>
	/// Shower nozzle. (scriptType 64)
	/// </summary>
	public class ShowerNozzleItem : BaseItem
	{
	}
}
