namespace Game.Const
{
	/// <summary>
	/// The layer an item is created on by Scene.CreateItem.
	/// </summary>
	public class ItemStatusType
	{
		/// <summary>A newly produced item starts on the scene layer (0), like every other creation.</summary>
		public const int CREATE = 0;
	}
}
