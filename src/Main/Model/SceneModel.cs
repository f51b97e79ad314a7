/*
 * Holds the item and compose tables read from binary streams, a fixed map table and the save state
 * of the current map. ParseComposeConfig and ParseItemConfig fill arrays that every lookup here
 * scans linearly, and ParseItemArchiveData needs itemConfig loaded first. SaveArchiveData splits
 * live items into a map archive and a storage-box archive, then writes them, the redundant records
 * and the camera data through SaveManager. ParseArchiveData reads those four strings back, loading
 * redundant records first because item parsing consumes them. InitData is the only place that
 * resets the empty-scene and storage-box flags.
 */
using System.Collections.Generic;
using System.IO;
using Game.Component;
using SimpleJSON;
using UnityEngine;
using Game.Const;
using Game.Core;
using Game.Manager;
using Game.Utils;

namespace Game.Main.Model
{
	public class SceneModel : Singleton<SceneModel> 
	{
		public ComposeData[] composeConfig;
		public ItemData[] itemConfig;

		public MapData[] mapConfig;

		/// <summary>
		/// Set true by InitData and cleared by ParseArchiveData only when the map archive string is
		/// non-empty.
		/// </summary>
		public bool isEmptyScene;
		/// <summary>
		/// Becomes true whenever a storage-box string was saved, including the "Null" marker for an
		/// empty box, so it can be true while sbItemArchiveData stays empty.
		/// </summary>
		public bool isSBArchiveExist;
		/// <summary>
		/// Items parsed from the current map's archive. sbItemArchiveData holds storage-box items,
		/// characters and items parented to characters, which are saved in one archive not keyed by
		/// map id.
		/// </summary>
		public List<ItemArchiveData> itemArchiveData = new List<ItemArchiveData>();
		public List<ItemArchiveData> sbItemArchiveData = new List<ItemArchiveData>();
		/// <summary>
		/// Records that patch loaded items. ParseItemArchiveData removes each one it applies, and
		/// SaveArchiveData writes whatever is left plus any added since.
		/// </summary>
		public List<RedundantData> redundantData = new List<RedundantData>();

		/// <summary>
		/// Filled by ParseArchiveData from the map's basic data, and 0 when that data is missing;
		/// cameraX follows the same rule.
		/// </summary>
		public int maxItemIndex;
		public float cameraX;

		public float mapViewScrollX = int.MinValue;

		public bool isElevatorTransfer;

		public SceneModel()
		{
			// Runs in the constructor, so the map table exists before any config is parsed.
			InitMapConfig();
		}

		public void InitData()
		{
			// Resets only the flags and the two item lists; redundantData, maxItemIndex and
			// cameraX keep their values until ParseArchiveData overwrites them. Call this before
			// ParseArchiveData, which only ever sets isEmptyScene to false and isSBArchiveExist to
			// true.
			isEmptyScene = true;
			isSBArchiveExist = false;
			itemArchiveData.Clear();
			sbItemArchiveData.Clear();
		}

        public void InitMapConfig()
        {
            // Builds a fixed table of six entries and replaces any earlier array on each call.
            mapConfig = new MapData[6];
            mapConfig[0] = new MapData(1, 0f, 0.36f);
            mapConfig[1] = new MapData(2, 0.04f, 0.4f);
            mapConfig[2] = new MapData(3, 0f, 0.4f);
            mapConfig[3] = new MapData(4, 0.32f, 0.4f);
            mapConfig[4] = new MapData(5, 0.4f, 0.4f);
            mapConfig[5] = new MapData(6, 0.16f, 0.4f);
        }
		
		//analysis ComposeConfig
		public void ParseComposeConfig(MemoryStream ms)
		{
			// Stream layout: an Int32 count, then three Int32 values per record, read as id1, id2,
			// id3.
			int length = ParseUtil.ReadInt32(ms);
			composeConfig = new ComposeData[length];
			for (int i = 0; i < length; i++)
			{
				ComposeData data = new ComposeData();
                data.id1 = ParseUtil.ReadInt32(ms);
                data.id2 = ParseUtil.ReadInt32(ms);
                data.id3 = ParseUtil.ReadInt32(ms);
				composeConfig[i] = data;
			}
		}

