// Stand-in for the Unity engine: RectTransform, RectTransformUtility, Canvas and CanvasGroup.
namespace UnityEngine
{
	/// <summary>
	/// The transform of a UI object: a rectangle of sizeDelta around its pivot. Anchors sit at the
	/// centre of the parent, so anchoredPosition is the local position's x and y.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>The rectangle in local space: from -pivot * size, of size sizeDelta.</summary>
		public Rect rect
		{
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			if (other is RectTransform rt)
			{
				sizeDelta = rt.sizeDelta;
				pivot = rt.pivot;
			}
		}

		/// <summary>
		/// Gives the object a RectTransform if it has a plain Transform (UI components require one).
		/// </summary>
		internal static void Require(GameObject go)
		{
			if (!(go.transform is RectTransform))
			{
				go.AddComponent(typeof(RectTransform));
			}
		}
	}

	/// <summary>
	/// Conversions between screen pixels and the local space of a RectTransform.
	/// </summary>
	public static class RectTransformUtility
	{
		/// <summary>
		/// The screen point on the rectangle's plane, in the rectangle's local space. With no camera
		/// the screen point is taken as the world point.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world;
			if (cam == null)
			{
				world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			}
			else
			{
				float depth = rect.position.z - cam.transform.position.z;
				world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
			}
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		/// <summary>
		/// True when the screen point falls inside the rectangle.
		/// </summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}
	}

	/// <summary>
	/// The root of a UI tree. worldCamera, when set, is the camera its raycasts use.
	/// </summary>
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }

		internal override void Attach(GameObject go)
		{
			base.Attach(go);
			RectTransform.Require(go);
		}
	}

	/// <summary>
	/// Group settings for a UI subtree: its alpha, and whether its graphics take raycasts.
	/// </summary>
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool blocksRaycasts { get; set; } = true;
	}
}
