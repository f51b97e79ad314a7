using UnityEngine;

namespace Game
{
	/// <summary>
	/// The game's log, written through the engine's Debug log. The context argument that some
	/// callers pass is not used.
	/// </summary>
	public static class Trace
	{
		public static void Log(object message, object context = null)
		{
			Debug.Log(message);
		}

		public static void LogWarning(object message)
		{
			Debug.LogWarning(message);
		}

		public static void LogError(object message, object context = null)
		{
			Debug.LogError(message);
		}
	}
}
