using System;
using Game.Core;
using Game.Main.Event;
using Game.Main.Model;
using Game.Main.View;
using Game.Manager;

namespace Game.Main.Controller
{
	/// <summary>
	/// Owns the views and the place being played. It opens the splash, then changes screens under
	/// the loading view: the loading view fades in, the old screen (and place) is torn down, the
	/// new one opens, and the loading view fades out once the new screen is ready. It also opens
	/// and closes the store and the parental gate, and passes the items' global events to the
	/// scene.
	/// </summary>
	public class SceneController
	{
		/// <summary>Alpha per second of the loading view's fade-in.</summary>
		private const float LOADING_APPEAR_SPEED = 2f;

		/// <summary>The full-screen view shown: splash, title, map or the place's game view.</summary>
		private BaseView curView;
		private GameView gameView;
		private LoadingView loadingView;
		private PurchaseView purchaseView;
		private ValidationView validationView;

		private SceneType nextSceneType;
		private bool isSplashClosed;
		/// <summary>From ChangeScene until the loading view is gone; other changes are ignored.</summary>
		private bool isChanging;
		/// <summary>A place is loading or being played, so Scene is driven and saved.</summary>
		private bool isPlaceOpen;
		/// <summary>The place opened locked; it is unlocked as soon as the purchase is recorded.</summary>
		private bool isWaitUnlock;

		public SceneController()
		{
			GlobalEventSystem.Bind("game.remove_item", OnRemoveItem);
			GlobalEventSystem.Bind("game.open_close_lamp", OnOpenCloseLamp);
			GlobalEventSystem.Bind("game.change_sun_light", OnChangeSunLight);
			GlobalEventSystem.Bind("game.change_sun_state", OnChangeSunState);
		}

		/// <summary>
		/// Shows the splash; its end calls OnSplashViewClose.
		/// </summary>
		public void Init()
		{
			curView = new SplashView(this);
			curView.Open();
		}

		/// <summary>
		/// Stops hearing the global events (the client is gone).
		/// </summary>
		public void Destroy()
		{
			GlobalEventSystem.UnBind("game.remove_item", OnRemoveItem);
			GlobalEventSystem.UnBind("game.open_close_lamp", OnOpenCloseLamp);
			GlobalEventSystem.UnBind("game.change_sun_light", OnChangeSunLight);
			GlobalEventSystem.UnBind("game.change_sun_state", OnChangeSunState);
		}

		/// <summary>
		/// Called each frame by the client: runs the place's input while one is open, and
		/// unlocks it once the purchase is recorded.
		/// </summary>
		public void Update()
		{
			if (!isPlaceOpen)
			{
				return;
			}
			Scene.Instance.Update();
			if (isWaitUnlock && Singleton<SaveManager>.Instance.IsUnlock)
			{
				isWaitUnlock = false;
				Scene.Instance.UnlockScene();
				SetLockMaskActive(false);
			}
		}

		public void LateUpdate()
		{
			if (isPlaceOpen)
			{
				Scene.Instance.LateUpdate();
			}
		}

		/// <summary>
		/// The splash ends (its run is over or it was tapped): the title comes next. Only the
		/// first call counts.
		/// </summary>
		public void OnSplashViewClose()
		{
			if (isSplashClosed)
			{
				return;
			}
			isSplashClosed = true;
			ChangeScene(SceneType.MAIN_VIEW);
		}

		/// <summary>
		/// Starts the change to another screen behind the loading view; ignored while a change is
		/// under way.
		/// </summary>
		public void ChangeScene(SceneType type)
		{
			if (isChanging)
			{
				return;
			}
			isChanging = true;
			nextSceneType = type;
			if (isPlaceOpen)
			{
				Scene.Instance.CanTouch(false);
				Scene.Instance.ReleaseAllTouch();
			}
			loadingView = new LoadingView(this);
			loadingView.Bind("game.loading_view_appear", OnLoadingViewAppear);
			loadingView.IsAppear(true, LOADING_APPEAR_SPEED);
			loadingView.Open();
		}

		/// <summary>
		/// The loading view covers the screen: the old screen goes and the new one is opened.
		/// </summary>
		private void OnLoadingViewAppear(BaseEvent evt)
		{
			loadingView.UnBind("game.loading_view_appear", OnLoadingViewAppear);
			LeaveScene();
			OpenScene(nextSceneType);
		}

		private void LeaveScene()
		{
			if (validationView != null)
			{
				OCValidationView(false);
			}
			if (purchaseView != null)
			{
				OCPurchaseView(false, false);
			}
			if (isPlaceOpen)
			{
				Scene scene = Scene.Instance;
				scene.SaveMapArchive();
				scene.StopGame();
				scene.ClearScene();
				isPlaceOpen = false;
				isWaitUnlock = false;
				// The place's models and effects were kept loaded while it was played.
				Singleton<AssetBundleManager>.Instance.ClearAssets();
			}
			if (curView != null)
			{
				curView.Destroy();
				curView = null;
			}
			gameView = null;
		}

