/*
 * Loads and holds shared assets: shaders found by name, the asset bundle manifest, a font bundle,
 * and a character model prefab with its icon sprites. It also limits how often
 * Resources.UnloadUnusedAssets runs. Init starts a coroutine that reads the manifest and then each
 * font bundle listed in commonResources, firing LOAD_COMPLETE at the end. LoadCharacterResources
 * fires the same event type once the model is ready, or immediately if it is already loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Game.Core;
using Game.Core.Loader;

using BasicScript;
using BasicScript.Component;
using Game.Main.Event;

namespace Game.Manager
{
    /// <summary>
    /// 资源管理器
    /// </summary>
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        public AssetBundle mainAssetBundle;
        public AssetBundleManifest manifest;

        public Dictionary<string, AssetBundle> commonResources;
        public Dictionary<string, AssetBundleData> loadedResources;
        public Dictionary<string, Shader> shaders;

		public GameObject characterResource;
        public List<Sprite> topsIcons;
        public Font font;

		public int loadingResNum;

		private float lastUnloadTime;

		private const string CHARACTER_MODEL = "charactermodel";

		private int needLoadResNum;

        public AssetBundleManager()
        {
			this.loadedResources = new Dictionary<string, AssetBundleData>();
            this.commonResources = new Dictionary<string, AssetBundle>();
            this.shaders = new Dictionary<string, Shader>();

            // Only these four names are registered, so GetShader with any other name throws
            // KeyNotFoundException.
            this.shaders.Add("Sprites/Diffuse", Shader.Find("Sprites/Diffuse"));
            this.shaders.Add("Sprites/DiffuseFill", Shader.Find("Sprites/DiffuseFill"));
            this.shaders.Add("Sprites/DiffuseWater", Shader.Find("Sprites/DiffuseWater"));
            this.shaders.Add("Sprites/DiffuseWaterFill", Shader.Find("Sprites/DiffuseWaterFill"));

            // A null placeholder that StartLoadCommonResources replaces with the loaded bundle;
            // any key starting with assets/font is loaded as a font bundle.
            this.commonResources.Add("assets/font/myfont", null);
        }

        /// <summary>
        /// 初始化资源管理器
        /// </summary>
        public override void Init()
        {
            Client.Instance.StartCoroutine(this.StartLoadCommonResources());
        }

        /// <summary>
        /// 启动全局资源加载
        /// </summary>
        IEnumerator StartLoadCommonResources()
        {
			AssetBundleCreateRequest abcr = AssetBundle.LoadFromFileAsync(ClientConfig.GetPath("StreamingAssets"));
			yield return abcr;
			if (abcr.assetBundle != null)
			{
				this.mainAssetBundle = abcr.assetBundle;
				this.manifest = this.mainAssetBundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
				// Unload(false) releases the bundle but keeps the manifest object already loaded
				// from it.
				this.mainAssetBundle.Unload(false);
			}
			else
			{
				// After LOAD_ERROR the coroutine still continues to the font loads and fires
				// LOAD_COMPLETE at the end.
				this.Fire(new BaseEvent(LoadEvent.LOAD_ERROR));
			}
            this.loadedResources = new Dictionary<string, AssetBundleData>();

            // Keys are copied to a list first because the loop assigns commonResources[key] while
            // walking them.
            List<string> keys = new List<string>(this.commonResources.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].StartsWith("assets/font"))
                {
					abcr = AssetBundle.LoadFromFileAsync(ClientConfig.GetPath(keys[i]));
					yield return abcr;
					if (abcr.assetBundle != null)
					{
						// Only the asset named myfont.ttf is read, so the last font bundle that
						// loads sets font.
						this.font = abcr.assetBundle.LoadAsset("myfont.ttf") as Font;
						this.commonResources[keys[i]] = abcr.assetBundle;
					}
					else
					{
						Trace.Log("字体资源加载失败", null);
					}
                }
            }

            this.Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
        }

		public void LoadCharacterResources()
		{
			if (this.characterResource != null)
			{
				this.Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
			}
			else
			{
				// needLoadResNum counts loaders still pending; OnCharacterResLoadComplete
				// decrements it and fires LOAD_COMPLETE when it reaches zero.
				this.needLoadResNum = 0;
				List<string> names = new List<string>();
				names.Add(CHARACTER_MODEL);
				List<ResourceLoader> loaders = new List<ResourceLoader>();
				for (int i = 0; i < names.Count; i++)
				{
					ResourceLoader loader = new ResourceLoader(Const.PathConst.MODEL + names[i], names[i] + ".prefab");
					loader.Bind(LoadEvent.LOAD_COMPLETE, OnCharacterResLoadComplete);
					loaders.Add(loader);
					this.needLoadResNum++;
				}
				//修复：列表循环中Load，会导致其中一个加载完成后，OnResourceLoadComplete会执行到这一步；
				for (int i = 0; i < loaders.Count; i++)
				{
					loaders[i].Load();
				}
			}
		}

		/// <summary>
		/// Linear search for a sprite named tops_icon_ plus the id, so id 3 matches tops_icon_3,
		/// returning null if none matches. topsIcons is set only once the character model has
		/// loaded.
		/// </summary>
		public Sprite GetTopsIcon(int id)
		{
			string iconName = "tops_icon_" + id;
			for (int i = 0; i < this.topsIcons.Count; i++)
			{
				if (this.topsIcons[i].name.Equals(iconName))
				{
					return this.topsIcons[i];
				}
			}
			return null;
		}

		private void OnCharacterResLoadComplete(BaseEvent evt)
		{
			this.needLoadResNum--;
			var loader = (evt.sender as ResourceLoader);
			if (loader.resourceName.Contains(CHARACTER_MODEL))
			{
				// The model is instantiated and kept inactive, and its SpriteAssets component
				// supplies topsIcons.
				this.characterResource = GameObject.Instantiate(loader.resource) as GameObject;
				this.characterResource.SetActive(false);
                this.topsIcons = this.characterResource.GetComponent<SpriteAssets>().data.sprites;
			}
			loader.Destroy();
			if (this.needLoadResNum <= 0)
			{
				this.Fire(new BaseEvent(LoadEvent.LOAD_COMPLETE));
			}
		}

        /// <summary>
        /// 切换场景后资源清空
        /// </summary>
		public void ClearAssets(bool isDisposeResources = true)
        {
            // When isDisposeResources is true, every non-null AssetBundleData is disposed and the
            // map is emptied. Unused assets are then unloaded without waiting out the 5 second
            // interval.
            this.loadingResNum = 0;
            if (isDisposeResources)
            {
                foreach (var item in this.loadedResources)
                {
                    if (item.Value != null)
                    {
                        item.Value.Dispose();
                    }
                }
                this.loadedResources.Clear();
            }
            this.UnloadUnusedAssets(true);
        }

        /// <summary>
        /// 获取shader
        /// </summary>
        /// <param name="name">shader名</param>
        /// <returns>shader</returns>
        public Shader GetShader(string name)
        {
            return this.shaders[name];
        }

        public void UnloadUnusedAssets(bool isForce = false)
        {
            // Unforced calls run at most once per 5 seconds of Time.time, and a forced call also
            // restarts that interval.
            if (isForce || Time.time - this.lastUnloadTime > 5f)
            {
                this.lastUnloadTime = Time.time;
                Resources.UnloadUnusedAssets();
            }
        }
    }
}
