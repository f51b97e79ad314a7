namespace Game.Component
{
	/// <summary>
	/// Elevator that carries items between maps. (scriptType 73)
	/// </summary>
	public class ElevatorItem : BaseItem
	{
	}
}
