// Stand-in for the Unity engine (UnityEngine.UI): graphics, the button, the scroll rect and the graphic raycaster.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// A UI element that is drawn over its RectTransform's rectangle and takes raycasts.
	/// </summary>
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public Material material { get; set; }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		internal override void Attach(GameObject go)
		{
			base.Attach(go);
			RectTransform.Require(go);
		}
	}

	/// <summary>
	/// A sprite on the UI. fillAmount is the share shown of a filled image.
	/// </summary>
	public class Image : Graphic
	{
		private float fill = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return fill; }
			set { fill = Mathf.Clamp01(value); }
		}

		/// <summary>
		/// Sizes the rectangle to the sprite's size in pixels.
		/// </summary>
		public void SetNativeSize()
		{
			if (sprite != null)
			{
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}

	/// <summary>
	/// A text label on the UI.
	/// </summary>
	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	/// <summary>
	/// A clickable element: it takes the clicks on it and its children. The game listens to
	/// them through its own handlers, so the button itself calls nothing.
	/// </summary>
	public class Button : MonoBehaviour, IPointerClickHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
		}
	}

	/// <summary>
	/// Scrolls its content under its own rectangle (the viewport) by dragging. The normalized
	/// position is 0 when the content's left (bottom) edge is at the viewport's, and 1 when its
	/// right (top) edge is at the viewport's.
	/// </summary>
	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// Clamped keeps the content over the viewport while dragging; Unrestricted lets it go
		/// anywhere (the listeners of onValueChanged may then set the limits).
		/// </summary>
		public enum MovementType
		{
			Unrestricted,
			Clamped,
		}

		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		public RectTransform content;
		public bool vertical = true;
		public MovementType movementType = MovementType.Clamped;

		private bool isDragging;
		private Vector2 cursorStart;
		/// <summary>The content's lower-left corner in viewport space when the drag began.</summary>
		private Vector2 contentStart;

		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		private RectTransform viewRect { get { return (RectTransform)transform; } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalized(0); }
			set { SetNormalized(0, value); }
		}

		internal override void Attach(GameObject go)
		{
			base.Attach(go);
			RectTransform.Require(go);
		}

		internal override Component CloneComponent()
		{
			ScrollRect copy = (ScrollRect)base.CloneComponent();
			copy.onValueChanged = new ScrollRectEvent();
			return copy;
		}

		/// <summary>
		/// The viewport's start and length and the content's start and length on an axis
		/// (0 = x, 1 = y), in the viewport's local space.
		/// </summary>
		private void GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
		{
			RectTransform view = viewRect;
			Rect vr = view.rect;
			viewMin = axis == 0 ? vr.x : vr.y;
			viewSize = axis == 0 ? vr.width : vr.height;
			Rect cr = content.rect;
			Vector3 a = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMin, cr.yMin, 0)));
			Vector3 b = view.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMax, cr.yMax, 0)));
			float a1 = axis == 0 ? a.x : a.y;
			float b1 = axis == 0 ? b.x : b.y;
			contentMin = Math.Min(a1, b1);
			contentSize = Math.Abs(b1 - a1);
		}

		private float GetNormalized(int axis)
		{
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float hidden = contentSize - viewSize;
			return hidden <= 0f ? 0f : (viewMin - contentMin) / hidden;
		}

		private void SetNormalized(int axis, float value)
		{
			float viewMin, viewSize, contentMin, contentSize;
			GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
			float offset = viewMin - value * (contentSize - viewSize) - contentMin;
			MoveContent(axis == 0 ? new Vector2(offset, 0) : new Vector2(0, offset));
		}

		/// <summary>
		/// Moves the content by a distance in viewport space and tells the listeners.
		/// </summary>
		private void MoveContent(Vector2 viewDelta)
		{
			if (Math.Abs(viewDelta.x) < 1e-4f && Math.Abs(viewDelta.y) < 1e-4f)
			{
				return;
			}
			Vector3 w0 = viewRect.TransformPoint(Vector3.zero);
			Vector3 w1 = viewRect.TransformPoint(viewDelta);
			Transform parent = content.parent;
			Vector3 local = parent == null ? w1 - w0 : parent.InverseTransformPoint(w1) - parent.InverseTransformPoint(w0);
			content.localPosition = content.localPosition + local;
			onValueChanged.Invoke(normalizedPosition);
		}

		private Vector2 CursorInView(Vector2 screen)
		{
			Vector2 local;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, screen, GraphicRaycaster.CameraFor(transform), out local);
			return local;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			float viewMin, viewSize, minX, minY, size;
			GetBounds(0, out viewMin, out viewSize, out minX, out size);
			GetBounds(1, out viewMin, out viewSize, out minY, out size);
			// From where the pointer was pressed, so the content keeps up with it from the start.
			cursorStart = CursorInView(eventData.pressPosition);
			contentStart = new Vector2(minX, minY);
			isDragging = true;
		}

		/// <summary>
		/// Moves the content with the pointer since the drag began, clamped unless Unrestricted.
		/// </summary>
		public void OnDrag(PointerEventData eventData)
		{
			if (!isDragging)
			{
				return;
			}
			Vector2 offset = CursorInView(eventData.position) - cursorStart;
			Vector2 delta = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				if (axis == 1 && !vertical)
				{
					continue;
				}
				float viewMin, viewSize, contentMin, contentSize;
				GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
				float target = (axis == 0 ? contentStart.x + offset.x : contentStart.y + offset.y);
				if (movementType == MovementType.Clamped)
				{
					float hidden = contentSize - viewSize;
					target = hidden > 0f ? Mathf.Clamp(target, viewMin - hidden, viewMin) : contentMin;
				}
				if (axis == 0)
				{
					delta.x = target - contentMin;
				}
				else
				{
					delta.y = target - contentMin;
				}
			}
			MoveContent(delta);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			isDragging = false;
		}
	}

	/// <summary>
	/// Finds the graphics under its object that are hit at a screen point.
	/// </summary>
	public class GraphicRaycaster : MonoBehaviour
	{
		/// <summary>
		/// The camera of its child named "UICamera".
		/// </summary>
		public Camera eventCamera
		{
			get { return transform.Find("UICamera").GetComponent<Camera>(); }
		}

		/// <summary>
		/// The camera of the nearest raycaster above (or on) t, else the main camera.
		/// </summary>
		internal static Camera CameraFor(Transform t)
		{
			for (Transform p = t; p != null; p = p.parent)
			{
				GraphicRaycaster r = p.GetComponent<GraphicRaycaster>();
				if (r != null)
				{
					return r.eventCamera;
				}
			}
			return Camera.main;
		}

		/// <summary>
		/// Adds the active, enabled graphics under this object that contain the event's position,
		/// front-most (last in hierarchy order) first.
		/// </summary>
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Camera cam = eventCamera;
			Graphic[] graphics = GetComponentsInChildren<Graphic>();
			for (int i = graphics.Length - 1; i >= 0; i--)
			{
				Graphic g = graphics[i];
				if (!g.isActiveAndEnabled)
				{
					continue;
				}
				if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
				{
					resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
				}
			}
		}
	}
}
