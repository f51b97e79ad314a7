namespace Game.Main.Event
{
	/// <summary>
	/// Names of the events that views fire.
	/// </summary>
	public static class ViewEvent
	{
		/// <summary>Fired by a view each time it is shown, once its prefab is there.</summary>
		public const string VIEW_OPEN = "view_open";
	}
}
