using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Main.Event;

namespace Game.Core.Loader
{
	/// <summary>
	/// Loads one asset from an asset bundle (after the bundle's dependencies) and fires
	/// LoadEvent.LOAD_COMPLETE with itself as sender, or LOAD_ERROR; the asset is kept in
	/// resource until Destroy. The asset arrives in a later frame than Load, as with the engine's
	/// asynchronous loads.
	/// </summary>
	public class ResourceLoader : EventObject
	{
		/// <summary>The bundle path, e.g. "prefabs/map/map1".</summary>
		public string path;
		/// <summary>The asset's name, with or without its extension ("Map1.prefab", "GameView").</summary>
		public string resourceName;
		public Object resource;
		/// <summary>
		/// True leaves the bundles loaded in AssetBundleManager.loadedResources after the load,
		/// for later loads of the same bundles, until AssetBundleManager.ClearAssets frees them;
		/// false lets them go as soon as the asset is out.
		/// </summary>
		public bool isKeepBundle;

		private List<AssetBundleData> heldBundles = new List<AssetBundleData>();
		private bool isDestroyed;

		public ResourceLoader(string path, string resourceName) : this(path, resourceName, false)
		{
		}

		public ResourceLoader(string path, string resourceName, bool isKeepBundle)
		{
			this.path = path;
			this.resourceName = resourceName;
			this.isKeepBundle = isKeepBundle;
		}

		public void Load()
		{
			Client.Instance.StartCoroutine(StartLoad());
		}

		private IEnumerator StartLoad()
		{
			yield return AssetBundleData.Retain(path, heldBundles);
			// The asset is read a frame later, as an asynchronous asset load would be.
			yield return null;
			if (isDestroyed)
			{
				AssetBundleData.Release(heldBundles);
				yield break;
			}
			AssetBundle bundle = heldBundles[heldBundles.Count - 1].assetBundle;
			if (bundle != null)
			{
				// The bundle finds the asset by its name with or without the extension.
				resource = bundle.LoadAsset(resourceName);
			}
			if (!isKeepBundle || resource == null)
			{
				AssetBundleData.Release(heldBundles);
			}
			if (resource == null)
			{
				if (bundle != null)
				{
					Trace.LogError("Asset " + resourceName + " not found in " + path);
				}
				Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
				yield break;
			}
			Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
		}

		/// <summary>
		/// Unbinds every listener and drops the asset; a load still running stops without firing.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			isDestroyed = true;
			resource = null;
		}
	}
}
