using UnityEngine;
using Game.Core;
using Game.Main.View;

namespace Game.Manager
{
	/// <summary>
	/// Moves the scene's main camera ("Main Camera", tag MainCamera) along x inside the place's
	/// width: from a left edge at world x 0 to a right edge at the border. Each change of position
	/// fires "game.camera_pos_change" on this manager with the position as a boxed float percent
	/// (0 at the left end, 1 at the right end), which SunItem listens to, and tells the scene
	/// through Scene.OnCameraChange.
	/// </summary>
	public class CameraManager : Singleton<CameraManager>
	{
		private Camera mainCamera;
		/// <summary>The width of the place (world x of its right edge).</summary>
		private float border;
		/// <summary>The camera's own far plane, kept while a view hides the scene; below 0 until then.</summary>
		private float normalFar = -1f;

		/// <summary>The scene's main camera, found again if it was replaced.</summary>
		public Camera camera
		{
			get
			{
				if (mainCamera == null)
				{
					mainCamera = Camera.main;
				}
				return mainCamera;
			}
		}

		public Transform cameraTrans
		{
			get { return camera.transform; }
		}

		/// <summary>Half the screen width in world units.</summary>
		public float wSize
		{
			get { return camera.orthographicSize * Screen.width / Screen.height; }
		}

		/// <summary>World units per screen pixel.</summary>
		public float pixelWSize
		{
			get { return camera.orthographicSize * 2f / Screen.height; }
		}

		/// <summary>
		/// Hides the scene with a far plane of 0.1, nearer than anything drawn; 0 gives the camera
		/// its own far plane back.
		/// </summary>
		public void SetCameraFar(float far)
		{
			Camera cam = camera;
			if (normalFar < 0)
			{
				normalFar = cam.farClipPlane;
			}
			cam.farClipPlane = far > 0 ? far : normalFar;
		}

		/// <summary>
		/// Sets the place's width; the camera then keeps its view between x 0 and the border.
		/// </summary>
		public void SetBorder(float sceneLayerBorder)
		{
			border = sceneLayerBorder;
		}

		/// <summary>
		/// Puts the camera at the left end of the place.
		/// </summary>
		public void ResetPosition()
		{
			MoveTo(CalculateX(0f));
		}

		/// <summary>
		/// The camera x nearest to x that keeps the view inside the place. A place narrower than
		/// the screen keeps the camera at its left end.
		/// </summary>
		public float CalculateX(float x)
		{
			float min = wSize;
			float max = border - wSize;
			if (max <= min)
			{
				return min;
			}
			return Mathf.Clamp(x, min, max);
		}

		public void SetPositionX(float x)
		{
			MoveTo(CalculateX(x));
		}

		public Vector3 GetPosition()
		{
			return cameraTrans.position;
		}

		/// <summary>
		/// Where the camera is between the left end (0) and the right end (1) of the place.
		/// </summary>
		private float GetPercent()
		{
			float min = wSize;
			float range = border - 2f * min;
			if (range <= 0)
			{
				return 0f;
			}
			return Mathf.Clamp((cameraTrans.position.x - min) / range, 0f, 1f);
		}

		private void MoveTo(float x)
		{
			Transform trans = cameraTrans;
			Vector3 pos = trans.position;
			trans.position = new Vector3(x, pos.y, pos.z);
			float percent = GetPercent();
			Fire(new BaseEvent("game.camera_pos_change", percent));
			Singleton<Scene>.Instance.OnCameraChange(percent);
		}
	}
}
