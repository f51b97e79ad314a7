/*
 * Loads asset bundles asynchronously through WWW from paths resolved by ClientConfig, caches their
 * contents in dictionaries, and announces each finished load with a "game.resource_loaded" event
 * that carries the path. Each public Load method fires that event at once if the path is already
 * cached. Otherwise, if no load for the path is in flight, it records the path in loaders and
 * starts a coroutine on Client.Instance. Each coroutine stores the result, clears the path from
 * loaders, disposes the WWW and then fires the event. Handlers should be bound through AddCallBack
 * before calling a Load method, since a cached hit fires synchronously.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Core;

namespace Game.Manager
{
	public class ResourceManager : Singleton<ResourceManager>
	{

        /// <summary>
        /// Main assets from LoadCommonResource, keyed by path, kept apart from resources so
        /// UnloadResource never removes them.
        /// </summary>
        private Dictionary<string, Object> commonResources;
        /// <summary>
        /// Main assets from LoadResource and LoadAndPushPool, keyed by path; read by GetResource
        /// and emptied per path by UnloadResource.
        /// </summary>
        private Dictionary<string, Object> resources;
        /// <summary>
        /// Paths whose download is in flight, shared by every asset kind, so one path requested as
        /// two kinds at once starts only the first load.
        /// </summary>
        private List<string> loaders;

        /// <summary>
        /// Keyed by each sprite's own name, not by the bundle path, so one bundle can add many
        /// entries.
        /// </summary>
        private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite> ();
        /// <summary>
        /// Keyed by bundle path, one clip per bundle.
        /// </summary>
        private Dictionary<string, AudioClip> audios = new Dictionary<string, AudioClip> ();
        /// <summary>
        /// Sprite bundle paths already loaded, since the sprites themselves are kept by name.
        /// </summary>
        private List<string> spritePaths = new List<string> ();



        public ResourceManager()
        {
            commonResources = new Dictionary<string, Object>();
            resources = new Dictionary<string, Object>();
            loaders = new List<string>();
        }

        /**
        *	load a common asset that put into dict
        */
        public void LoadCommonResource(string path)
        {
            if (commonResources.ContainsKey(path))
            {
                this.Fire(new BaseEvent("game.resource_loaded", path));
                return;
            }
            // A repeat request while loading starts nothing and fires nothing now; the caller
            // still gets the single event fired when the first load completes.
            if (!loaders.Contains(path))
            {
                loaders.Add(path);
                Client.Instance.StartCoroutine(StartLoadCommonResource(path));
            }
        }

        IEnumerator StartLoadCommonResource(string path)
        {
            WWW www = new WWW(GetPath(path));
            yield return www;
            AssetBundle bundle = www.assetBundle;

            // Updating an existing key instead of calling Add avoids the exception Add throws on a
            // duplicate key.
            if(commonResources.ContainsKey(path))
                commonResources[path] = bundle.mainAsset;
            else commonResources.Add(path, bundle.mainAsset);

            if(loaders.Contains(path))
                loaders.Remove(path);

            www.Dispose();
            this.Fire(new BaseEvent("game.resource_loaded", path));
        }

        /**
	     *	loading sprite and put it into dict for quick creating
	     */
        public void LoadSprite(string path) 
		{
            // The cache check uses spritePaths because the sprites dictionary holds names, not
            // paths.
            if (spritePaths.Contains(path))
            {
                this.Fire(new BaseEvent("game.resource_loaded", path));
                return;
            }
            if (!loaders.Contains(path))
            {
                loaders.Add(path);
                Client.Instance.StartCoroutine(StartLoadSprite(path));
            }
        }

        IEnumerator StartLoadSprite(string path)
        {
            WWW www = new WWW(GetPath(path));
            yield return www;
            AssetBundle bundle = www.assetBundle;
            // Loads every Sprite in the bundle, so a sprite sheet yields one entry per slice.
            Object[] objs = bundle.LoadAllAssets(typeof(Sprite));
            int count = objs.Length;
            Sprite sprite;
            for (int i = 0; i < count; i++)
            {
                sprite = objs[i] as Sprite;
                // Dictionary.Add throws on a repeated key, so sprite names must be unique across
                // all loaded sprite bundles.
                sprites.Add(sprite.name, sprite);
            }
            spritePaths.Add(path);
            if (loaders.Contains(path))
                loaders.Remove(path);
            // Unload(false) frees the bundle but keeps the assets already loaded from it, so the
            // stored sprites stay usable.
            bundle.Unload(false);
            www.Dispose();

            this.Fire(new BaseEvent("game.resource_loaded", path));
        }

        public int GetSpritesCount() 
		{
			return sprites.Count;
		}

		public Sprite GetSprite (string name)
		{
			// Throws KeyNotFoundException for a name no loaded bundle provided; GetSpritesCount
			// gives the total.
			return sprites [name];
		}

        /**
        *	loading audio and put it into dict for quick creating
        */
        public void LoadAudio(string path)
        {
            if (audios.ContainsKey(path))
            {
                this.Fire(new BaseEvent("game.resource_loaded", path));
                return;
            }
            if (!loaders.Contains(path))
            {
                loaders.Add(path);
                Client.Instance.StartCoroutine(StartLoadAudio(path));
            }
        }

        IEnumerator StartLoadAudio(string path)
        {
            WWW www = new WWW(GetPath(path));
            yield return www;
            AssetBundle bundle = www.assetBundle;
            if (audios.ContainsKey(path))
                audios[path] = bundle.mainAsset as AudioClip;
            else audios.Add(path, bundle.mainAsset as AudioClip);

            if (loaders.Contains(path))
                loaders.Remove(path);

            bundle.Unload(false);
            www.Dispose();

            this.Fire(new BaseEvent("game.resource_loaded", path));
        }

        public int GetAudiosCount() 
		{
			return audios.Count;
		}

		public AudioClip GetAudio (string name)
		{
			// The key is the path passed to LoadAudio; an unknown key throws KeyNotFoundException.
			return audios [name];
		}

        /**
	     * get prefab by path
	     */
		public Object GetResource (string path) 
		{
            // Unlike GetSprite and GetAudio, a missing path yields null instead of throwing.
            if(resources.ContainsKey(path))
                return resources[path];

            return null;
		}

		/**
		 *	load a prefab and put it into dict for quick creating
		 */
		public void LoadResource (string path) 
		{
            if (resources.ContainsKey(path))
            {
                this.Fire(new BaseEvent("game.resource_loaded", path));
                return;
			}
            if (!loaders.Contains(path))
            {
                loaders.Add(path);
                Client.Instance.StartCoroutine(StartLoadResource(path));
            }
        }

		IEnumerator StartLoadResource (string path)
		{
            WWW www = new WWW(GetPath(path));
            yield return www;
            AssetBundle bundle = www.assetBundle;



            if (resources.ContainsKey(path))
                resources[path] = bundle.mainAsset;
            else resources.Add(path, bundle.mainAsset);

            if (loaders.Contains(path))
                loaders.Remove(path);

            bundle.Unload(false);
            www.Dispose();
            this.Fire(new BaseEvent("game.resource_loaded", path));
        }

        /**
		 *	load a prefab and push it into pool
		 */
        public void LoadAndPushPool(string path, int preloadAmount, int limitAmount, int cullAbove, int cullMaxPerPass)
        {
            // Shares the resources cache with LoadResource, so a path already loaded that way
            // fires the event without creating a pool.
            if (resources.ContainsKey(path))
            {
                this.Fire(new BaseEvent("game.resource_loaded", path));
                return;
            }
            if (!loaders.Contains(path))
            {
                loaders.Add(path);
                Client.Instance.StartCoroutine(StartLoadAndPushPool(path, preloadAmount, limitAmount, cullAbove, cullMaxPerPass));
            }
        }

        IEnumerator StartLoadAndPushPool(string path, int preloadAmount, int limitAmount, int cullAbove, int cullMaxPerPass)
        {
            WWW www = new WWW(GetPath(path));
            yield return www;
            AssetBundle bundle = www.assetBundle;

            if (resources.ContainsKey(path))
                resources[path] = bundle.mainAsset as GameObject;
            else resources.Add(path, bundle.mainAsset as GameObject);

            GameObject prefab = bundle.mainAsset as GameObject;

            // The pool is registered under the bundle path and built from the prefab's transform,
            // with the four counts passed through unchanged.
            Singleton<GamePoolManager>.Instance.InitPrefabPool(path, prefab.transform, preloadAmount, limitAmount, cullAbove, cullMaxPerPass);


            if (loaders.Contains(path))
                loaders.Remove(path);

            bundle.Unload(false);
            www.Dispose();

            this.Fire(new BaseEvent("game.resource_loaded", path));
        }

        /// <summary>
        /// Every loader resolves its URL here, so all downloads follow ClientConfig's path rules.
        /// </summary>
        public string GetPath(string path)
        {
            return ClientConfig.GetPath(path);
        }

        /**
	     *	unload asset from dict to save memory 
	     */
        public void UnloadResource(string path)
        {
            // Only the dictionary reference is dropped; a later LoadResource for the path
            // downloads the bundle again.
            if (resources.ContainsKey(path))
            {
                resources.Remove(path);
            }
        }

        /// <summary>
        /// The handler receives every load event whatever its path, so it must check the path
        /// itself.
        /// </summary>
        public void AddCallBack(EventObjectHandler handler)
        {
            this.Bind("game.resource_loaded", handler);
        }

        public void RemoveCallBack(EventObjectHandler handler)
        {
            this.UnBind("game.resource_loaded", handler);
        }
	}
}
