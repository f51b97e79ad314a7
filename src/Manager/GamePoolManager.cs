using System.Collections.Generic;
using UnityEngine;
using Game.Core;

namespace Game.Manager
{
	/// <summary>
	/// Pools of prefab instances, one pool per key (the prefab's resource path). Spawn hands out a
	/// resting instance or makes a new one with Instantiate; Despawn puts it back to rest, inactive
	/// under the scene object "GamePool", for the next Spawn.
	/// </summary>
	public class GamePoolManager : Singleton<GamePoolManager>
	{
		/// <summary>
		/// One prefab's instances and limits.
		/// </summary>
		private class PrefabPool
		{
			public Transform prefab;
			/// <summary>Most instances out at once.</summary>
			public int limit;
			/// <summary>Most resting instances kept; those above are destroyed on Despawn.</summary>
			public int cullAbove;
			/// <summary>Most resting instances destroyed by one Despawn.</summary>
			public int cullMaxPerPass;
			public List<Transform> spawned = new List<Transform>();
			public List<Transform> despawned = new List<Transform>();
		}

		private Dictionary<string, PrefabPool> pools = new Dictionary<string, PrefabPool>();
		private Transform root;

		/// <summary>The scene object that holds the resting instances; made again if it was destroyed.</summary>
		private Transform Root
		{
			get
			{
				if (root == null)
				{
					root = new GameObject("GamePool").transform;
				}
				return root;
			}
		}

		/// <summary>
		/// Makes the pool for key with preload resting instances. A key that already has a pool
		/// keeps it.
		/// </summary>
		public void InitPrefabPool(string key, Transform prefab, int preload, int limit, int cullAbove, int cullMaxPerPass)
		{
			if (pools.ContainsKey(key))
			{
				return;
			}
			PrefabPool pool = new PrefabPool();
			pool.prefab = prefab;
			pool.limit = limit;
			pool.cullAbove = cullAbove;
			pool.cullMaxPerPass = cullMaxPerPass;
			pools.Add(key, pool);
			for (int i = 0; i < preload; i++)
			{
				Transform instance = CreateInstance(pool);
				instance.gameObject.SetActive(false);
				pool.despawned.Add(instance);
			}
		}

		/// <summary>
		/// An active instance of key's prefab at the origin under "GamePool", or null when key has
		/// no pool or its limit of instances is out.
		/// </summary>
		public Transform Spawn(string key)
		{
			PrefabPool pool;
			if (!pools.TryGetValue(key, out pool))
			{
				Trace.LogWarning("no pool for " + key);
				return null;
			}
			Prune(pool);
			Transform instance;
			if (pool.despawned.Count > 0)
			{
				instance = pool.despawned[pool.despawned.Count - 1];
				pool.despawned.RemoveAt(pool.despawned.Count - 1);
			}
			else if (pool.spawned.Count >= pool.limit)
			{
				return null;
			}
			else
			{
				instance = CreateInstance(pool);
			}
			instance.SetParent(Root, false);
			instance.localPosition = Vector3.zero;
			instance.localRotation = pool.prefab.localRotation;
			instance.localScale = pool.prefab.localScale;
			instance.gameObject.SetActive(true);
			pool.spawned.Add(instance);
			return instance;
		}

		/// <summary>
		/// Puts a spawned instance back to rest. An instance no pool handed out is left alone.
		/// </summary>
		public void Despawn(Transform instance)
		{
			foreach (PrefabPool pool in pools.Values)
			{
				if (pool.spawned.Remove(instance))
				{
					instance.SetParent(Root, false);
					instance.gameObject.SetActive(false);
					pool.despawned.Add(instance);
					Cull(pool);
					return;
				}
			}
			Trace.LogWarning(instance.name + " was not spawned by a pool");
		}

		/// <summary>
		/// Destroys every instance of every pool and forgets the pools.
		/// </summary>
		public void ClearPerfabPool()
		{
			foreach (PrefabPool pool in pools.Values)
			{
				DestroyAll(pool.spawned);
				DestroyAll(pool.despawned);
			}
			pools.Clear();
		}

		private Transform CreateInstance(PrefabPool pool)
		{
			Transform instance = Object.Instantiate(pool.prefab);
			instance.name = pool.prefab.name;
			instance.SetParent(Root, false);
			return instance;
		}

		/// <summary>
		/// Drops the instances that were destroyed elsewhere (with an item they were put under).
		/// </summary>
		private void Prune(PrefabPool pool)
		{
			pool.spawned.RemoveAll(t => t == null);
			pool.despawned.RemoveAll(t => t == null);
		}

		private void Cull(PrefabPool pool)
		{
			Prune(pool);
			int culled = 0;
			while (pool.despawned.Count > pool.cullAbove && culled < pool.cullMaxPerPass)
			{
				Object.Destroy(pool.despawned[0].gameObject);
				pool.despawned.RemoveAt(0);
				culled++;
			}
		}

		private void DestroyAll(List<Transform> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null)
				{
					Object.Destroy(list[i].gameObject);
				}
			}
			list.Clear();
		}
	}
}
