// Stand-in for DOTween (DG.Tweening): the two Transform tweens the game uses, DOScale and DOJump, with onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// The callback a tween calls when it completes.
	/// </summary>
	public delegate void TweenCallback();

	/// <summary>
	/// A running animation of one value of a Transform. Tweens advance by Time.deltaTime once a
	/// frame, after the coroutines (Engine.AfterUpdate), and take their start values on their
	/// first update; a tween whose target is destroyed stops.
	/// </summary>
	public sealed class Tweener
	{
		private static readonly List<Tweener> running = new List<Tweener>();
		private static bool hooked;

		/// <summary>Called once, after the end value has been set.</summary>
		public TweenCallback onComplete;

		private readonly Transform target;
		private readonly float duration;
		/// <summary>Takes the start values from the target.</summary>
		private readonly Action startup;
		/// <summary>Sets the target at progress t (0 to 1, not eased); t = 1 sets the end value exactly.</summary>
		private readonly Action<float> apply;
		private float elapsed;
		private bool started;

		internal Tweener(Transform target, float duration, Action startup, Action<float> apply)
		{
			this.target = target;
			this.duration = duration;
			this.startup = startup;
			this.apply = apply;
			if (!hooked)
			{
				hooked = true;
				Engine.AfterUpdate += UpdateAll;
			}
			running.Add(this);
		}

		private static void UpdateAll()
		{
			foreach (Tweener tween in running.ToArray())
			{
				if (!tween.Advance(Time.deltaTime))
				{
					running.Remove(tween);
				}
			}
		}

		/// <summary>
		/// Moves the tween on by dt; false once it has finished or its target is gone.
		/// </summary>
		private bool Advance(float dt)
		{
			if (target == null)
			{
				return false;
			}
			if (!started)
			{
				started = true;
				startup();
			}
			elapsed += dt;
			if (elapsed < duration)
			{
				apply(elapsed / duration);
				return true;
			}
			apply(1f);
			if (onComplete != null)
			{
				try
				{
					onComplete();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The tween shortcuts on Transform.
	/// </summary>
	public static class ShortcutExtensions
	{
		/// <summary>
		/// Scales the local scale to endValue over duration seconds (OutQuad).
		/// </summary>
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(target, duration,
				() => from = target.localScale,
				t => target.localScale = t >= 1f ? endValue : Vector3.Lerp(from, endValue, OutQuad(t)));
		}

		/// <summary>
		/// Moves the world position to endValue over duration seconds (OutQuad), jumping numJumps
		/// times in arcs of jumpPower height on the way.
		/// </summary>
		public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
		{
			Vector3 from = Vector3.zero;
			return new Tweener(target, duration,
				() => from = target.position,
				t =>
				{
					if (t >= 1f)
					{
						target.position = endValue;
						return;
					}
					float u = t * numJumps;
					u -= (float)Math.Floor(u);
					float height = jumpPower * 4f * u * (1f - u);
					target.position = Vector3.Lerp(from, endValue, OutQuad(t)) + new Vector3(0, height, 0);
				});
		}

		/// <summary>The default ease of the library (OutQuad).</summary>
		private static float OutQuad(float t)
		{
			return t * (2f - t);
		}
	}
}
