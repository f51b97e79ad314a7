namespace Game.Main.Model
{
	/// <summary>
	/// A saved link from an item to one child: the child's archive index and its
	/// BaseItem.AttachType as an int.
	/// </summary>
	public class ChildNodeData
	{
		public int index;
		public int attachType;

		public ChildNodeData(int index, int attachType)
		{
			this.index = index;
			this.attachType = attachType;
		}
	}
}
