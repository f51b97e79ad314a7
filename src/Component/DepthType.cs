namespace Game.Component
{
	/// <summary>
	/// Where a child is drawn against its parent, nearest the camera first: Front and Ahead in
	/// front of the parent (Front the farther out), Behind and Back behind it (Back the farther
	/// out). The numbers are those of the config's placeSortType.
	/// </summary>
	public enum DepthType
	{
		Front = 0,
		Ahead = 1,
		Behind = 2,
		Back = 3
	}
}
