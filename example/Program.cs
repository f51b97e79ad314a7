/*
 * Stands in for the engine: it builds the scene objects the game looks up by name, adds Client,
 * and gives the scene one step before reading any command. Each line from standard input then runs
 * as one command. A command sends pointer events to an object found by hierarchy path, moves the
 * simulated mouse to a world point, lets time pass, or prints the active hierarchy. Every input
 * command is followed by whole STEP-sized steps, so the game reacts before the next line is read.
 * Reading ends at end of input or on "quit".
 */
using System;
using System.Globalization;
using System.Text;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Plays the engine's part: builds the scene objects the game finds by name, adds Client, and
	/// runs frames at a fixed step while it reads typed commands from standard input.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// One frame's time, 1/30 s; commands advance the game only in whole steps of it.
		/// </summary>
		private const float STEP = 1f / 30f;

		public static void Main(string[] args)
		{
			BuildScene();
			Engine.Step(STEP);
			string line;
			// ReadLine returns null at end of input, which ends the loop just as "quit" does.
			while ((line = Console.ReadLine()) != null)
			{
				if (!Run(line.Trim()))
				{
					break;
				}
			}
		}

		/// <summary>
		/// The objects a scene of the game holds before Client starts: the main camera, the canvas
		/// with its UI camera and layer, the event system and the light.
		/// </summary>
		public static void BuildScene()
		{
			GameObject main = new GameObject("Main Camera");
			main.tag = "MainCamera";
			Camera camera = main.AddComponent<Camera>();
			camera.orthographicSize = 3.84f;
			main.transform.position = new Vector3(0, 0, -10);

			GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
			RectTransform canvasRect = (RectTransform)canvas.transform;
			canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
			// The 0.01 scale maps canvas pixels to world units; a 1024-pixel-wide screen gives a
			// canvas 10.24 units across.
			canvasRect.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			canvas.AddComponent<GraphicRaycaster>();
			GameObject uiCamera = new GameObject("UICamera");
			uiCamera.transform.SetParent(canvas.transform, false);
			// A local z of -1000 under the 0.01 scale puts the UI camera at world z -10, level
			// with the main camera.
			uiCamera.transform.localPosition = new Vector3(0, 0, -1000);
			Camera ui = uiCamera.AddComponent<Camera>();
			ui.orthographicSize = 3.84f;
			GameObject uiLayer = new GameObject("UILayer", typeof(RectTransform));
			uiLayer.transform.SetParent(canvas.transform, false);
			((RectTransform)uiLayer.transform).sizeDelta = canvasRect.sizeDelta;

			new GameObject("EventSystem").AddComponent<EventSystem>();
			new GameObject("Light").AddComponent<Light>();
			// Client comes last, so every object it looks up by name already exists.
			new GameObject("Client").AddComponent<Client>();
		}

		/// <summary>
		/// Runs one typed command; false on quit.
		/// </summary>
		public static bool Run(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			// arg is the whole rest of the line after the first space, so "show Canvas/UILayer"
			// gives "Canvas/UILayer".
			string arg = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : null;
			switch (words[0])
			{
				case "tap":
					// Each event in the list is followed by its own step, so a tap spans three
					// steps.
					return Pointer(arg, EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick);
				case "press":
					return Pointer(arg, EventTriggerType.PointerDown);
				case "release":
					return Pointer(arg, EventTriggerType.PointerUp, EventTriggerType.PointerClick);
				case "down":
					// These commands need two numbers, the world x and y, which ToScreen turns
					// into a screen point through the main camera, as in "down 1 2".
					Input.MouseDown(ToScreen(words));
					Engine.Step(STEP);
					return true;
				case "move":
					Input.MouseMove(ToScreen(words));
					Engine.Step(STEP);
					return true;
				case "up":
					Input.MouseUp(ToScreen(words));
					Engine.Step(STEP);
					return true;
				case "wait":
					float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
					// The half-step slack rounds to the nearest step count. "wait 0.1" runs 3
					// steps, where float drift alone could allow a fourth; "wait 0" runs none.
					for (float t = 0; t < seconds - STEP / 2; t += STEP)
					{
						Engine.Step(STEP);
					}
					return true;
				case "show":
					Show(arg);
					return true;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					return true;
			}
		}

		private static Vector3 ToScreen(string[] words)
		{
			// Invariant culture parses "1.5" the same under any system locale.
			Vector3 world = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
			return Camera.main.WorldToScreenPoint(world);
		}

		private static bool Pointer(string path, params EventTriggerType[] types)
		{
			GameObject target = Find(path);
			if (target == null)
			{
				Console.WriteLine("not found: " + path);
				return true;
			}
			foreach (EventTriggerType type in types)
			{
				EventSystem.current.SendPointer(target, type);
				Engine.Step(STEP);
			}
			return true;
		}

		/// <summary>
		/// The active object at a hierarchy path such as "Canvas/UILayer/MainView/BtnStart".
		/// </summary>
		public static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			// Only the first slash splits: "Canvas/UILayer/MainView" matches root "Canvas" and
			// hands "UILayer/MainView" to Transform.Find. Active roots of that name are tried in
			// turn until one holds the rest of the path.
			string[] parts = path.Split('/', 2);
			foreach (GameObject root in Engine.RootObjects())
			{
				if (root.name == parts[0] && root.activeSelf)
				{
					Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
					if (t != null)
					{
						return t.gameObject;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Prints the active hierarchy under a path (all roots without one): each object's world
		/// position and what it shows.
		/// </summary>
		private static void Show(string path)
		{
			StringBuilder sb = new StringBuilder();
			// A bare "show" leaves path null and prints every root.
			if (path == null)
			{
				foreach (GameObject root in Engine.RootObjects())
				{
					Describe(root.transform, 0, sb);
				}
			}
			else
			{
				GameObject target = Find(path);
				if (target == null)
				{
					sb.AppendLine("not found: " + path);
				}
				else
				{
					Describe(target.transform, 0, sb);
				}
			}
			Console.Write(sb.ToString());
		}

		private static void Describe(Transform t, int depth, StringBuilder sb)
		{
			// An inactive object is skipped together with its whole subtree.
			if (!t.gameObject.activeSelf)
			{
				return;
			}
			Vector3 p = t.position;
			sb.Append(new string(' ', depth * 2)).Append(t.name)
				.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
			Vector3 s = t.localScale;
			// Scale is printed only when it differs from one, and only its x and y.
			if (s != Vector3.one)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, " scale=({0:0.###}, {1:0.###})", s.x, s.y));
			}
			SpriteRenderer sr = t.GetComponent<SpriteRenderer>();
			if (sr != null)
			{
				sb.Append(" sprite=").Append(sr.sprite != null ? sr.sprite.name : "none").Append(" color=").Append(Hex(sr.color));
			}
			Image image = t.GetComponent<Image>();
			if (image != null)
			{
				sb.Append(" image=").Append(image.sprite != null ? image.sprite.name : "none").Append(" color=").Append(Hex(image.color));
				// Fill is printed only below a full 1.
				if (image.fillAmount < 1f)
				{
					sb.Append(string.Format(CultureInfo.InvariantCulture, " fill={0:0.##}", image.fillAmount));
				}
			}
			Text text = t.GetComponent<Text>();
			if (text != null)
			{
				sb.Append(" text=\"").Append(text.text).Append('"');
			}
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, " alpha={0:0.##}", group.alpha));
			}
			Light light = t.GetComponent<Light>();
			if (light != null)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, " intensity={0:0.##}", light.intensity));
			}
			sb.AppendLine();
			for (int i = 0; i < t.childCount; i++)
			{
				Describe(t.GetChild(i), depth + 1, sb);
			}
		}

		private static string Hex(Color c)
		{
			// The Color32 conversion maps each 0..1 channel to 0..255, so opaque white prints as
			// #FFFFFFFF.
			Color32 c32 = c;
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c32.r, c32.g, c32.b, c32.a);
		}
	}
}
