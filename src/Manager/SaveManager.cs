/*
 * Persists game state in PlayerPrefs under fixed string keys, exposing typed properties and
 * get/set pairs over the generic SaveInt/GetInt/SaveString/GetString wrappers. Per-map entries
 * append the map id to a base key, so map 3's archive lives under "map3" and its basic data under
 * "mapBasicData3". Map archives alone go through Compressor, which stores them as gzip-compressed
 * Base64 text.
 */
using UnityEngine;
using Game.Core;
using Game.Main.Model;
using Game.Utils;

namespace Game.Manager
{
	public class SaveManager : Singleton<SaveManager> 
	{
		const string GAME_VERSION = "gameVersion";
		const string PAINT_BOARD = "paintBoard";
		const string MAP = "map";
		const string MAP_BASIC_DATA = "mapBasicData";
		const string STORAGE_BOX = "storageBox";

		const string REDUNDANT_DATA = "redundantData";

		const string MAP_VIEW_LAMP_OPEN = "mapViewLampOpen";
        const string IS_UNLOCK = "isUnlock";
        const string PRICE_1 = "price1";

		public string gameVersion
		{
			get{
				return GetString (GAME_VERSION);
			}
			set{
				SaveString (GAME_VERSION, value);
			}
		}

        public string price1
        {
            get
            {
                return GetString(PRICE_1);
            }
            set
            {
                SaveString(PRICE_1, value);
            }
        }

		public string GetMapBasicData (int id) 
		{
			return GetString (MAP_BASIC_DATA + id);
		}

		public void SetMapBasicData (int id ,string data) 
		{
			SaveString (MAP_BASIC_DATA + id, data);
		}

		public string GetRedundantData() 
		{
			return GetString(REDUNDANT_DATA);
		}

		public void SetRedundantData (string data) 
		{
			SaveString (REDUNDANT_DATA, data);
		}

		public string GetMapArchive (int id)
		{
			// Reverses SetMapArchive by decoding the Base64 text and gunzipping it back to UTF-8.
			return Compressor.UnCompress (GetString (MAP + id));
		}

		public void SetMapArchive (int id, string data) 
		{
			SaveString (MAP + id, Compressor.Compress (data));
		}

		public string GetStorageBoxArchive() 
		{
			return GetString (STORAGE_BOX);
		}

		public void SetStorageBoxArchive (string val) 
		{
			SaveString (STORAGE_BOX, val);
		}



		public bool IsMapViewLampOpen {
			get{
				// PlayerPrefs.GetInt returns 0 for a missing key, so a never-saved flag reads as
				// false; any nonzero value reads as true.
				return !(GetInt (MAP_VIEW_LAMP_OPEN) == 0);
			}
			set{
				SaveInt (MAP_VIEW_LAMP_OPEN, value ? 1 : 0);
			}
		}


		public bool IsUnlock 
		{
			get
			{
				return GetInt (IS_UNLOCK) == 0 ? false : true;
			}
			set
			{
				SaveInt (IS_UNLOCK, value ? 1 : 0);
			}
		}

		public string paintBoard {

			get
			{
				return GetString (PAINT_BOARD);
			}

			set
			{
				SaveString (PAINT_BOARD, value);
			}
		}

		public void ClearArchive () 
		{
			// Only map ids present in SceneModel's mapConfig are cleared, so archives for ids no
			// longer in the config stay stored.
			for (int i = 0; i < SceneModel.Instance.mapConfig.Length; i++) 
			{
				PlayerPrefs.DeleteKey (MAP + SceneModel.Instance.mapConfig [i].id);
				PlayerPrefs.DeleteKey (MAP_BASIC_DATA + SceneModel.Instance.mapConfig [i].id);
			}
			// Game version, price, lamp and unlock keys are deliberately left untouched here.
			PlayerPrefs.DeleteKey (REDUNDANT_DATA);
			PlayerPrefs.DeleteKey (PAINT_BOARD);
			PlayerPrefs.DeleteKey (STORAGE_BOX);
		}

		public void		SaveInt (string key, int val) {
			PlayerPrefs.SetInt (key, val);
		}

		public int		GetInt (string key) {
			return PlayerPrefs.GetInt (key);
		}

		public void		SaveFloat (string key, float val)
		{
			PlayerPrefs.SetFloat (key, val);
		}

		public float	GetFloat (string key) {
			return PlayerPrefs.GetFloat (key);
		}

		public void		SaveString (string key, string val) {
			PlayerPrefs.SetString (key, val);
		}

		public string	GetString (string key) {
			return PlayerPrefs.GetString (key);
		}
	}
}
