using System.Collections.Generic;

namespace Game.Core
{
	/// <summary>
	/// Base of the framework's objects that fire named events (views, loaders, managers). Handlers
	/// are bound per event name; a handler may unbind itself or fire again while it is called.
	/// </summary>
	public class EventObject
	{
		private readonly Dictionary<string, List<EventObjectHandler>> handlers = new Dictionary<string, List<EventObjectHandler>>();

		/// <summary>
		/// Set-up hook that subclasses override; nothing calls it for them.
		/// </summary>
		public virtual void Init()
		{
		}

		/// <summary>
		/// Drops every binding, so nothing hears this object any more.
		/// </summary>
		public virtual void Destroy()
		{
			handlers.Clear();
		}

		/// <summary>
		/// Adds a handler for the event name; a handler already bound to it is not added twice.
		/// </summary>
		public void Bind(string eventName, EventObjectHandler handler)
		{
			List<EventObjectHandler> list;
			if (!handlers.TryGetValue(eventName, out list))
			{
				list = new List<EventObjectHandler>();
				handlers.Add(eventName, list);
			}
			if (!list.Contains(handler))
			{
				list.Add(handler);
			}
		}

		public void UnBind(string eventName, EventObjectHandler handler)
		{
			List<EventObjectHandler> list;
			if (handlers.TryGetValue(eventName, out list))
			{
				list.Remove(handler);
			}
		}

		/// <summary>
		/// Calls the handlers bound to the event's name with this object as its sender. The
		/// handlers are walked over a copy, and one unbound by an earlier handler of the same
		/// dispatch is skipped.
		/// </summary>
		public void Fire(BaseEvent evt)
		{
			evt.sender = this;
			List<EventObjectHandler> list;
			if (!handlers.TryGetValue(evt.EventName, out list))
			{
				return;
			}
			EventObjectHandler[] copy = list.ToArray();
			for (int i = 0; i < copy.Length; i++)
			{
				if (list.Contains(copy[i]))
				{
					copy[i](evt);
				}
			}
		}
	}
}
