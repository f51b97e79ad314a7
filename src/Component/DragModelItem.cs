namespace Game.Component
{
	/// <summary>
	/// Item dragged whole by its config. (scriptType 51) It is in neither of Scene's lists of
	/// items that are touched without being dragged, so no part of it moves on its own: nothing in
	/// the code asks more of it than BaseItem gives.
	/// </summary>
	public class DragModelItem : BaseItem
	{
	}
}
