// Stand-in for the Unity engine: RectTransform, RectTransformUtility and CanvasGroup.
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
		/// The screen point, seen through the camera, on the rectangle's plane, in the rectangle's
		/// local space.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			float depth = rect.position.z - cam.transform.position.z;
			Vector3 world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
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
	}

	/// <summary>
	/// Group settings for a UI subtree: its alpha.
	/// </summary>
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
