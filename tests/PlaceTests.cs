using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Game.Component;
using Game.Const;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Event;
using Game.Main.Model;
using Game.Main.View;
using Game.Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
	public class PlaceTests
	{
		private const string UI = "Canvas/UILayer/";
		private const string MAP = UI + "MapView";
		private const string GAME = UI + "GameView";
		private const string STORE = UI + "PurchaseView";
		private const string GATE = UI + "ValidationView";
		private const string DRAWER_LOCK = "StorageBox/Floor/Anchor/LockMask";

		/// <summary>The mouse pressed at from, dragged to to and let go, then the place settles.</summary>
		private static void Drag(Vector3 from, Vector3 to)
		{
			Harness.Command("down " + Harness.At(from.x, from.y));
			for (int i = 1; i <= 5; i++)
			{
				Vector3 at = Vector3.Lerp(from, to, i / 5f);
				Harness.Command("move " + Harness.At(at.x, at.y));
			}
			Harness.Command("up " + Harness.At(to.x, to.y));
			Harness.Run(2f);
		}

		private static Vector3 Centre(BaseItem item)
		{
			return item.transform.Find("Model").GetComponent<Collider2D>().bounds.center;
		}

		/// <summary>The first draggable item standing on the place's own layer within the screen.</summary>
		private static BaseItem DraggableInView()
		{
			foreach (Transform child in Harness.Find("Map/SceneLayer/Item").transform)
			{
				BaseItem item = child.GetComponent<BaseItem>();
				if (item.itemData.canDrag && Math.Abs(Centre(item).x - CameraX()) < 4f)
				{
					return item;
				}
			}
			throw new InvalidOperationException("no draggable item in view");
		}

		/// <summary>The shipped bundle's JSON root asset (maps and drawer are read as authored).</summary>
		private static JsonElement Bundle(string path)
		{
			string text = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, path));
			return JsonDocument.Parse(text).RootElement.GetProperty("assets")[0];
		}

		private static JsonElement Child(JsonElement node, string name)
		{
			foreach (JsonElement child in node.GetProperty("children").EnumerateArray())
			{
				if (child.GetProperty("name").GetString() == name)
				{
					return child;
				}
			}
			throw new KeyNotFoundException(name);
		}

		private static IEnumerable<JsonElement> Children(JsonElement node)
		{
			return node.TryGetProperty("children", out JsonElement children) ? children.EnumerateArray() : new JsonElement[0];
		}

		/// <summary>The item id of an authored name: "id", "id,front,1", "Cid,front,1" or "id,mapId,x,y".</summary>
		private static int IdOf(JsonElement node)
		{
			return int.Parse(node.GetProperty("name").GetString().Split(',')[0].TrimStart('C'));
		}

		/// <summary>Every item id authored under an item node, its children's too.</summary>
		private static void CollectIds(JsonElement node, List<int> ids)
		{
			foreach (JsonElement child in Children(node))
			{
				ids.Add(IdOf(child));
				CollectIds(child, ids);
			}
		}

		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		[InlineData(3)]
		[InlineData(4)]
		[InlineData(5)]
		[InlineData(6)]
		public void EachPlaceButtonBuildsItsPlaceFromItsMap(int n)
		{
			Harness.Start();
			Harness.EnterPlace(n);
			Assert.Equal(n, Scene.Instance.GetMapId());
			JsonElement map = Bundle("prefabs/map/map" + n);
			foreach (string layer in new[] { "SceneLayer", "DistLayer" })
			{
				JsonElement authored = Child(Child(map, layer), "Item");
				List<int> ids = new List<int>();
				CollectIds(authored, ids);
				List<int> built = new List<int>();
				foreach (BaseItem item in Harness.Find("Map/" + layer + "/Item").GetComponentsInChildren<BaseItem>())
				{
					built.Add(item.itemData.id);
				}
				foreach (int id in ids)
				{
					Assert.True(built.Remove(id), "item " + id + " of map " + n + " is missing");
				}
				// Items that do not stand on a platform stay just where the map puts them.
				foreach (JsonElement node in Children(authored))
				{
					Vector3 pos = new Vector3(node.GetProperty("pos")[0].GetSingle(), node.GetProperty("pos")[1].GetSingle());
					if (SceneModel.Instance.GetItemData(IdOf(node)).placeType == 0)
					{
						Assert.Contains(Harness.Find("Map/" + layer + "/Item").GetComponentsInChildren<BaseItem>(), item =>
							item.itemData.id == IdOf(node) && Math.Abs(item.transform.position.x - pos.x) < 0.01f && Math.Abs(item.transform.position.y - pos.y) < 0.01f);
					}
				}
			}
			// Loose items off the platforms stand on the ground, as the characters do.
			float ground = Harness.Find("Map/Ground").GetComponentsInChildren<Collider2D>()[0].bounds.max.y;
			foreach (Transform child in Harness.Find("Map/SceneLayer/Item").transform)
			{
				BaseItem item = child.GetComponent<BaseItem>();
				Assert.False(item.itemData.canDrag && child.position.y < ground - 0.01f, "item " + item.itemData.id + " of map " + n + " is under the ground");
			}
			// The drawer holds the characters its prefab names.
			List<int> waiting = new List<int>();
			CollectIds(Child(Child(Child(Child(Bundle("prefabs/map/storagebox"), "Floor"), "Anchor"), "Box"), "Item"), waiting);
			Assert.Equal(waiting.Count, Harness.Find("StorageBox/Floor/Anchor/Box/Item").transform.childCount);
			// Place 1 is free; the others show the lock mask while the game is locked.
			Assert.Equal(n != 1, Harness.Find(GAME + "/LockMask").activeSelf);
			// No saved camera: the view starts at the place's left end; touch is taken.
			Assert.Equal(CameraManager.Instance.wSize, CameraX(), 3);
			Assert.NotNull(Harness.Find(GAME + "/BtnBack"));
			float x = CameraX();
			Drag(new Vector3(x + 2f, 3.7f), new Vector3(x, 3.7f));
			Assert.True(CameraX() > x + 1f);
		}

		[Fact]
		public void BackSavesThePlaceAndTheMapsResetBringsItsOwnItemsBack()
		{
			Harness.Start();
			Harness.EnterPlace(1);
			BaseItem item = DraggableInView();
			int id = item.itemData.id;
			Vector3 authored = item.transform.position;
			Drag(Centre(item), Centre(item) + new Vector3(-3f, 0.5f));
			Vector3 moved = item.transform.position;
			Assert.True(moved.x < authored.x - 1f);
			float x = CameraX();
			Drag(new Vector3(x + 2f, 3.7f), new Vector3(x, 3.7f));
			float cameraX = CameraX();
			Back();
			Assert.True(PlayerPrefs.HasKey("mapBasicData1"));

			Enter(1);
			Assert.Equal(cameraX, CameraX(), 3);
			Assert.Equal(moved.x, Scene.Instance.GetItemById(id).transform.position.x, 2);
			Assert.Equal(moved.y, Scene.Instance.GetItemById(id).transform.position.y, 2);
			Back();

			Harness.Command("press " + MAP + "/BtnReset");
			Harness.Run(1.2f);
			Harness.Command("release " + MAP + "/BtnReset");
			Harness.RunUntil(() => !Harness.Find(MAP + "/Mask").activeSelf, 4f);
			Enter(1);
			Assert.Equal(CameraManager.Instance.wSize, CameraX(), 3);
			Assert.Equal(authored.x, Scene.Instance.GetItemById(id).transform.position.x, 2);
			Assert.Equal(authored.y, Scene.Instance.GetItemById(id).transform.position.y, 2);
		}

		/// <summary>
		/// Place 1 is played; in a locked place a drag over an item only moves the camera. The
		/// drawer is locked in both.
		/// </summary>
		[Theory]
		[InlineData(1)]
		[InlineData(2)]
		public void OnlyPlaceOneIsPlayedWhileTheGameIsLocked(int n)
		{
			Harness.Start();
			Harness.EnterPlace(n);
			Assert.True(Harness.Find(DRAWER_LOCK).activeSelf);
			BaseItem item = DraggableInView();
			Vector3 before = item.transform.position;
			float x = CameraX();
			Drag(Centre(item), Centre(item) + new Vector3(-2f, 0.5f));
			Assert.Equal(n == 1, (item.transform.position - before).magnitude > 1f);
			Assert.Equal(n != 1, CameraX() > x + 1f);
		}

		/// <summary>
		/// The lock mask's button (place 2) and the drawer's lock (place 1, drawer opened) open the
		/// store, which reports no price, so its button shows BUY; Buy and Restore go through the
		/// gate to the store, which answers unpaid, so all stays locked. The store speaks the
		/// player's language and keeps its dimming mask over the gate until it closes.
		/// </summary>
		[Theory]
		[InlineData(2)]
		[InlineData(1)]
		public void LockButtonsOpenTheStoreWhoseUnpaidAnswersUnlockNothing(int n)
		{
			CultureInfo before = CultureInfo.CurrentUICulture;
			CultureInfo.CurrentUICulture = new CultureInfo("it-IT");
			try
			{
				Harness.Start();
				Harness.EnterPlace(n);
			}
			finally
			{
				CultureInfo.CurrentUICulture = before;
			}
			if (n == 1)
			{
				Vector3 open = Harness.Find("StorageBox/Btn/Open").transform.position;
				Drag(open, open);
				Vector3 btnLock = Harness.Find(DRAWER_LOCK + "/BtnLock").transform.position;
				Drag(btnLock, btnLock);
			}
			else
			{
				Harness.Command("tap " + GAME + "/LockMask/BtnUnlock");
			}
			Harness.RunUntil(() => Harness.Find(STORE + "/Block1/BtnPurchase/Text") != null, 2f);
			Assert.Equal("BUY", Harness.Find(STORE + "/Block1/BtnPurchase/Text").GetComponent<Text>().text);
			Assert.Equal("Sblocca tutto", Harness.Find(STORE + "/Block1/TxtTitle").GetComponent<Text>().text);

			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try
			{
				foreach (string button in new[] { "Block1/BtnPurchase", "BtnRestore" })
				{
					Harness.Command("tap " + STORE + "/" + button);
					Harness.RunUntil(() => Harness.Find(GATE) != null, 2f);
					foreach (char key in "1990")
					{
						Harness.Command("tap " + GATE + "/Nums/" + key);
					}
					Harness.RunUntil(() => Harness.Find(GATE) == null, 2f);
					Harness.Run(0.2f);
					Assert.True(Harness.Find(GAME + "/Mask").activeSelf);
				}
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Matches("purchase .+: not paid", log.ToString());
			Assert.Contains("restore purchases: nothing paid", log.ToString());
			Assert.False(SaveManager.Instance.IsUnlock);
			Harness.Command("tap " + STORE + "/BtnClose");
			Assert.Null(Harness.Find(STORE));
			Assert.False(Harness.Find(GAME + "/Mask").activeSelf);
			Assert.Equal(n != 1, Harness.Find(GAME + "/LockMask").activeSelf);
			Assert.True(Harness.Find(DRAWER_LOCK).activeSelf);
		}

		[Fact]
		public void PaidStoreUnlocksTheOpenPlaceAndItsDrawer()
		{
			Harness.Start();
			Harness.EnterPlace(3);
			Assert.True(Harness.Find(GAME + "/LockMask").activeSelf);
			Harness.Unlock();
			Assert.True(SaveManager.Instance.IsUnlock);
			Assert.False(Harness.Find(GAME + "/LockMask").activeSelf);
			Assert.False(Harness.Find(DRAWER_LOCK).activeSelf);
			// Scene.UnlockScene has run: the place is played.
			BaseItem item = DraggableInView();
			Vector3 before = item.transform.position;
			Drag(Centre(item), Centre(item) + new Vector3(-2f, 0.5f));
			Assert.True((item.transform.position - before).magnitude > 1f);
		}

		/// <summary>
		/// The item and compose config are read before the title shows; a place's items get their
		/// compose lists as the place loads.
		/// </summary>
		[Fact]
		public void ConfigIsReadAtTheStartAndComposeListsReachThePlacesItems()
		{
			Harness.Start();
			Harness.RunUntil(() => Harness.Find(UI + "MainView") != null);
			SceneModel model = SceneModel.Instance;
			// Each config text asset starts with its record count.
			Dictionary<string, int> counts = new Dictionary<string, int>();
			string text = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, PathConst.CONFIG + "config"));
			foreach (JsonElement asset in JsonDocument.Parse(text).RootElement.GetProperty("assets").EnumerateArray())
			{
				counts[asset.GetProperty("name").GetString()] = BitConverter.ToInt32(asset.GetProperty("bytes").GetBytesFromBase64(), 0);
			}
			Assert.Equal(counts["itemconfig"], model.itemConfig.Length);
			Assert.Equal(counts["composeconfig"], model.composeConfig.Length);

			Harness.EnterPlace(1);
			ComposeData pair = null;
			foreach (BaseItem item in Harness.Find("Map").GetComponentsInChildren<BaseItem>())
			{
				List<ComposeData> expected = model.GetComposeData(item.itemData.id);
				Assert.Equal(expected == null ? 0 : expected.Count, item.itemData.composeData == null ? 0 : item.itemData.composeData.Count);
				if (expected != null && Scene.Instance.GetItemById(expected[0].id1) != null && Scene.Instance.GetItemById(expected[0].id2) != null)
				{
					pair = expected[0];
				}
			}
			// One of place 1's pairs dropped on the other: both go (game.remove_item) and the
			// composed item stands in their place.
			Assert.NotNull(pair);
			Vector3 target = Centre(Scene.Instance.GetItemById(pair.id2));
			Drag(Centre(Scene.Instance.GetItemById(pair.id1)), target);
			Assert.Null(Scene.Instance.GetItemById(pair.id1));
			Assert.Null(Scene.Instance.GetItemById(pair.id2));
			Assert.Equal(target.x, Scene.Instance.GetItemById(pair.id3).transform.position.x, 1);
		}

		/// <summary>
		/// Positions, floating state, the characters' places and the camera are saved as numbers
		/// that read back the same whatever the culture.
		/// </summary>
		[Fact]
		public void PlaceSavedUnderACommaCultureComesBackAsItWas()
		{
			CultureInfo before = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
			try
			{
				Harness.Place(5);
				float x = CameraX();
				Drag(new Vector3(x + 1f, 3.7f), new Vector3(x, 3.7f));
				float cameraX = CameraX();
				List<BaseItem> left = new List<BaseItem>(Harness.Find("Map").GetComponentsInChildren<BaseItem>());
				List<KeyValuePair<int, Vector3>> saved = new List<KeyValuePair<int, Vector3>>();
				foreach (BaseItem item in left)
				{
					saved.Add(new KeyValuePair<int, Vector3>(item.itemData.id, item.transform.position));
				}
				// The surfer is saved again while place 3 is played, and the scanner's display there.
				Back();
				Enter(3);
				Harness.Drag(8.2f, 0.85f, 8.7f, 0.85f, 0f);
				Vector3 display = Item(174).transform.Find("Model/Displayer").localPosition;
				Back();
				Enter(5);
				Assert.Equal(cameraX, CameraX(), 3);
				List<BaseItem> back = new List<BaseItem>(Harness.Find("Map").GetComponentsInChildren<BaseItem>());
				Assert.Equal(saved.Count, back.Count);
				// Floating items bob a little while the place is left and entered.
				foreach (KeyValuePair<int, Vector3> item in saved)
				{
					BaseItem same = back.Find(b => b.itemData.id == item.Key && (b.transform.position - item.Value).magnitude < 0.2f);
					Assert.True(same != null, "item " + item.Key + " at " + item.Value + " moved");
					back.Remove(same);
				}
				Back();
				Enter(3);
				Assert.Equal(display, Item(174).transform.Find("Model/Displayer").localPosition);
			}
			finally
			{
				CultureInfo.CurrentCulture = before;
			}
		}

		/// <summary>
		/// Each item of the shipped config loads its model prefab and effects through the game's
		/// loader, and every name in the six maps and the drawer is an item of the config.
		/// </summary>
		[Fact]
		public void ShippedConfigHasEveryModelAndEffectAndEveryPlaceNameIsAnItem()
		{
			Harness.Start();
			Harness.RunUntil(() => Harness.Find(UI + "MainView") != null);
			SceneModel model = SceneModel.Instance;
			HashSet<string> assets = new HashSet<string>();
			foreach (ItemData data in model.itemConfig)
			{
				assets.Add(PathConst.MODEL + data.model);
				foreach (string effect in new[] { data.effect, data.dragEfc })
				{
					if (!string.IsNullOrEmpty(effect))
					{
						assets.Add(PathConst.EFFECT + effect);
					}
				}
			}
			List<string> missing = new List<string>();
			int answered = 0;
			foreach (string path in assets)
			{
				ResourceLoader loader = new ResourceLoader(path, path.Substring(path.LastIndexOf('/') + 1) + ".prefab");
				loader.Bind(LoadEvent.LOAD_COMPLETE, evt => answered++);
				loader.Bind(LoadEvent.LOAD_ERROR, evt =>
				{
					answered++;
					missing.Add(path);
				});
				loader.Load();
			}
			Harness.RunUntil(() => answered == assets.Count, 10f);
			Assert.Empty(missing);

			List<int> ids = new List<int>();
			for (int n = 1; n <= 6; n++)
			{
				JsonElement map = Bundle("prefabs/map/map" + n);
				CollectIds(Child(Child(map, "SceneLayer"), "Item"), ids);
				CollectIds(Child(Child(map, "DistLayer"), "Item"), ids);
			}
			CollectIds(Child(Child(Child(Child(Bundle("prefabs/map/storagebox"), "Floor"), "Anchor"), "Box"), "Item"), ids);
			Assert.All(ids, id => Assert.NotNull(model.GetItemData(id)));
		}
	}
}
