// Stand-in for the Unity engine: the player loop that the host runs frame by frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The engine's frame loop, which the host (the example, or a test) drives with Step. Each
	/// frame: Start, physics, Update, coroutines, tweens, LateUpdate, end-of-frame coroutines,
	/// then the objects that Destroy was called on.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<Transform> roots = new List<Transform>();
		private static readonly List<Object> pendingDestroys = new List<Object>();
		private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

		/// <summary>Runs before Update each frame (2D physics).</summary>
		public static event Action BeforeUpdate;
		/// <summary>Runs after the coroutines each frame (tweens).</summary>
		public static event Action AfterUpdate;
		/// <summary>Runs last in each frame (input resets its per-frame state).</summary>
		public static event Action EndOfFrame;

		/// <summary>The active objects of the scene, parents before children.</summary>
		public static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (Transform root in roots.ToArray())
			{
				Collect(root, list);
			}
			return list;
		}

		/// <summary>The root objects of the scene, active or not.</summary>
		public static List<GameObject> RootObjects()
		{
			return roots.ConvertAll(t => t.gameObject);
		}

		private static void Collect(Transform t, List<GameObject> list)
		{
			if (!t.gameObject.activeSelf || t.destroyed)
			{
				return;
			}
			list.Add(t.gameObject);
			for (int i = 0; i < t.childCount; i++)
			{
				Collect(t.GetChild(i), list);
			}
		}

		private static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				{
					if (mb.enabled && mb.awoken)
					{
						list.Add(mb);
					}
				}
			}
			return list;
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.isActiveAndEnabled;
		}

		/// <summary>
		/// Runs one frame of dt seconds.
		/// </summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}
			BeforeUpdate?.Invoke();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (Runs(mb))
				{
					Send(mb, "Update");
				}
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				foreach (Coroutine co in mb.coroutines.ToArray())
				{
					if (Runs(mb))
					{
						co.Step(Coroutine.Phase.Update);
					}
				}
			}
			AfterUpdate?.Invoke();
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (Runs(mb) && mb.started)
				{
					Send(mb, "LateUpdate");
				}
			}
			foreach (MonoBehaviour mb in Behaviours())
			{
				foreach (Coroutine co in mb.coroutines.ToArray())
				{
					if (Runs(mb))
					{
						co.Step(Coroutine.Phase.EndOfFrame);
					}
				}
			}
			while (pendingDestroys.Count > 0)
			{
				Object obj = pendingDestroys[0];
				pendingDestroys.RemoveAt(0);
				obj.DestroyNow();
			}
			EndOfFrame?.Invoke();
		}

		/// <summary>
		/// Destroys every object of the scene and sets the clock back to zero (between tests).
		/// </summary>
		public static void Reset()
		{
			foreach (Transform root in roots.ToArray())
			{
				root.gameObject.DestroyNow();
			}
			roots.Clear();
			pendingDestroys.Clear();
			AssetBundle.UnloadAll();
			Time.Reset();
		}

		internal static void ScheduleDestroy(Object obj)
		{
			pendingDestroys.Add(obj);
		}

		/// <summary>
		/// Awake for the scripts of an object that has just become active.
		/// </summary>
		internal static void Activate(GameObject go)
		{
			if (go.isAsset)
			{
				return;
			}
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
			{
				Awaken(mb);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
			{
				mb.StopAllCoroutines();
			}
		}

		internal static void Awaken(Component comp)
		{
			if (comp is MonoBehaviour mb && !mb.awoken && !mb.gameObject.isAsset)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
		}

		internal static void OnComponentDestroyed(Component comp)
		{
			if (comp is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				if (mb.awoken)
				{
					Send(mb, "OnDestroy");
				}
			}
		}

		/// <summary>
		/// Calls a message method by name, private ones of base classes too, as the engine does;
		/// an exception is logged and the frame goes on.
		/// </summary>
		public static void Send(Component target, string message, object arg = null)
		{
			MethodInfo method = FindMessage(target.GetType(), message);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		private static MethodInfo FindMessage(Type type, string message)
		{
			string key = type.FullName + ":" + message;
			if (messageCache.TryGetValue(key, out MethodInfo cached))
			{
				return cached;
			}
			MethodInfo found = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == message && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
				}
			}
			messageCache[key] = found;
			return found;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = dt;
			time += dt;
			realtimeSinceStartup += dt;
		}

		internal static void Reset()
		{
			deltaTime = 0;
			time = 0;
			realtimeSinceStartup = 0;
		}
	}

	/// <summary>
	/// The engine's log, written to standard output.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception e)
		{
			Console.WriteLine("Exception: " + e);
		}
	}
}
