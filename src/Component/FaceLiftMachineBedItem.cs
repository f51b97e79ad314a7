namespace Game.Component
{
	/// <summary>
	/// Bed of the face lift machine. (scriptType 68) A bed by its config: the machine looks for the
	/// character lying on its first child; nothing in the code asks more of it than BaseItem gives.
	/// </summary>
	public class FaceLiftMachineBedItem : BaseItem
	{
	}
}
