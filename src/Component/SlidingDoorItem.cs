namespace Game.Component
{
	/// <summary>
	/// Door whose model slides open and shut. (scriptType 8)
	/// </summary>
	public class SlidingDoorItem : BaseItem
	{
	}
}
