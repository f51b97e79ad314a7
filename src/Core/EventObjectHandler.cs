namespace Game.Core
{
	/// <summary>
	/// A listener of an EventObject's events; the event's sender is the object that fired it.
	/// </summary>
	public delegate void EventObjectHandler(BaseEvent evt);
}