		//基于ID的正向查询（返回所有可与该物件合成的数据列表）
		public List<ComposeData> GetComposeData(int id)
		{
			// Returns null rather than an empty list when nothing matches, so callers must check
			// for null. Only id1 and id2 are compared: a record with id1 7, id2 9 and id3 12 is
			// returned for 7 or 9 but not for 12.
			List<ComposeData> list = null;
			for(int i = 0; i < composeConfig.Length; i++)
			{
                if(composeConfig[i].id1 == id || composeConfig[i].id2 == id)
				{
					if(list == null)
					{
						list = new List<ComposeData>();
					}
                    list.Add(composeConfig[i]);
				}
			}
			return list;
		}

		//analysis ItemConfig
		public void ParseItemConfig(MemoryStream ms)
		{
			// Each record's fields are read in a fixed order that must match the binary layout
			// exactly; adding, dropping or reordering one read shifts every later field and every
			// later record.
			int length = ParseUtil.ReadInt32(ms);
			itemConfig = new ItemData[length];
			for (int i = 0; i < length; i++)
			{
				ItemData data = new ItemData();
				data.id = ParseUtil.ReadInt32(ms);
				data.type = ParseUtil.ReadByte(ms);
				data.layer = ParseUtil.ReadByte(ms);
                data.name = ParseUtil.ReadString(ms);
				data.model = ParseUtil.ReadString(ms);
				data.scale = ParseUtil.ReadFloat32(ms);
				data.scriptType = ParseUtil.ReadByte(ms);
				data.canEat = ParseUtil.ReadBool(ms);
				data.canSit = ParseUtil.ReadBool(ms);
				data.sitType = ParseUtil.ReadByte(ms);
				data.lieType = ParseUtil.ReadByte(ms);
				data.placeType = ParseUtil.ReadInt32(ms);
				data.placeAttachType = ParseUtil.ReadInt32(ms);
				data.placeSortType = ParseUtil.ReadInt32(ms);
				data.canPlaceTypes = ParseUtil.ReadInt32Array(ms);
				data.placeAmount = ParseUtil.ReadInt32(ms);
				data.checkDirType = ParseUtil.ReadByte(ms);
				data.canDrag = ParseUtil.ReadBool(ms);
				data.dragX = ParseUtil.ReadFloat32(ms);
				data.dragY = ParseUtil.ReadFloat32(ms);
				data.dragAngle = ParseUtil.ReadInt32(ms);
				data.dragEfc = ParseUtil.ReadString(ms);
				data.dragSound = ParseUtil.ReadStringArray(ms);
				data.effect = ParseUtil.ReadString(ms);
				data.clickSound = ParseUtil.ReadStringArray(ms);
				data.quicklyClickSound = ParseUtil.ReadStringArray(ms);
				data.canHold = ParseUtil.ReadBool(ms);
				data.holdX = ParseUtil.ReadFloat32(ms);
				data.holdY = ParseUtil.ReadFloat32(ms);
				data.holdAngle = ParseUtil.ReadInt32(ms);
				data.holdFlip = ParseUtil.ReadBool(ms);
				data.canPutHead = ParseUtil.ReadBool(ms);
				data.putHeadX = ParseUtil.ReadFloat32(ms);
				data.putHeadY = ParseUtil.ReadFloat32(ms);
				data.putHeadAngle = ParseUtil.ReadInt32(ms);
				data.hideHair = ParseUtil.ReadBool(ms);
				data.canPutFace = ParseUtil.ReadBool(ms);
				data.putFaceX = ParseUtil.ReadFloat32(ms);
				data.putFaceY = ParseUtil.ReadFloat32(ms);
				data.putFaceAngle = ParseUtil.ReadInt32(ms);
				data.canPutBody = ParseUtil.ReadBool(ms);
				data.putBodyX = ParseUtil.ReadFloat32(ms);
				data.putBodyY = ParseUtil.ReadFloat32(ms);
				data.putBodyAngle = ParseUtil.ReadInt32(ms);
				data.canDestroy = ParseUtil.ReadBool(ms);
				data.headId = ParseUtil.ReadInt32(ms);
				data.hairId = ParseUtil.ReadInt32(ms);
                data.bodyId = ParseUtil.ReadInt32(ms);
				data.topsId = ParseUtil.ReadInt32(ms);
				data.topsIconId = ParseUtil.ReadInt32(ms);
				data.pantsId = ParseUtil.ReadInt32(ms);
				data.shoesId = ParseUtil.ReadInt32(ms);
				data.browId = ParseUtil.ReadInt32(ms);
				data.eyeId = ParseUtil.ReadInt32(ms);
				data.noseId = ParseUtil.ReadInt32(ms);
				data.mouthId = ParseUtil.ReadInt32(ms);
				data.featureId = ParseUtil.ReadInt32(ms);
                data.normalAngle = ParseUtil.ReadInt32(ms);
				data.parentAngleTyes = ParseUtil.ReadInt32Array(ms);
				data.parentAngles = ParseUtil.ReadInt32Array(ms);
				// C# evaluates arguments left to right, so the three bytes are read as red, green,
				// blue; alpha is always 255.
				data.hairColor = new Color32(ParseUtil.ReadByte(ms), ParseUtil.ReadByte(ms), ParseUtil.ReadByte(ms), 255);
				data.bodyColor = new Color32(ParseUtil.ReadByte(ms), ParseUtil.ReadByte(ms), ParseUtil.ReadByte(ms), 255);
				data.color = new Color32(ParseUtil.ReadByte(ms), ParseUtil.ReadByte(ms), ParseUtil.ReadByte(ms), 255);
				data.scriptParams = ParseUtil.ReadString(ms);
				data.createIds = ParseUtil.ReadInt32Array(ms);
				data.createAmount = ParseUtil.ReadInt32(ms);
				data.changeId = ParseUtil.ReadInt32(ms);
				data.tyreId = ParseUtil.ReadByte(ms);
				data.state = ParseUtil.ReadInt32(ms);
				data.canFlip = ParseUtil.ReadBool(ms);
				data.canBurn = ParseUtil.ReadBool(ms);
				data.forceStand = ParseUtil.ReadBool(ms);
				data.collForceFront = ParseUtil.ReadBool(ms);
				data.floatType = ParseUtil.ReadByte(ms);
				data.floatWaterHeight = ParseUtil.ReadFloat32(ms);
				itemConfig[i] = data;
			}
		}

