namespace Game.Component
{
	/// <summary>
	/// Car wash brush. (scriptType 18) Scene lets a tap reach it though it can't be dragged; what the
	/// tap does is its config's (its sounds, CAR_BRUSH_1 and CAR_BRUSH_2, as quicklyClickSound):
	/// nothing in the code asks more of it than BaseItem gives.
	/// </summary>
	public class CarBrushItem : BaseItem
	{
	}
}
