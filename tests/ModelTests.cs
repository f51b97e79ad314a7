/*
 * Checks SceneModel and SaveManager at the data level. It covers binary config parsing for items
 * and compose pairs, saving and reloading a map archive with its links, storage box and redundant
 * entries, per-map archive storage, and ImageContainer's sprite loading. Stream and Write build
 * byte streams in the layout the parsers read, while ItemRecord and MakeItem build the records and
 * items the tests feed in. Each test starts from Harness.Reset or Harness.Start and works through
 * the SceneModel and SaveManager singletons.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.Component;
using Game.Main.Model;
using Game.Main.View;
using Game.Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class ModelTests
	{
		/// <summary>
		/// A stream in ParseUtil's format: each value written as its C# type says (int Int32, byte
		/// Byte, float Float32, bool Bool, string, int[] and string[] counted arrays; null an
		/// empty array).
		/// </summary>
		private static MemoryStream Stream(params object[] values)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			foreach (object v in values)
			{
				Write(w, v);
			}
			w.Flush();
			// Rewinding is needed because the writer leaves the position at the end, where a
			// parser would read nothing.
			ms.Position = 0;
			return ms;
		}

		private static void Write(BinaryWriter w, object v)
		{
			switch (v)
			{
				case int i: w.Write(i); break;
				case byte b: w.Write(b); break;
				case float f: w.Write(f); break;
				// A bool is written as one byte, 1 or 0.
				case bool b: w.Write((byte)(b ? 1 : 0)); break;
				// A string is written as a 4-byte UTF-8 byte count followed by its bytes, not
				// through BinaryWriter.Write(string), whose length prefix is 7-bit encoded. For
				// example, "sound_é" takes 4 + 8 bytes.
				case string s:
					byte[] bytes = Encoding.UTF8.GetBytes(s);
					w.Write(bytes.Length);
					w.Write(bytes);
					break;
				case int[] a: w.Write(a.Length); foreach (int i in a) w.Write(i); break;
				// A string array writes its count, then each element in the string format above.
				case string[] a: w.Write(a.Length); foreach (string s in a) Write(w, s); break;
				// A null, or any type not listed, writes a zero int, which a parser reads as an
				// empty count.
				default: w.Write(0); break;
			}
		}

		/// <summary>One item record in ParseItemConfig's order.</summary>
		private static object[] ItemRecord(int id, string name, int[] canPlaceTypes, string[] clickSound, byte hairRed, float floatWaterHeight)
		{
			// Values must stay in the order the parser reads them. Only id, name, canPlaceTypes,
			// clickSound, hair red and floatWaterHeight vary, so the asserts can tell which slot
			// each field came from.
			return new object[]
			{
				id, (byte)2, (byte)1, name, "model_" + id, 1.5f, (byte)14, true, false, (byte)0, (byte)0,
				3, 0, 0, canPlaceTypes, 1, (byte)0, true, 0.1f, -0.2f, 15, "", null, "", clickSound, null,
				false, 0f, 0f, 0, false,
				false, 0f, 0f, 0, false,
				false, 0f, 0f, 0,
				false, 0f, 0f, 0,
				true,
				0, 0, 0, 7, 0, 0, 0, 0, 0, 0, 0, 0,
				0, null, null,
				hairRed, (byte)20, (byte)30, (byte)0, (byte)0, (byte)0, (byte)200, (byte)100, (byte)50,
				"a=1", new[] { 5, 6 }, 2, 0, (byte)0, 1, false, false, false, false, (byte)2, floatWaterHeight
			};
		}

		[Fact]
		public void ItemConfigReadsEveryRecordFieldByField()
		{
			Harness.Reset();
			// The leading 2 is the record count, and the two records follow back to back.
			List<object> values = new List<object> { 2 };
			// This name has 8 characters but 12 UTF-8 bytes, so reading it by character count
			// would misalign every later field.
			values.AddRange(ItemRecord(1001, "椅子 chair", new[] { 2, 3 }, new[] { "sound_a", "sound_é" }, 10, 0.25f));
			// The second record tests edge values: an empty name, null arrays, a hair red of 255
			// and a negative float.
			values.AddRange(ItemRecord(70000, "", null, null, 255, -1.5f));
			SceneModel model = SceneModel.Instance;
			model.ParseItemConfig(Stream(values.ToArray()));

			Assert.Equal(2, model.itemConfig.Length);
			ItemData first = model.GetItemData(1001);
			Assert.Equal("椅子 chair", first.name);
			Assert.Equal("model_1001", first.model);
			Assert.Equal(1.5f, first.scale);
			Assert.Equal(14, first.scriptType);
			Assert.Equal(new[] { 2, 3 }, first.canPlaceTypes);
			Assert.Equal(-0.2f, first.dragY);
			// A field written as a zero count comes back null rather than empty, as the second
			// record's arrays also show.
			Assert.Null(first.dragSound);
			Assert.Equal(new[] { "sound_a", "sound_é" }, first.clickSound);
			Assert.True(first.canDestroy);
			Assert.Equal(7, first.topsId);
			// Colours are built from three bytes, with alpha 255.
			Assert.Equal(new Color32(10, 20, 30, 255), first.hairColor);
			Assert.Equal(new Color32(200, 100, 50, 255), first.color);
			Assert.Equal("a=1", first.scriptParams);
			Assert.Equal(new[] { 5, 6 }, first.createIds);
			Assert.Equal(2, first.floatType);
			Assert.Equal(0.25f, first.floatWaterHeight);
			ItemData second = model.itemConfig[1];
			Assert.Equal(70000, second.id);
			Assert.Equal("", second.name);
			Assert.Null(second.canPlaceTypes);
			Assert.Null(second.clickSound);
			Assert.Equal(new Color32(255, 20, 30, 255), second.hairColor);
			Assert.Equal(-1.5f, second.floatWaterHeight);
			// Both records carry topsId 7, and the lookup returns the first of them.
			Assert.Same(first, model.GetItemDataByTopsId(7));
		}

		[Fact]
		public void ComposeDataIsFoundFromEitherSideOfAPair()
		{
			Harness.Reset();
			SceneModel model = SceneModel.Instance;
			// After the count 3 come triples of id1, id2 and id3: (1,2,10), (3,1,11) and (4,5,12).
			model.ParseComposeConfig(Stream(3, 1, 2, 10, 3, 1, 11, 4, 5, 12));

			// Traced: id 1 is id1 of the first triple and id2 of the second, so results 10 and 11
			// come back in config order. Id 5 matches only the third triple.
			List<ComposeData> withOne = model.GetComposeData(1);
			Assert.Equal(new[] { 10, 11 }, withOne.ConvertAll(c => c.id3));
			Assert.Equal(12, Assert.Single(model.GetComposeData(5)).id3);
			// An id that appears only as a result, or not at all, gives null, not an empty list.
			Assert.Null(model.GetComposeData(10));
			Assert.Null(model.GetComposeData(99));
		}

		/// <summary>A bare item as Scene makes one: a root with a Model child, initialised with its archive data.</summary>
		private static BaseItem MakeItem(ItemData data, int index, float x, float y, int layer)
		{
			// The Model child exists before BaseItem is added, and the archive's index and mapId
			// are set before Init.
			GameObject go = new GameObject("Item" + index);
			new GameObject("Model").transform.SetParent(go.transform, false);
			BaseItem item = go.AddComponent<BaseItem>();
			ItemArchiveData archive = BaseItem.CreateBasicData(data, layer, x, y, false);
			archive.index = index;
			archive.mapId = 2;
			item.Init(archive);
			item.SetPosition(x, y);
			return item;
		}

		[Fact]
		public void SavedArchiveLoadsBackWithLinksStorageBoxAndRedundantEntriesApplied()
		{
			Harness.Reset();
			SceneModel model = SceneModel.Instance;
			ItemData table = new ItemData { id = 11, canPlaceTypes = new[] { 1 } };
			ItemData cup = new ItemData { id = 12 };
			model.itemConfig = new[] { table, cup };
			BaseItem producer = MakeItem(table, 1, 1.25f, -2.5f, 0);
			BaseItem child = MakeItem(cup, 2, 0, 0, 0);
			BaseItem made = MakeItem(cup, 3, -3f, 0.5f, 0);
			BaseItem orphan = MakeItem(cup, 6, 4f, 0f, 0);
			// The item on layer 9 is the one that reloads from the storage box archive rather than
			// the map archive.
			BaseItem boxed = MakeItem(cup, 7, 0f, 0f, 9);
			// The child is attached to the producer's front and only then moved, so the saved node
			// link and the moved position are checked separately.
			Assert.True(producer.AttachItem(child, DepthType.Front, BaseItem.AttachType.Place));
			child.SetPosition(1.5f, -2f);
			producer.archiveData.createIndexs.AddRange(new[] { 3, 4, 5 });
			made.archiveData.createParentIndex = 1;
			orphan.archiveData.createParentIndex = 9;
			// Items 4 and 5 and the producer of item 6 were removed while this map was not loaded.
			model.AddRedundantData(1, RedundantData.DataType.CreateIndex, 4);
			model.AddRedundantData(1, RedundantData.DataType.CreateIndex, 5);
			model.AddRedundantData(6, RedundantData.DataType.CreateParentIndex, 9);
			List<BaseItem> items = new List<BaseItem> { producer, child, made, orphan, boxed };

			// Saved with camera x 3.5 and max item index 7. InitData then clears the model, so
			// every assertion checks only what ParseArchiveData reads back.
			model.SaveArchiveData(2, items, 3.5f, 7);
			model.InitData();
			model.ParseArchiveData(2);

			Assert.False(model.isEmptyScene);
			// Item 7 is absent here because it reloads into sbItemArchiveData.
			Assert.Equal(new[] { 1, 2, 3, 6 }, model.itemArchiveData.ConvertAll(a => a.index));
			ItemArchiveData p = model.itemArchiveData[0];
			Assert.Equal((1.25f, -2.5f), (p.x, p.y));
			Assert.Same(table, p.itemData);
			ChildNodeData node = Assert.Single(p.frontNodes);
			Assert.Equal((2, (int)BaseItem.AttachType.Place), (node.index, node.attachType));
			// Of 3, 4 and 5 only 3 survives, because the redundant entries removed 4 and 5. Item 6
			// likewise loses its parent 9 and reads 0, and the applied entries are emptied.
			Assert.Equal(new[] { 3 }, p.createIndexs);
			ItemArchiveData c = model.itemArchiveData[1];
			Assert.Equal((1.5f, -2f), (c.x, c.y));
			Assert.True(c.resetPlace);
			Assert.Equal(1, model.itemArchiveData[2].createParentIndex);
			Assert.Equal(0, model.itemArchiveData[3].createParentIndex);
			Assert.Empty(model.redundantData);
			Assert.True(model.isSBArchiveExist);
			Assert.Equal(7, Assert.Single(model.sbItemArchiveData).index);
			Assert.Equal((7, 3.5f), (model.maxItemIndex, model.cameraX));

			// Saving with no storage-box item stores the text "Null". Reloading still reports a
			// storage box archive, only an empty one, alongside the other four items.
			items.Remove(boxed);
			model.SaveArchiveData(2, items, 0f, 7);
			Assert.Equal("Null", SaveManager.Instance.GetStorageBoxArchive());
			model.InitData();
			model.ParseArchiveData(2);
			Assert.True(model.isSBArchiveExist);
			Assert.Empty(model.sbItemArchiveData);
			Assert.Equal(4, model.itemArchiveData.Count);
		}

		[Fact]
		public void MapArchiveIsStoredCompressedPerMap()
		{
			Harness.Reset();
			string archive = "[{\"0\":1,\"1\":11,\"2\":\"1.25000\"},{\"note\":\"é\"}]";
			// The archive includes quotes, decimals and a non-ASCII character, and it must come
			// back exactly.
			SaveManager.Instance.SetMapArchive(3, archive);

			Assert.Equal(archive, SaveManager.Instance.GetMapArchive(3));
			// The raw PlayerPrefs value under "map3" differs from the text, and the key is written
			// to PlayerPrefs.json under persistentDataPath. A map never saved reads back as an
			// empty string.
			Assert.NotEqual(archive, PlayerPrefs.GetString("map3"));
			Assert.Contains("map3", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
			Assert.Equal("", SaveManager.Instance.GetMapArchive(4));
		}

		[Theory]
		[InlineData("", "icon_a", 40, 30)]
		[InlineData("icon_b", "icon_b", 64, 48)]
		public void ImageContainerShowsItsSpriteOnceLoaded(string spriteName, string shown, float width, float height)
		{
			// A bundle file listing two sprites and their sizes is written under streamingAssets
			// before the harness starts.
			string bundle = Path.Combine(Application.streamingAssetsPath, "prefabs", "test", "icons");
			Directory.CreateDirectory(Path.GetDirectoryName(bundle));
			File.WriteAllText(bundle, "{\"assets\":[{\"type\":\"Sprite\",\"name\":\"icon_a\",\"width\":40,\"height\":30},"
				+ "{\"type\":\"Sprite\",\"name\":\"icon_b\",\"width\":64,\"height\":48}]}");
			Harness.Start();
			Harness.Run(0.2f);
			GameObject icon = new GameObject("Icon");
			icon.transform.SetParent(Harness.Find("Canvas/UILayer").transform, false);
			Image image = icon.AddComponent<Image>();
			bool completed = false;
			ImageContainer container = new ImageContainer("prefabs/test/icons", "icons", icon.transform, spriteName);
			container.completeAction = () => completed = true;
			// The Image stays disabled until the container has loaded its sprite.
			Assert.False(image.enabled);

			// With no sprite name, icon_a is expected; with a name, that sprite is shown. Either
			// way the image takes the sprite's size, for example 40 by 30 for icon_a.
			container.Init();
			Harness.RunUntil(() => completed, 2f);

			Assert.True(image.enabled);
			Assert.Equal(shown, image.sprite.name);
			Assert.Equal(new Vector2(width, height), image.rectTransform.sizeDelta);
		}
	}
}