		/// <summary>
		/// Turns a comma list such as "3,15,22" into {3, 15, 22}. It returns null for "0" or an
		/// empty string, and int.Parse throws on any part that is not a number.
		/// </summary>
		private int[] GetIdArr(string val)
		{
			int[] arr = null;
			if (!val.Equals("0") && !string.IsNullOrEmpty(val))
			{
				string[] tempArr = val.Split(',');
				arr = new int[tempArr.Length];
				for (int i = 0; i < tempArr.Length; i++)
				{
					arr[i] = int.Parse(tempArr[i]);
				}
			}
			return arr;
		}

		public ItemData GetItemData(int id)
		{
			// Linear scan that returns the first record with this id, or null. itemConfig must
			// already be parsed, or the Length access throws.
			for (int i = 0; i < itemConfig.Length; i++)
			{
				ItemData itemData = itemConfig[i];
				if (itemData.id == id)
					return itemData;
			}
			return null;
		}

		public ItemData GetItemDataByTyreId(int id)
		{
			for (int i = 0; i < itemConfig.Length; i++)
			{
				ItemData itemData = itemConfig[i];
				// Only TYRE items are considered, so a non-tyre item with the same tyreId is
				// ignored.
				if (itemData.scriptType == ItemScriptTypeConst.TYRE)
				{
					if(itemData.tyreId == id)
						return itemData;
				}
			}
			return null;
		}

		public ItemData GetItemDataByTopsId(int id)
		{
			// An id of 0 returns null at once, so items with no tops id are never matched.
			if (id == 0) return null;

			for (int i = 0; i < itemConfig.Length; i++)
			{
				ItemData itemData = itemConfig[i];
				if (itemData.scriptType == ItemScriptTypeConst.CLOTHING)
				{
					if(itemData.topsId == id)
						return itemData;
				}
			}
			return null;
		}

		public ItemData GetItemDataByPantsId(int id)
		{
			// Same rule as the tops lookup: an id of 0 returns null without scanning.
			if (id == 0) return null;
			
			for (int i = 0; i < itemConfig.Length; i++)
			{
				ItemData itemData = itemConfig[i];
				if (itemData.scriptType == ItemScriptTypeConst.CLOTHING)
				{
					if(itemData.pantsId == id)
						return itemData;
				}
			}
			return null;
		}

