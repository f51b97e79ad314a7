// Stand-in for the Unity engine: Input (the mouse, driven by the host; no touches), Touch and TouchPhase.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
	}

	/// <summary>
	/// One finger on the screen; position is in pixels.
	/// </summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	/// <summary>
	/// The mouse (left button only) as the host moves it with MouseDown, MouseMove and
	/// MouseUp. The pressed and released flags hold for the frame that follows the call and are
	/// cleared at the end of that frame. There is no touch screen: touchCount is 0.
	/// </summary>
	public static class Input
	{
		private static Vector3 mouse;
		private static bool held;
		private static bool pressedThisFrame;
		private static bool releasedThisFrame;

		static Input()
		{
			Engine.EndOfFrame += () =>
			{
				pressedThisFrame = false;
				releasedThisFrame = false;
			};
		}

		/// <summary>The mouse position in screen pixels (z 0).</summary>
		public static Vector3 mousePosition { get { return mouse; } }

		public static int touchCount { get { return 0; } }

		/// <summary>A new empty array each call, as the engine returns a copy.</summary>
		public static Touch[] touches { get { return new Touch[0]; } }

		/// <summary>There are no touches: any index is out of range.</summary>
		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && pressedThisFrame;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && held;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && releasedThisFrame;
		}

		/// <summary>The host presses the left button at a screen position in pixels.</summary>
		public static void MouseDown(Vector3 screenPos)
		{
			mouse = new Vector3(screenPos.x, screenPos.y, 0);
			held = true;
			pressedThisFrame = true;
		}

		/// <summary>The host moves the mouse to a screen position in pixels.</summary>
		public static void MouseMove(Vector3 screenPos)
		{
			mouse = new Vector3(screenPos.x, screenPos.y, 0);
		}

		/// <summary>The host releases the left button at a screen position in pixels.</summary>
		public static void MouseUp(Vector3 screenPos)
		{
			mouse = new Vector3(screenPos.x, screenPos.y, 0);
			held = false;
			releasedThisFrame = true;
		}
	}
}
