// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system, pointer event data and the handler interfaces.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	/// <summary>
	/// The kinds of pointer event a listener can ask for.
	/// </summary>
	public enum EventTriggerType
	{
		PointerExit,
		PointerDown,
		PointerUp,
		PointerClick,
		Drag,
		BeginDrag,
		EndDrag,
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	/// <summary>
	/// One pointer's state: where it is, where it was pressed, and which objects took its press
	/// and its drag.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		/// <summary>The object that took the press (the down handler, or else the click handler).</summary>
		public GameObject pointerPress { get; set; }
		/// <summary>The object that takes the drag events.</summary>
		public GameObject pointerDrag { get; set; }
		/// <summary>The object that gets the exit when the pointer leaves it.</summary>
		public GameObject pointerEnter { get; set; }
		/// <summary>True once the pointer has moved far enough to drag; a drag is not a click.</summary>
		public bool dragging { get; set; }
	}

	/// <summary>
	/// A graphic hit by a raycast.
	/// </summary>
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	/// <summary>
	/// Reads the mouse each frame, finds the UI object under it through the scene's
	/// GraphicRaycasters and sends it the pointer events. An event goes to the first object from
	/// the hit up through its parents that has a handler for it.
	/// </summary>
	public class EventSystem : MonoBehaviour
	{
		/// <summary>Pixels the pointer must move while pressed before a drag begins.</summary>
		private const int DragThreshold = 10;

		/// <summary>The pressed pointer's state, null while the mouse button is up.</summary>
		private PointerEventData pointer;
		/// <summary>True while the pointer is over the object that gets its exit.</summary>
		private bool inside;

		public static EventSystem current { get; set; }

		private void Awake()
		{
			current = this;
		}

		private void Update()
		{
			Vector2 pos = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				if (pointer != null)
				{
					Release(pos);
				}
				Press(pos);
			}
			else if (pointer != null && Input.GetMouseButton(0))
			{
				Move(pos);
			}
			if (pointer != null && Input.GetMouseButtonUp(0))
			{
				Release(pos);
			}
		}

		/// <summary>
		/// The hits of every active GraphicRaycaster at the event's position, front-most first.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<GraphicRaycaster> raycasters = new List<GraphicRaycaster>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				foreach (GraphicRaycaster r in go.GetComponents<GraphicRaycaster>())
				{
					if (r.isActiveAndEnabled)
					{
						raycasters.Add(r);
					}
				}
			}
			// A later canvas is drawn over an earlier one.
			for (int i = raycasters.Count - 1; i >= 0; i--)
			{
				raycasters[i].Raycast(eventData, raycastResults);
			}
		}

		private GameObject FrontHit(PointerEventData eventData)
		{
			List<RaycastResult> hits = new List<RaycastResult>();
			RaycastAll(eventData, hits);
			return hits.Count > 0 ? hits[0].gameObject : null;
		}

		private void Press(Vector2 pos)
		{
			pointer = new PointerEventData(this);
			pointer.position = pos;
			pointer.pressPosition = pos;
			GameObject hit = FrontHit(pointer);
			pointer.pointerEnter = GetEventHandler<IPointerExitHandler>(hit);
			inside = pointer.pointerEnter != null;
			pointer.pointerDrag = GetEventHandler<IDragHandler>(hit);
			GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(hit, pointer, (h, d) => h.OnPointerDown(d));
			pointer.pointerPress = pressed != null ? pressed : GetEventHandler<IPointerClickHandler>(hit);
		}

		private void Move(Vector2 pos)
		{
			if (pos == pointer.position)
			{
				return;
			}
			pointer.position = pos;
			GameObject hit = FrontHit(pointer);
			GameObject exitTarget = pointer.pointerEnter;
			if (exitTarget != null)
			{
				bool over = hit != null && hit.transform.IsChildOf(exitTarget.transform);
				if (inside && !over)
				{
					Execute<IPointerExitHandler>(exitTarget, pointer, (h, d) => h.OnPointerExit(d));
				}
				inside = over;
			}
			if (pointer.pointerDrag == null)
			{
				return;
			}
			if (!pointer.dragging && (pos - pointer.pressPosition).magnitude >= DragThreshold)
			{
				Execute<IBeginDragHandler>(pointer.pointerDrag, pointer, (h, d) => h.OnBeginDrag(d));
				pointer.dragging = true;
				// A press taken by another object than the drag is let go.
				if (pointer.pointerPress != null && pointer.pointerPress != pointer.pointerDrag)
				{
					Execute<IPointerUpHandler>(pointer.pointerPress, pointer, (h, d) => h.OnPointerUp(d));
					pointer.pointerPress = null;
				}
			}
			if (pointer.dragging)
			{
				Execute<IDragHandler>(pointer.pointerDrag, pointer, (h, d) => h.OnDrag(d));
			}
		}

		private void Release(Vector2 pos)
		{
			PointerEventData data = pointer;
			pointer = null;
			data.position = pos;
			GameObject hit = FrontHit(data);
			if (data.pointerPress != null)
			{
				Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
				GameObject clickTarget = GetEventHandler<IPointerClickHandler>(hit);
				if (!data.dragging && clickTarget != null && clickTarget == data.pointerPress)
				{
					Execute<IPointerClickHandler>(clickTarget, data, (h, d) => h.OnPointerClick(d));
				}
			}
			if (data.dragging)
			{
				Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
			}
		}

		/// <summary>
		/// For the host: sends one pointer down, up or click to the target (bubbling up to the first
		/// object with a handler for it), as if the pointer were at the target's centre on screen.
		/// </summary>
		public void SendPointer(GameObject target, EventTriggerType type)
		{
			PointerEventData data = new PointerEventData(this);
			Vector3 centre = target.transform.position;
			if (target.transform is RectTransform rt)
			{
				Rect r = rt.rect;
				centre = rt.TransformPoint(new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, 0));
			}
			Vector2 screen = GraphicRaycaster.CameraFor(target.transform).WorldToScreenPoint(centre);
			data.position = screen;
			data.pressPosition = screen;
			switch (type)
			{
				case EventTriggerType.PointerDown:
					ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
					break;
				case EventTriggerType.PointerUp:
					ExecuteHierarchy<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp(d));
					break;
				case EventTriggerType.PointerClick:
					ExecuteHierarchy<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick(d));
					break;
			}
		}

		/// <summary>
		/// The first object from start up through its parents with an active handler of type T.
		/// </summary>
		private static GameObject GetEventHandler<T>(GameObject start) where T : IEventSystemHandler
		{
			if (start == null)
			{
				return null;
			}
			for (Transform t = start.transform; t != null; t = t.parent)
			{
				foreach (T handler in t.gameObject.GetComponents<T>())
				{
					if (Receives(handler))
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		private static bool Receives(object handler)
		{
			return !(handler is Behaviour b) || b.isActiveAndEnabled;
		}

		/// <summary>
		/// Sends the event to the first handler object from start upwards; returns that object.
		/// </summary>
		private static GameObject ExecuteHierarchy<T>(GameObject start, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
		{
			GameObject target = GetEventHandler<T>(start);
			Execute(target, data, call);
			return target;
		}

		/// <summary>
		/// Sends the event to every active handler of type T on the target; an exception is logged.
		/// </summary>
		private static void Execute<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
		{
			if (target == null)
			{
				return;
			}
			foreach (T handler in target.GetComponents<T>())
			{
				if (!Receives(handler))
				{
					continue;
				}
				try
				{
					call(handler, data);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
