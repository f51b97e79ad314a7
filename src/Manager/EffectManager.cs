using System.Collections;
using UnityEngine;
using Game.Core;

namespace Game.Manager
{
	/// <summary>
	/// Shows one-shot effects: an instance from the effect's pool (the pools Scene makes for the
	/// effects it preloads, keyed by PathConst.EFFECT + name) is placed at a position, its particle
	/// systems play, and it goes back to its pool after the given time.
	/// </summary>
	public class EffectManager : Singleton<EffectManager>
	{
		/// <summary>
		/// Shows the effect at pos for duration seconds. An effect with no pool shows nothing.
		/// </summary>
		public void ShowEffect(string path, Vector3 pos, float duration = 1f)
		{
			Transform effect = Singleton<GamePoolManager>.Instance.Spawn(path);
			if (effect == null)
			{
				return;
			}
			effect.position = pos;
			ParticleSystem[] systems = effect.GetComponentsInChildren<ParticleSystem>();
			for (int i = 0; i < systems.Length; i++)
			{
				systems[i].Play();
			}
			Client.Instance.StartCoroutine(DespawnLater(effect, duration));
		}

		private IEnumerator DespawnLater(Transform effect, float duration)
		{
			yield return new WaitForSeconds(duration);
			// The pool may have been cleared (and the effect destroyed) when the place was left.
			if (effect != null)
			{
				Singleton<GamePoolManager>.Instance.Despawn(effect);
			}
		}
	}
}
