namespace Game.Component
{
	/// <summary>
	/// Scissors. (scriptType 46) Held and dragged by its config, with its sound (SCISSORS) as its
	/// drag sound; nothing in the code asks more of it than BaseItem gives (no hair id for a cut is
	/// evidenced anywhere).
	/// </summary>
	public class ScissorItem : BaseItem
	{
	}
}
