namespace Game.Component
{
	/// <summary>
	/// Item with a model part that can be dragged. (scriptType 51)
	/// </summary>
	public class DragModelItem : BaseItem
	{
	}
}
