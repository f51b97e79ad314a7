using UnityEngine;

namespace BasicScript.Component
{
	/// <summary>
	/// Press feedback for a button: ZoomIn eases the local scale to the pressed size, ZoomOut back
	/// to the normal size, each in ZOOM_TIME seconds from wherever the scale is.
	/// </summary>
	public class ButtonObject : MonoBehaviour
	{
		private const float ZOOM_TIME = 0.1f;

		private float zoomX = 1f;
		private float zoomY = 1f;
		private float normX = 1f;
		private float normY = 1f;

		private bool isAnimating;
		private float animTimer;
		private Vector2 fromScale;
		private Vector2 toScale;

		/// <summary>
		/// zoomX/zoomY is the scale while pressed, normX/normY the scale at rest.
		/// </summary>
		public void InitParams(float zoomX, float zoomY, float normX = 1f, float normY = 1f)
		{
			this.zoomX = zoomX;
			this.zoomY = zoomY;
			this.normX = normX;
			this.normY = normY;
		}

		public void ZoomIn()
		{
			StartZoom(new Vector2(zoomX, zoomY));
		}

		public void ZoomOut()
		{
			StartZoom(new Vector2(normX, normY));
		}

		private void StartZoom(Vector2 target)
		{
			fromScale = transform.localScale;
			toScale = target;
			animTimer = 0f;
			isAnimating = true;
		}

		private void Update()
		{
			if (!isAnimating)
			{
				return;
			}
			animTimer += Time.deltaTime;
			float t = animTimer / ZOOM_TIME;
			if (t >= 1f)
			{
				t = 1f;
				isAnimating = false;
			}
			Vector2 scale = fromScale + (toScale - fromScale) * t;
			transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
		}
	}
}
