using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Main.Event;

namespace Game.Core.Loader
{
	/// <summary>
	/// Loads the sprites of an asset bundle into resource and fires LoadEvent.LOAD_COMPLETE with
	/// itself as sender, or LOAD_ERROR. The bundle stays held until Destroy.
	/// </summary>
	public class SpriteLoader : EventObject
	{
		public string path;
		/// <summary>Every sprite of the bundle.</summary>
		public Sprite[] resource;

		private List<AssetBundleData> heldBundles = new List<AssetBundleData>();
		private bool isDestroyed;
		private bool isLoading;

		public SpriteLoader(string path, string resourceName)
		{
			this.path = path;
		}

		public void Load()
		{
			isLoading = true;
			Client.Instance.StartCoroutine(StartLoad());
		}

		private IEnumerator StartLoad()
		{
			yield return AssetBundleData.Retain(path, heldBundles);
			// The sprites are read a frame later, as an asynchronous asset load would be.
			yield return null;
			isLoading = false;
			if (isDestroyed)
			{
				AssetBundleData.Release(heldBundles);
				yield break;
			}
			AssetBundle bundle = heldBundles[heldBundles.Count - 1].assetBundle;
			if (bundle == null)
			{
				AssetBundleData.Release(heldBundles);
				Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
				yield break;
			}
			Object[] assets = bundle.LoadAllAssets(typeof(Sprite));
			resource = new Sprite[assets.Length];
			for (int i = 0; i < assets.Length; i++)
			{
				resource[i] = assets[i] as Sprite;
			}
			Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
		}

		/// <summary>
		/// Unbinds every listener and lets the bundle go; the sprites already handed out stay
		/// usable (callers pass unloadAllLoadedObjects false). A load still running stops without
		/// firing and lets its bundles go when they are in.
		/// </summary>
		public void Destroy(bool unloadAllLoadedObjects)
		{
			base.Destroy();
			isDestroyed = true;
			resource = null;
			if (isLoading)
			{
				return;
			}
			AssetBundleData.Release(heldBundles);
		}
	}
}
