using System;
using System.IO;
using System.Reflection;
using Game;
using Game.Core;
using Game.Manager;
using Store;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Starts the game afresh as the example does: an empty engine, no singletons, an empty save
	/// folder, the scene objects and Client; then runs frames.
	/// </summary>
	public static class Harness
	{
		public const float STEP = 1f / 30f;

		public static void Reset()
		{
			Engine.Reset();
			foreach (Type type in typeof(Client).Assembly.GetTypes())
			{
				for (Type t = type.BaseType; t != null; t = t.BaseType)
				{
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>))
					{
						t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
					}
				}
			}
			Client.Instance = null;
			if (Application.persistentDataPath.Contains("game-tests-") && Directory.Exists(Application.persistentDataPath))
			{
				Directory.Delete(Application.persistentDataPath, true);
			}
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		}

		public static void Start()
		{
			Reset();
			Example.Program.BuildScene();
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += STEP)
			{
				Engine.Step(STEP);
			}
		}

		/// <summary>
		/// Runs frames until the condition holds; fails after the given time.
		/// </summary>
		public static void RunUntil(Func<bool> condition, float seconds = 20f)
		{
			for (float t = 0; t < seconds; t += STEP)
			{
				if (condition())
				{
					return;
				}
				Engine.Step(STEP);
			}
			Assert.True(condition(), "not reached in " + seconds + " s");
		}

		/// <summary>
		/// Buys the unlock through the store stand-in, which pays only for a test that asks it to.
		/// </summary>
		public static void Unlock()
		{
			AppStore.PayNextRequests = true;
			Singleton<PurchasingManager>.Instance.RestorePurchases();
			AppStore.PayNextRequests = false;
			Run(0.1f);
		}

		/// <summary>
		/// From the title screen to place n (1 to 6), through the town map's place button, until
		/// the place is built and the loading view is gone.
		/// </summary>
		public static void EnterPlace(int n)
		{
			RunUntil(() => Find("Canvas/UILayer/MainView/BtnStart") != null && Find("Canvas/UILayer/LoadingView") == null);
			Command("tap Canvas/UILayer/MainView/BtnStart");
			RunUntil(() => Find("Canvas/UILayer/MapView") != null && Find("Canvas/UILayer/LoadingView") == null);
			Command("tap Canvas/UILayer/MapView/ScrollView/Area/BtnScene" + "CDBFAE"[n - 1] + "/Image");
			RunUntil(() => Find("Canvas/UILayer/GameView") != null && Find("Canvas/UILayer/LoadingView") == null);
		}

		public static GameObject Find(string path)
		{
			return Example.Program.Find(path);
		}

		public static void Command(string line)
		{
			Example.Program.Run(line);
		}
	}
}
