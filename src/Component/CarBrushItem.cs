namespace Game.Component
{
	/// <summary>
	/// Car wash brush. (scriptType 18)
	/// </summary>
	public class CarBrushItem : BaseItem
	{
	}
}
