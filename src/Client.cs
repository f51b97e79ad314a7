using System.IO;
using UnityEngine;
using Game.Const;
using Game.Core;
using Game.Core.Loader;
using Game.Main.Controller;
using Game.Main.Event;
using Game.Main.Model;
using Game.Manager;

namespace Game
{
	/// <summary>
	/// The script the engine runs: it sets the language, loads the common assets and the item and
	/// compose config, then starts the SceneController and drives it every frame. It is also the
	/// host of the framework's coroutines.
	/// </summary>
	public class Client : MonoBehaviour
	{
		private const string CONFIG_BUNDLE = "config";
		private const string ITEM_CONFIG = "itemconfig";
		private const string COMPOSE_CONFIG = "composeconfig";

		public static Client Instance;

		private SceneController controller;
		private int configLoadNum;

		private void Awake()
		{
			Instance = this;
		}

		private void Start()
		{
			TextConst.InitLanguage();
			AssetBundleManager assetManager = Singleton<AssetBundleManager>.Instance;
			assetManager.Bind(LoadEvent.LOAD_COMPLETE, OnCommonResourcesLoaded);
			assetManager.Init();
		}

		/// <summary>
		/// The manifest and font are in (the manager fires LOAD_COMPLETE again for later loads,
		/// so this listens once): the config comes next.
		/// </summary>
		private void OnCommonResourcesLoaded(BaseEvent evt)
		{
			Singleton<AssetBundleManager>.Instance.UnBind(LoadEvent.LOAD_COMPLETE, OnCommonResourcesLoaded);
			configLoadNum = 2;
			LoadConfig(ITEM_CONFIG);
			LoadConfig(COMPOSE_CONFIG);
		}

		private void LoadConfig(string name)
		{
			ResourceLoader loader = new ResourceLoader(PathConst.CONFIG + CONFIG_BUNDLE, name);
			loader.Bind(LoadEvent.LOAD_COMPLETE, OnConfigLoadComplete);
			loader.Load();
		}

		/// <summary>
		/// One config text asset is in; once both are parsed the game starts.
		/// </summary>
		private void OnConfigLoadComplete(BaseEvent evt)
		{
			ResourceLoader loader = (ResourceLoader)evt.sender;
			MemoryStream ms = new MemoryStream(((TextAsset)loader.resource).bytes);
			if (loader.resourceName == ITEM_CONFIG)
			{
				Singleton<SceneModel>.Instance.ParseItemConfig(ms);
			}
			else
			{
				Singleton<SceneModel>.Instance.ParseComposeConfig(ms);
			}
			loader.Destroy();

			configLoadNum--;
			if (configLoadNum == 0)
			{
				controller = new SceneController();
				controller.Init();
			}
		}

		private void Update()
		{
			if (controller != null)
			{
				controller.Update();
			}
		}

		private void LateUpdate()
		{
			if (controller != null)
			{
				controller.LateUpdate();
			}
		}

		private void OnDestroy()
		{
			if (controller != null)
			{
				controller.Destroy();
				controller = null;
			}
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
