namespace Game.Core
{
	/// <summary>
	/// The application-wide event bus: items fire on it ("game.remove_item",
	/// "game.open_close_lamp", "game.change_sun_light", "game.change_sun_state") and the scene
	/// controller listens.
	/// </summary>
	public static class GlobalEventSystem
	{
		private static readonly EventObject dispatcher = new EventObject();

		public static void Bind(string eventName, EventObjectHandler handler)
		{
			dispatcher.Bind(eventName, handler);
		}

		public static void UnBind(string eventName, EventObjectHandler handler)
		{
			dispatcher.UnBind(eventName, handler);
		}

		/// <summary>
		/// Calls every handler bound to the event's name at once.
		/// </summary>
		public static void Fire(BaseEvent evt)
		{
			dispatcher.Fire(evt);
		}
	}
}
