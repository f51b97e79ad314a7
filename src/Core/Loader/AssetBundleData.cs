using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Manager;

namespace Game.Core.Loader
{
	/// <summary>
	/// A bundle in AssetBundleManager.loadedResources with the number of loaders holding it. A
	/// bundle asked for while it is still loading is loaded once: the later asker waits for the
	/// same load.
	/// </summary>
	public class AssetBundleData
	{
		/// <summary>The bundle's path, the key in loadedResources.</summary>
		public string path;
		public AssetBundle assetBundle;
		public int referenceCount;
		public bool isLoading;

		public AssetBundleData(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Unloads the bundle; assets already taken out of it stay usable.
		/// </summary>
		public void Dispose()
		{
			if (assetBundle != null)
			{
				assetBundle.Unload(false);
				assetBundle = null;
			}
		}

		/// <summary>
		/// Coroutine: loads the bundle at path after its dependencies from the manifest (none when
		/// there is no manifest), each only if it is not loaded or loading already, and adds one
		/// reference to each. The bundles are added to held, the bundle at path last.
		/// </summary>
		public static IEnumerator Retain(string path, List<AssetBundleData> held)
		{
			AssetBundleManifest manifest = Singleton<AssetBundleManager>.Instance.manifest;
			if (manifest != null)
			{
				string[] dependencies = manifest.GetAllDependencies(path);
				for (int i = 0; i < dependencies.Length; i++)
				{
					yield return RetainOne(dependencies[i], held);
				}
			}
			yield return RetainOne(path, held);
		}

		private static IEnumerator RetainOne(string path, List<AssetBundleData> held)
		{
			Dictionary<string, AssetBundleData> loaded = Singleton<AssetBundleManager>.Instance.loadedResources;
			AssetBundleData data;
			if (loaded.TryGetValue(path, out data))
			{
				data.referenceCount++;
				held.Add(data);
				while (data.isLoading)
				{
					yield return null;
				}
				yield break;
			}

			data = new AssetBundleData(path);
			data.isLoading = true;
			data.referenceCount++;
			loaded.Add(path, data);
			held.Add(data);
			AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(ClientConfig.GetPath(path));
			yield return request;
			data.assetBundle = request.assetBundle;
			data.isLoading = false;
			if (data.assetBundle == null)
			{
				Trace.LogError("Asset bundle " + path + " could not be loaded");
			}
		}

		/// <summary>
		/// Takes back one reference from each held bundle; a bundle no longer held by anyone is
		/// unloaded and leaves loadedResources.
		/// </summary>
		public static void Release(List<AssetBundleData> held)
		{
			Dictionary<string, AssetBundleData> loaded = Singleton<AssetBundleManager>.Instance.loadedResources;
			for (int i = 0; i < held.Count; i++)
			{
				AssetBundleData data = held[i];
				data.referenceCount--;
				if (data.referenceCount <= 0)
				{
					data.Dispose();
					AssetBundleData current;
					if (loaded.TryGetValue(data.path, out current) && current == data)
					{
						loaded.Remove(data.path);
					}
				}
			}
			held.Clear();
		}
	}
}
