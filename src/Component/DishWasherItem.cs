namespace Game.Component
{
	/// <summary>
	/// Dish washer. (scriptType 92)
	/// </summary>
	public class DishWasherItem : BaseItem
	{
	}
}
