namespace Game.Main.Event
{
	/// <summary>
	/// Names of the events that loaders and the asset manager fire.
	/// </summary>
	public static class LoadEvent
	{
		public const string LOAD_COMPLETE = "load_complete";
		public const string LOAD_ERROR = "load_error";
	}
}