		private void OpenScene(SceneType type)
		{
			switch (type)
			{
				case SceneType.MAIN_VIEW:
					curView = new MainView(this);
					break;
				case SceneType.MAP_VIEW:
					curView = new MapView(this);
					break;
				default:
					gameView = new GameView(this);
					curView = gameView;
					break;
			}
			curView.Bind(ViewEvent.VIEW_OPEN, OnSceneViewOpen);
			curView.Open();
		}

		/// <summary>
		/// The new screen's view is shown: a place starts loading its map under the loading view,
		/// the other screens are ready and the loading view fades out.
		/// </summary>
		private void OnSceneViewOpen(BaseEvent evt)
		{
			BaseView view = (BaseView)evt.sender;
			view.UnBind(ViewEvent.VIEW_OPEN, OnSceneViewOpen);
			// The view opened after the loading view and lies above it; the loading view goes
			// back on top until it has faded out.
			loadingView.transform.SetAsLastSibling();
			if (view != gameView)
			{
				loadingView.CloseView();
				return;
			}
			isPlaceOpen = true;
			Scene scene = Scene.Instance;
			scene.SetController(this);
			scene.InitMap(Singleton<SceneModel>.Instance.mapConfig[nextSceneType - SceneType.SCENE_1]);
		}

		/// <summary>
		/// The place is built (Scene calls this): it takes touches and the loading view fades out.
		/// </summary>
		public void OnSceneInitComplete(BaseEvent e)
		{
			Scene.Instance.CanTouch(true);
			isWaitUnlock = !Singleton<SaveManager>.Instance.IsUnlock;
			// The fade-out ends in DestroyLoadingView.
			loadingView.CloseView();
		}

		/// <summary>
		/// The loading view has faded out; it is destroyed and screen changes are taken again.
		/// Called each frame until the view is gone, so later calls do nothing.
		/// </summary>
		public void DestroyLoadingView()
		{
			if (loadingView == null)
			{
				return;
			}
			loadingView.Destroy();
			loadingView = null;
			isChanging = false;
		}

		/// <summary>
		/// Opens or closes the store. isMask shows or hides the game view's dimming mask.
		/// </summary>
		public void OCPurchaseView(bool open, bool isMask)
		{
			if (open)
			{
				if (purchaseView == null)
				{
					purchaseView = new PurchaseView(this);
				}
				purchaseView.Open();
			}
			else if (purchaseView != null)
			{
				// Destroyed, so the next store shows the unlock state of that moment.
				purchaseView.Destroy();
				purchaseView = null;
			}
			SetMaskActive(isMask);
		}

		/// <summary>
		/// Opens or closes the parental gate. validationType is what a pass leads to: 1 buys,
		/// 2 restores, other values only close the gate. isMask shows or hides the game view's
		/// dimming mask.
		/// </summary>
		public void OCValidationView(bool open, bool isMask = false, int validationType = 0)
		{
			if (open)
			{
				if (validationView == null)
				{
					validationView = new ValidationView(this);
				}
				validationView.validationType = validationType;
				validationView.Open();
			}
			else if (validationView != null)
			{
				// Destroyed, so the next gate starts with no digits typed.
				validationView.Destroy();
				validationView = null;
			}
			// The store beneath keeps its mask until it closes.
			SetMaskActive(isMask || purchaseView != null);
		}

		private void SetMaskActive(bool val)
		{
			if (gameView != null && gameView.IsInitComplete)
			{
				gameView.SetMaskActive(val);
			}
		}

		public void SetLockMaskActive(bool val)
		{
			if (gameView != null)
			{
				gameView.SetLockMaskActive(val);
			}
		}

		/// <summary>
		/// Deletes every saved place and the drawer (the map's reset button), and forgets the
		/// archive data held in memory.
		/// </summary>
		public void ClearArchive()
		{
			Singleton<SaveManager>.Instance.ClearArchive();
			SceneModel model = Singleton<SceneModel>.Instance;
			model.redundantData.Clear();
			model.InitData();
		}

		private void OnRemoveItem(BaseEvent evt)
		{
			if (isPlaceOpen)
			{
				Scene.Instance.RemoveItemByIndex((int)evt.Parameters, true);
			}
		}

		/// <summary>
		/// Parameters: the lamp's index, whether it is on and, when on, its light.
		/// </summary>
		private void OnOpenCloseLamp(BaseEvent evt)
		{
			if (!isPlaceOpen)
			{
				return;
			}
			object[] args = (object[])evt.Parameters;
			int index = (int)args[0];
			if ((bool)args[1])
			{
				Scene.Instance.OpenLamp(index, Convert.ToSingle(args[2]));
			}
			else
			{
				Scene.Instance.CloseLamp(index);
			}
		}

		private void OnChangeSunLight(BaseEvent evt)
		{
			if (isPlaceOpen)
			{
				Scene.Instance.ChangeSunLight(Convert.ToSingle(evt.Parameters));
			}
		}

		private void OnChangeSunState(BaseEvent evt)
		{
			if (isPlaceOpen)
			{
				Scene.Instance.ChangeSunState((bool)evt.Parameters);
			}
		}
	}
}
