namespace Game.Main.Model
{
	/// <summary>
	/// One recipe of the compose config: items id1 and id2, in either order, make item id3.
	/// </summary>
	public class ComposeData
	{
		public int id1;
		public int id2;
		public int id3;
	}
}
