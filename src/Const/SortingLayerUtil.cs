namespace Game.Const
{
	/// <summary>
	/// Physics layers used by item scripts beside those of LayerConst.
	/// </summary>
	public class SortingLayerUtil
	{
		public enum ID
		{
			/// <summary>
			/// Parts of an item that its own taps test (doors), kept off the item layer 9 so the
			/// scene's item raycast hits only the item's Model.
			/// </summary>
			COLL = 16
		}
	}
}
