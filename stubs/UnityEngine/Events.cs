// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// A list of listeners taking one argument, called in the order they were added.
	/// </summary>
	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		/// <summary>
		/// Calls every listener; listeners added meanwhile take effect next time.
		/// </summary>
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in listeners.ToArray())
			{
				call(arg0);
			}
		}
	}
}
