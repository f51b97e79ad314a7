using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Game;
using Game.Component;
using Game.Core;
using Game.Main.View;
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
			Enter(n);
		}

		/// <summary>
		/// From the town map into place n, until it is built.
		/// </summary>
		public static void Enter(int n)
		{
			Command("tap Canvas/UILayer/MapView/ScrollView/Area/BtnScene" + "CDBFAE"[n - 1] + "/Image");
			RunUntil(() => Find("Canvas/UILayer/GameView") != null && Find("Canvas/UILayer/LoadingView") == null);
		}

		/// <summary>
		/// GameView's back button (which saves the place), until the town map is shown.
		/// </summary>
		public static void Back()
		{
			Command("tap Canvas/UILayer/GameView/BtnBack");
			RunUntil(() => Find("Canvas/UILayer/MapView") != null && Find("Canvas/UILayer/LoadingView") == null);
		}

		/// <summary>
		/// Leaves the place for the town map (which saves it) and enters place n.
		/// </summary>
		public static void Leave(int n)
		{
			Back();
			Enter(n);
		}

		/// <summary>
		/// Starts the game and enters place n, buying the unlock first for a place past the first
		/// or when asked; then runs settle seconds.
		/// </summary>
		public static void Place(int n, bool unlock = false, float settle = 0f)
		{
			Start();
			if (unlock || n > 1)
			{
				RunUntil(() => Find("Canvas/UILayer/MainView") != null);
				Unlock();
			}
			EnterPlace(n);
			Run(settle);
		}

		/// <summary>
		/// The first item with the given id, the drawer's included.
		/// </summary>
		public static BaseItem Item(int id)
		{
			return Scene.Instance.GetItemById(id);
		}

		/// <summary>
		/// The camera's world x, the middle of the view.
		/// </summary>
		public static float CameraX()
		{
			return Camera.main.transform.position.x;
		}

		/// <summary>
		/// A world point as the mouse commands take it: "x y" with a decimal point.
		/// </summary>
		public static string At(float x, float y)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1}", x, y);
		}

		/// <summary>
		/// Presses and lets go at a world point, then runs settle seconds.
		/// </summary>
		public static void Tap(float x, float y, float settle = 0.1f)
		{
			Command("down " + At(x, y));
			Command("up " + At(x, y));
			Run(settle);
		}

		/// <summary>
		/// Presses at one world point, moves to another in steps, holds there, lets go and runs
		/// settle seconds.
		/// </summary>
		public static void Drag(float x0, float y0, float x1, float y1, float hold = 0.4f, float settle = 0f)
		{
			Command("down " + At(x0, y0));
			for (int i = 1; i <= 4; i++)
			{
				Command("move " + At(x0 + (x1 - x0) * i / 4, y0 + (y1 - y0) * i / 4));
			}
			Run(hold);
			Command("up " + At(x1, y1));
			Run(settle);
		}

		/// <summary>
		/// What the game prints (its sounds and any exception) while the action runs and for
		/// settle seconds after it.
		/// </summary>
		public static string Heard(Action action, float settle = 0f)
		{
			TextWriter old = Console.Out;
			StringWriter heard = new StringWriter();
			Console.SetOut(heard);
			try
			{
				action();
				Run(settle);
			}
			finally
			{
				Console.SetOut(old);
			}
			return heard.ToString();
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
