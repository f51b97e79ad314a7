// Stand-in for the Unity engine: Camera (orthographic maths only) and Screen.
namespace UnityEngine
{
	/// <summary>
	/// The screen size in pixels: 1024 x 768.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	/// <summary>
	/// An orthographic camera covering the whole screen: orthographicSize is half the view's
	/// height in world units. Its rotation is ignored. Nothing is drawn.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float farClipPlane { get; set; } = 1000f;

		/// <summary>
		/// The first enabled camera on an active scene object tagged "MainCamera", or null.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.tag != "MainCamera")
					{
						continue;
					}
					foreach (Camera cam in go.GetComponents<Camera>())
					{
						if (cam.enabled)
						{
							return cam;
						}
					}
				}
				return null;
			}
		}

		/// <summary>World units per screen pixel.</summary>
		private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		/// <summary>
		/// A screen point in pixels to world space; z is the screen z plus the camera's z.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(
				cam.x + (position.x - Screen.width * 0.5f) * k,
				cam.y + (position.y - Screen.height * 0.5f) * k,
				cam.z + position.z);
		}

		/// <summary>
		/// A world point to screen pixels; z is the world z minus the camera's z.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(
				(position.x - cam.x) / k + Screen.width * 0.5f,
				(position.y - cam.y) / k + Screen.height * 0.5f,
				position.z - cam.z);
		}
	}
}
