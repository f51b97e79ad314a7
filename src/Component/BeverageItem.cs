namespace Game.Component
{
	/// <summary>
	/// Drink. (scriptType 93)
	/// </summary>
	public class BeverageItem : BaseItem
	{
	}
}
