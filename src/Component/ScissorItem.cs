namespace Game.Component
{
	/// <summary>
	/// Scissors for cutting hair. (scriptType 46)
	/// </summary>
	public class ScissorItem : BaseItem
	{
	}
}
