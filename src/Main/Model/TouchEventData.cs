using Game.Component;
using UnityEngine;

namespace Game.Main.Model
{
	/// <summary>
	/// The state of one finger (the mouse is finger 0) from press to release.
	/// </summary>
	public class TouchEventData
	{
		public int fingerId;
		/// <summary>The finger's world position.</summary>
		public Vector2 curPos;
		/// <summary>The finger's screen position at the last camera or drawer move.</summary>
		public Vector2 lastTouchPos;
		/// <summary>The press began over the UI, so the world ignores it.</summary>
		public bool isClickUI;
		/// <summary>The press hit a storage box button (Open, Close, BtnLock).</summary>
		public bool isClickSBBtn;
		/// <summary>The finger is over the storage box area.</summary>
		public bool inSBArea;
		/// <summary>This finger pans the camera.</summary>
		public bool canClrCameraMove;
		/// <summary>The item this finger holds, or null.</summary>
		public BaseItem selectItem;

		public TouchEventData(int fingerId)
		{
			this.fingerId = fingerId;
		}

		/// <summary>
		/// Clears what the last press left, at the start of a new press.
		/// </summary>
		public void Init(bool isClickUI)
		{
			this.isClickUI = isClickUI;
			curPos = Vector2.zero;
			lastTouchPos = Vector2.zero;
			isClickSBBtn = false;
			inSBArea = false;
			canClrCameraMove = false;
			selectItem = null;
		}
	}
}
