namespace Game.Main.Model
{
	/// <summary>
	/// A producer/product link that could not be cut when an item was removed, because the other
	/// item was not loaded. It is saved and applied to the archive of item index on the next load.
	/// </summary>
	public class RedundantData
	{
		public enum DataType
		{
			/// <summary>Remove relateIndex from the createIndexs of item index.</summary>
			CreateIndex = 0,
			/// <summary>Clear the createParentIndex of item index.</summary>
			ParentIndex = 1,
			CreateParentIndex = ParentIndex
		}

		public int index;
		public DataType type;
		public int relateIndex;
	}
}
