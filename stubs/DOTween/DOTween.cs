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
	/// A running animation. Tweens advance by Time.deltaTime once a frame, after the coroutines
	/// (Engine.AfterUpdate), and take their start values on their first update.
	/// </summary>
	public abstract class Tween
	{
		private static readonly List<Tween> running = new List<Tween>();
		private static bool hooked;

		/// <summary>Called once, after the end value has been set.</summary>
		public TweenCallback onComplete;

		private readonly float duration;
		private float elapsed;
		private bool started;

		protected Tween(float duration)
		{
			this.duration = duration;
			if (!hooked)
			{
				hooked = true;
				Engine.AfterUpdate += UpdateAll;
			}
			running.Add(this);
		}

		/// <summary>The object the tween moves; when it is destroyed the tween stops.</summary>
		protected abstract UnityEngine.Object Target { get; }

		/// <summary>Takes the start values from the target.</summary>
		protected abstract void Startup();

		/// <summary>Sets the target at progress t (0 to 1, not eased); t = 1 sets the end value exactly.</summary>
		protected abstract void Apply(float t);

		private static void UpdateAll()
		{
			foreach (Tween tween in running.ToArray())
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
			if (Target == null)
			{
				return false;
			}
			if (!started)
			{
				started = true;
				Startup();
			}
			elapsed += dt;
			if (elapsed < duration)
			{
				Apply(elapsed / duration);
				return true;
			}
			Apply(1f);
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
	/// A tween of one value of a Transform, given by the step function it was made with.
	/// </summary>
	public sealed class Tweener : Tween
	{
		private readonly Transform target;
		private readonly Action startup;
		private readonly Action<float> apply;

		internal Tweener(Transform target, float duration, Action startup, Action<float> apply) : base(duration)
		{
			this.target = target;
			this.startup = startup;
			this.apply = apply;
		}

		protected override UnityEngine.Object Target { get { return target; } }

		protected override void Startup()
		{
			startup();
		}

		protected override void Apply(float t)
		{
			apply(t);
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
			int jumps = Math.Max(1, numJumps);
			return new Tweener(target, duration,
				() => from = target.position,
				t =>
				{
					if (t >= 1f)
					{
						target.position = endValue;
						return;
					}
					float u = t * jumps;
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
