namespace Game.Component
{
	/// <summary>
	/// Dish washer (scriptType 92, item type 15 HOME_DISH_WASHER): a container whose door opens
	/// and closes with the oven's sounds, as ContainerItem picks them for type 15; what it holds
	/// is reachable only while it is open.
	/// </summary>
	public class DishWasherItem : ContainerItem
	{
	}
}
