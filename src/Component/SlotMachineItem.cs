namespace Game.Component
{
	/// <summary>
	/// Slot machine. (scriptType 63)
	/// </summary>
	public class SlotMachineItem : BaseItem
	{
	}
}
