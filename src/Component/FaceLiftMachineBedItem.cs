namespace Game.Component
{
	/// <summary>
	/// Bed of the face lift machine. (scriptType 68)
	/// </summary>
	public class FaceLiftMachineBedItem : BaseItem
	{
	}
}
