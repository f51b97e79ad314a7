namespace Game.Component
{
	/// <summary>
	/// Box of sea rocks. (scriptType 43) A platform for gems by its config (PlaceTypeConst GEM);
	/// nothing in the code asks more of it than BaseItem gives.
	/// </summary>
	public class SeaRockBoxItem : BaseItem
	{
	}
}
