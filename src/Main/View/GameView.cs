/*
 * Runs the in-game screen's UI: a back button that returns to the map view and a lock overlay
 * whose unlock button opens the purchase view through the scene controller. Button references are
 * only found and wired once the prefab has loaded, so the public setters depend on OnLoaded having
 * run first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Game.Core.Loader;
using Game.Core;
using Game.Main;
using Game.Main.Event;
using Game.Main.Controller;
using Game.Main.Model;
using Game.Manager;
using Game.XH;
using BasicScript.Component;

namespace Game.Main.View
{
	public class GameView : BaseView
	{
        private SceneController clr;

        private GameObject btnBack;
        private ButtonObject btnBackObj;
        private GameObject mask;
        private Transform lockMask;
        private Transform btnUnlock;

        private const float MIN_SCALE = 1f;
        private const float MAX_SCALE = 1.25f;

        /// <summary>
        /// Loads the gameview prefab under the UI layer; the controller is kept so button handlers
        /// can switch scenes or open views.
        /// </summary>
        public GameView(SceneController clr) : base("prefabs/ui/scene/gameview", Singleton<UIManager>.Instance.uiLayer)
        {
            viewName = "GameView";
            this.clr = clr;
        }

        protected override void OnLoaded()
        {
            btnBack = GetChild("BtnBack").gameObject;
            btnBackObj = btnBack.AddComponent<ButtonObject>();
            // PointerDown zooms the button in and PointerExit or PointerUp zooms it back out, so a
            // press dragged off the button still restores its size before any click.
            btnBackObj.InitParams(MAX_SCALE, MAX_SCALE, MIN_SCALE, MIN_SCALE);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerDown, OnBtnBackDown);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerExit, OnBtnBackExit);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerUp, OnBtnBackUp);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerClick, OnBtnBackClick);

            mask = GetChild("Mask").gameObject;

            lockMask = GetChild("LockMask");
            btnUnlock = lockMask.Find("BtnUnlock");
            UIEventSystem.Get(btnUnlock.gameObject).AddEventListener(EventTriggerType.PointerDown, OnBtnUnlockDown);
            // Adds a looping pulse to the unlock button; range and speed set how large and how
            // fast the pulse is.
            ZoomInOutObject obj = btnUnlock.gameObject.AddComponent<ZoomInOutObject>();
            obj.range = 0.1f;
            obj.speed = 0.5f;
        }

        public void SetLockMaskActive(bool val)
        {
            // The null check lets callers toggle the lock overlay before the prefab has loaded,
            // when lockMask is still unset.
            if(lockMask != null)
                lockMask.gameObject.SetActive(val);
        }

        void OnBtnUnlockDown(BaseEventData evt)
        {
            //进入BaoYue
            clr.OCPurchaseView(true, true);
            Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
        }

        void OnBtnBackDown(BaseEventData evt)
        {
            btnBackObj.ZoomIn();
            Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");
        }
        void OnBtnBackExit(BaseEventData evt)
        {
            btnBackObj.ZoomOut();
        }
        void OnBtnBackUp(BaseEventData evt)
        {
            btnBackObj.ZoomOut();
        }
        void OnBtnBackClick(BaseEventData evt)
        {
            
            // Click fires only after a matching down and up on the button, so a press dragged away
            // does not leave the scene.
            clr.ChangeScene(SceneType.MAP_VIEW);
        }

        public void SetMaskActive(bool val)
        {
            // mask is assigned only in OnLoaded, so this must not be called before the view has
            // loaded.
            mask.SetActive(val);
        }
    }
} 
