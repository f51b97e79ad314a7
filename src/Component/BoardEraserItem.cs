namespace Game.Component
{
	/// <summary>
	/// Eraser for the paint board. (scriptType 4)
	/// </summary>
	public class BoardEraserItem : BaseItem
	{
	}
}
