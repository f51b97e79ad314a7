namespace Game.Component
{
	/// <summary>
	/// Rock on the sea bed. (scriptType 42) A platform for crabs and starfish by its config
	/// (PlaceTypeConst CRAB, START_FISH); nothing in the code asks more of it than BaseItem gives.
	/// </summary>
	public class SeaRockItem : BaseItem
	{
	}
}
