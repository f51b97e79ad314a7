using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Core
{
	/// <summary>
	/// Pointer and drag listeners for a UI object: the EventSystem delivers its pointer events to
	/// this component, which calls the listeners added for that event type in the order they were
	/// added. Get adds the component to the object the first time.
	/// </summary>
	public class UIEventSystem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// One entry per added listener; a list so that a copy of the object gets its own.
		/// </summary>
		private List<KeyValuePair<EventTriggerType, Action<BaseEventData>>> listeners = new List<KeyValuePair<EventTriggerType, Action<BaseEventData>>>();

		/// <summary>
		/// The object's UIEventSystem, added if it has none.
		/// </summary>
		public static UIEventSystem Get(GameObject go)
		{
			UIEventSystem evtSystem = go.GetComponent<UIEventSystem>();
			if (evtSystem == null)
			{
				evtSystem = go.AddComponent<UIEventSystem>();
			}
			return evtSystem;
		}

		public void AddEventListener(EventTriggerType type, Action<BaseEventData> listener)
		{
			listeners.Add(new KeyValuePair<EventTriggerType, Action<BaseEventData>>(type, listener));
		}

		/// <summary>
		/// Calls the listeners of one event type; a listener may add or remove listeners.
		/// </summary>
		private void Dispatch(EventTriggerType type, BaseEventData evt)
		{
			KeyValuePair<EventTriggerType, Action<BaseEventData>>[] copy = listeners.ToArray();
			for (int i = 0; i < copy.Length; i++)
			{
				if (copy[i].Key == type)
				{
					copy[i].Value(evt);
				}
			}
		}

		public void OnPointerDown(PointerEventData evt)
		{
			Dispatch(EventTriggerType.PointerDown, evt);
		}

		public void OnPointerUp(PointerEventData evt)
		{
			Dispatch(EventTriggerType.PointerUp, evt);
		}

		public void OnPointerClick(PointerEventData evt)
		{
			Dispatch(EventTriggerType.PointerClick, evt);
		}

		public void OnPointerExit(PointerEventData evt)
		{
			Dispatch(EventTriggerType.PointerExit, evt);
		}

		public void OnBeginDrag(PointerEventData evt)
		{
			Dispatch(EventTriggerType.BeginDrag, evt);
		}

		public void OnDrag(PointerEventData evt)
		{
			Dispatch(EventTriggerType.Drag, evt);
		}

		public void OnEndDrag(PointerEventData evt)
		{
			Dispatch(EventTriggerType.EndDrag, evt);
		}
	}
}
