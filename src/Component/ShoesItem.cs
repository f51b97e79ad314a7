namespace Game.Component
{
	/// <summary>
	/// Shoes a character can wear. (scriptType 15)
	/// </summary>
	public class ShoesItem : BaseItem
	{
	}
}
