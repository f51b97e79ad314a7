namespace Game
{
	/// <summary>
	/// The platform the game runs as: on PC, Scene reads the mouse as finger 0.
	/// </summary>
	public enum PlatformType
	{
		PC,
	}
}