		public ItemData GetItemDataByShoesId(int id)
		{
			// Only SHOES items are searched, and unlike the tops and pants lookups an id of 0 is
			// scanned for as well.
			for (int i = 0; i < itemConfig.Length; i++)
			{
				ItemData itemData = itemConfig[i];
				if (itemData.scriptType == ItemScriptTypeConst.SHOES)
				{
					if(itemData.shoesId == id)
						return itemData;
				}
			}
			return null;
		}

		public void AddRedundantData(int index, RedundantData.DataType type, int relateIndex)
		{
			// Appended with no duplicate check and held in memory until SaveArchiveData writes the
			// list.
			RedundantData data = new RedundantData();
			data.index = index;
			data.type = type;
			data.relateIndex = relateIndex;
			redundantData.Add(data);
		}

		public void SaveArchiveData(int mapId, List<BaseItem> items, float cameraX, int maxIndex)
		{
			JSONArray jsonArr = new JSONArray();
			JSONArray sbJsonArr = new JSONArray();
			for (int i = 0; i < items.Count; i++)
			{
				BaseItem item = items[i];
				// A null item or one without a transform ends the whole save before anything is
				// written, so the stored archives keep their previous contents.
				if (item == null)
				{
					Debug.LogError("地图" + mapId + "对象丢失");
					return;
				}
				if (item.transform == null)
				{
					Debug.LogError(item.itemData.id + " 对象丢失");
					return;
				}
				JSONObject json = new JSONObject();
				item.PackData(json);
				// Storage-box layer items, characters and anything whose parent is a character go
				// to sbJsonArr; all other items go to jsonArr.
				if(item.archiveData.layer == GameConst.LAYER_STORAGE_BOX || item.itemData.scriptType == ItemScriptTypeConst.CHARACTER || item.ParentIsCharacter())
					sbJsonArr.Add(json);
				else
					jsonArr.Add(json);
			}
			// A save with no regular items is refused. If the items are three characters, jsonArr
			// stays empty and nothing is written, not even the storage box.
			if (jsonArr.Count < 1)
			{
				Debug.LogError("ArchiveData is Error");
				return;
			}

			SaveManager.Instance.SetMapArchive(mapId, jsonArr.ToString());
            // An empty storage box is stored as the marker "Null" rather than an empty string, so
            // ParseArchiveData can tell an emptied box from one never saved.
            if (sbJsonArr.Count <= 0)
                SaveManager.Instance.SetStorageBoxArchive("Null");
            else
                SaveManager.Instance.SetStorageBoxArchive(sbJsonArr.ToString());

			// The whole redundant list is written on every save and is not cleared here.
			JSONArray redundantArr = new JSONArray();
			for (int i = 0; i < redundantData.Count; i++)
			{
				JSONObject redundantJson = new JSONObject();
				RedundantData data = redundantData[i];
				redundantJson["index"] = data.index;
				redundantJson["type"] = (int)data.type;
				redundantJson["relateIndex"] = data.relateIndex;
				redundantArr.Add(redundantJson);
			}
			SaveManager.Instance.SetRedundantData(redundantArr.ToString());

            JSONObject jsonBasic = new JSONObject();
			// cameraX and maxItemIndex come from the arguments, not from the fields of the same
			// names.
			jsonBasic["cameraX"] = cameraX;
			jsonBasic["maxItemIndex"] = maxIndex;
			SaveManager.Instance.SetMapBasicData(mapId, jsonBasic.ToString());
		}

