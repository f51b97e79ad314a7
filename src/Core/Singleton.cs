namespace Game.Core
{
	/// <summary>
	/// One shared instance per type, made on first use of Instance; being an EventObject, every
	/// singleton can fire and bind events.
	/// </summary>
	public class Singleton<T> : EventObject where T : new()
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new T();
				}
				return instance;
			}
		}
	}
}
