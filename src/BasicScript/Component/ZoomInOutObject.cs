using System;
using UnityEngine;

namespace BasicScript.Component
{
	/// <summary>
	/// Pulses the object's scale without end: it grows from its own scale by the fraction range
	/// and back, speed times a second.
	/// </summary>
	public class ZoomInOutObject : MonoBehaviour
	{
		/// <summary>How far the scale grows, as a fraction of the object's scale (0.1 = 10%).</summary>
		public float range = 0.1f;
		/// <summary>Pulses per second.</summary>
		public float speed = 1f;

		private bool hasBaseScale;
		private Vector3 baseScale;
		private float timer;

		private void Update()
		{
			if (!hasBaseScale)
			{
				baseScale = transform.localScale;
				hasBaseScale = true;
			}
			timer += Time.deltaTime * speed;
			// 0 at the start of each pulse, 1 halfway, then back to 0.
			float wave = (float)(1 - Math.Cos(timer * 2 * Math.PI)) / 2f;
			transform.localScale = baseScale * (1f + range * wave);
		}
	}
}