		public void ParseArchiveData(int mapId)
		{
			// Redundant data has to be parsed before the item archives, because
			// ParseItemArchiveData reads and consumes the redundantData list.
			redundantData.Clear();
			string data = SaveManager.Instance.GetRedundantData();
			if (!string.IsNullOrEmpty(data))
			{
				ParseRedundantData(data, redundantData);
			}

			itemArchiveData.Clear();
			data = SaveManager.Instance.GetMapArchive(mapId);
			// A missing or empty archive leaves isEmptyScene unchanged, so it keeps whatever
			// InitData or an earlier call set.
			if (!string.IsNullOrEmpty(data))
			{
				isEmptyScene = false;
				ParseItemArchiveData(data, itemArchiveData);
			}

			sbItemArchiveData.Clear();
            // Parsed after the map archive, so storage-box items only see redundant records that
            // the map items did not consume.
            data = SaveManager.Instance.GetStorageBoxArchive();
            if (!string.IsNullOrEmpty(data))
            {
                isSBArchiveExist = true;
                if (!data.Equals("Null"))
                {
                    ParseItemArchiveData(data, sbItemArchiveData);
                }
            }

            data = SaveManager.Instance.GetMapBasicData(mapId);
			if (!string.IsNullOrEmpty(data))
			{
                JSONObject jsonObj = JSON.Parse(data).AsObject;
				maxItemIndex = int.Parse(jsonObj["maxItemIndex"]);
				// Parsed with the invariant culture, so a decimal point is expected whatever the
				// device locale.
				cameraX = float.Parse(jsonObj["cameraX"], System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				// With no basic data for this map, both values fall back to 0.
				maxItemIndex = 0;
				cameraX = 0;
			}
		}

		private void ParseRedundantData(string data, List<RedundantData> list)
		{
			// A parse failure is logged and swallowed; records added to the list before the
			// failure stay in it.
			try
			{
				JSONArray jsonArr = JSON.Parse(data).AsArray;
				for (int i = 0; i < jsonArr.Count; i++)
				{
					JSONObject jsonObj = jsonArr [i].AsObject;
					RedundantData redundantData = new RedundantData ();
					redundantData.index = (int)jsonObj ["index"];
					redundantData.type = (RedundantData.DataType)((int)jsonObj ["type"]);
					redundantData.relateIndex = (int)jsonObj ["relateIndex"];
					list.Add (redundantData);
				}
			}
			catch
			{
				Debug.LogError ("冗余数据异常：" + data);
			}
		}

		private void ParseItemArchiveData(string data, List<ItemArchiveData> list)
		{
            // Any exception stops the rest of the array; items added before it stay in the list.
            try
            {
                JSONArray jsonArr = JSON.Parse(data).AsArray;
                for (int i = 0; i < jsonArr.Count; i++)
                {
                    JSONObject jsonObj = jsonArr[i].AsObject;
                    // An entry whose id has no item config is logged and skipped, and the load
                    // goes on.
                    ItemData itemData = GetItemData(jsonObj[AttributeName.ID]);
                    if (itemData != null)
                    {
                        ItemArchiveData archiveData = BaseItem.UnpackData(jsonObj, itemData);

                        //Check Redundant
                        if (redundantData.Count > 0)
                        {
                            // Each record matching this item's index is applied once and removed.
                            // RemoveAt shifts later records down, so j-- checks the same position
                            // again: with records A and B both for index 5, removing A at j 0
                            // moves B to 0, and the next pass still checks it.
                            for (int j = 0; j < redundantData.Count; j++)
                            {
                                RedundantData item = redundantData[j];
                                if (archiveData.index == item.index)
                                {
                                    // CreateIndex records drop the related index from createIndexs
                                    // and ParentIndex records reset createParentIndex to 0; a
                                    // record of any other type is removed without changing the
                                    // item.
                                    if (item.type == RedundantData.DataType.CreateIndex)
                                    {
                                        archiveData.createIndexs.Remove(item.relateIndex);
                                    }
                                    else if (item.type == RedundantData.DataType.ParentIndex)
                                    {
                                        archiveData.createParentIndex = 0;
                                    }
                                    redundantData.RemoveAt(j);
                                    j--;
                                }
                            }
                        }

                        list.Add(archiveData);
                    }
                    else
                    {
                        Debug.LogError("ID：" + jsonObj[AttributeName.ID] + "的物件不存在！");
                    }
                }
            }
            catch
            { 
                Debug.LogError("存档数据异常："+data);
            }
		}

		public ItemArchiveData GetItemArchiveData(int id)
		{
			// Searches only the map archive list, not storage-box items, and matches by item
			// config id, so with several copies of one item only the first is returned.
			for (int i = 0; i < itemArchiveData.Count; i++)
			{
				ItemArchiveData archiveData = itemArchiveData[i];
				if (archiveData.itemData.id == id)
					return archiveData;
			}
			return null;
		}
	}

}
