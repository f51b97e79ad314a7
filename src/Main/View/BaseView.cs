/*
 * Base for UI views whose prefab is loaded on demand. The first Open starts a ResourceLoader, and
 * OnLoadComplete instantiates the prefab under the parent, registers it with UIManager and fires
 * VIEW_OPEN. Later Open calls only reactivate the instance. Close either hides it or, with
 * isDestroy, destroys it, so the next Open loads it again.
 */
using Game.Core;
using UnityEngine;
using Game.Core.Loader;
using Game.Manager;
using System;
using Game.Main.Event;

namespace Game.Main.View
{
	public class BaseView : EventObject
	{
		public GameObject prefab;
		public Transform transform;
		public bool isHideScene;

		protected Transform parent;
		protected string prefabPath;
		protected string viewName;
		protected bool isLoad;

        protected bool isInitComplete;

        #region Init&Destroy
        /// <summary>
        /// The one-argument form parents the view under UIManager's uiLayer.
        /// </summary>
        public BaseView(string prefabPath) : this(prefabPath, Singleton<UIManager>.Instance.uiLayer)
        {
			
        }

        public BaseView(string prefabPath, Transform parent)
		{
			this.prefabPath = prefabPath;
			this.parent = parent;
		}

        public virtual void Open()
		{
			if(prefab == null)
			{
                // isLoad blocks repeat loads while one is in flight. Close(true) resets it, so a
                // later Open loads the prefab again.
                if (!isLoad)
                {
                    isLoad = true;
                    Load();
                }
			}
			else
			{
            	ActiveView();
            	Fire(new BaseEvent(ViewEvent.VIEW_OPEN));
			}
		}

		public virtual void Close(bool isDestroy = false)
		{
			// Closing a hidden view does nothing unless isDestroy is set; UIManager.CloseView runs
			// in both branches.
			if(IsOpen || isDestroy)
			{
                if(isDestroy)
                {
                    Singleton<UIManager>.Instance.RemoveView(this);
					UnityEngine.Object.Destroy(prefab);
					prefab = null;
					isLoad = false;
				  	Singleton<AssetBundleManager>.Instance.UnloadUnusedAssets();
                }
				else
				{
					prefab.SetActive(false);
				}
				Singleton<UIManager>.Instance.CloseView(this);
			}
		}
		
		public override void Destroy()
		{
			base.Destroy();
			Close(true);
		}
		#endregion
		
		public virtual void Load()
		{
			ResourceLoader loader = new ResourceLoader(prefabPath, viewName);
			loader.Bind(LoadEvent.LOAD_COMPLETE, OnLoadComplete);
			loader.Load();
		}
		
		private void OnLoadComplete(BaseEvent evt)
		{
			ResourceLoader loader = (ResourceLoader)evt.sender;
			// Without a parent nothing is instantiated, so prefab stays null and isLoad stays set,
			// and later Open calls start no new load. The loader is destroyed either way.
			if(parent != null)
			{
				prefab = GameObject.Instantiate((GameObject)loader.resource);
				transform = prefab.transform;
				transform.SetParent(parent, false);
				transform.name = viewName;
				// ActiveView runs before OnLoaded, and isInitComplete is set only after OnLoaded
				// returns, so IsInitComplete is false inside OnLoaded.
				ActiveView();
                OnLoaded();
                isInitComplete = true;
				Fire(new BaseEvent(ViewEvent.VIEW_OPEN));
			}
			loader.Destroy();
		}
		
		protected virtual void ActiveView()
		{
			prefab.SetActive(true);
			Singleton<UIManager>.Instance.AddView(this);
		}
		
		/// <summary>
		/// activeSelf ignores parent objects, so a view under an inactive parent still counts as
		/// open.
		/// </summary>
		public bool IsOpen {get{return prefab != null && prefab.activeSelf;}}

	    public bool IsInitComplete { get { return prefab != null && isInitComplete; } }
		
		protected virtual void OnLoaded()
		{
            
        }
		
		public Transform GetChild(string name)
        {
			// Before loading, transform is null; the exception this raises is caught and logged,
			// and null is returned.
			try
			{
				return transform.Find(name);
			}
			catch(Exception e)
			{
                Trace.Log(e.Message);
				return null;
			}
        }
	}
}
