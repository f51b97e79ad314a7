using UnityEngine;

namespace Game.XH
{
	/// <summary>
	/// Transform helpers that set one or two parts of a position or scale and keep the others.
	/// Called as extensions or statically; each does nothing when given no transform, since
	/// callers pass children that a model may not have.
	/// </summary>
	public static class XHTransform
	{
		public static void SetLocalX(this Transform t, float x)
		{
			if (t == null)
			{
				return;
			}
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(x, p.y, p.z);
		}

		public static void SetLocalY(this Transform t, float y)
		{
			if (t == null)
			{
				return;
			}
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x, y, p.z);
		}

		public static void SetLocalZ(this Transform t, float z)
		{
			if (t == null)
			{
				return;
			}
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x, p.y, z);
		}

		public static void SetLocalXY(this Transform t, float x, float y)
		{
			if (t == null)
			{
				return;
			}
			t.localPosition = new Vector3(x, y, t.localPosition.z);
		}

		/// <summary>
		/// Sets the world y.
		/// </summary>
		public static void SetY(this Transform t, float y)
		{
			if (t == null)
			{
				return;
			}
			Vector3 p = t.position;
			t.position = new Vector3(p.x, y, p.z);
		}

		/// <summary>
		/// Sets the world z.
		/// </summary>
		public static void SetZ(this Transform t, float z)
		{
			if (t == null)
			{
				return;
			}
			Vector3 p = t.position;
			t.position = new Vector3(p.x, p.y, z);
		}

		public static void SetLocalScaleY(this Transform t, float y)
		{
			if (t == null)
			{
				return;
			}
			Vector3 s = t.localScale;
			t.localScale = new Vector3(s.x, y, s.z);
		}

		public static void SetLocalScaleXY(this Transform t, float x, float y)
		{
			if (t == null)
			{
				return;
			}
			t.localScale = new Vector3(x, y, t.localScale.z);
		}

		public static void SetObjectActive(this Transform t, bool active)
		{
			if (t == null)
			{
				return;
			}
			t.gameObject.SetActive(active);
		}
	}
}
