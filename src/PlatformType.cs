namespace Game
{
	/// <summary>
	/// The platform the game is built for: PC reads the mouse, the mobile ones read touches.
	/// </summary>
	public enum PlatformType
	{
		PC,
		IOS,
		Android,
	}
}
