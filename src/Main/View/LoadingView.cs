/*
 * Fades a full-screen loading view in and out with a CanvasGroup and shows one randomly chosen
 * icon. IsAppear sets up a fade-in that fires "game.loading_view_appear" when done. CloseView
 * starts a fade-out that ends by asking the controller to destroy the view. MainLoop, started on
 * the Client's coroutine host after load, drives both fades each frame until the view's transform
 * is gone.
 */
using UnityEngine;
using BasicScript.Component;
using Game.Core;
using Game.Core.Loader;
using Game.Main;
using Game.Main.Controller;
using Game.Main.Event;
using Game.Main.Model;
using Game.Main.View;
using Game.Manager;
using System.Collections;

namespace Game.Main.View
{
	public class LoadingView : BaseView
	{
		private SceneController clr;
		
		private GameObject btnStart;

        float canvasAlpha = 1f;
		CanvasGroup canvasGroup;
        Transform iconTrans;
        CanvasGroup iconCanvas;
        /// <summary>
        /// Icon and canvas alphas are tracked in fields so the fades can be set up before the
        /// CanvasGroups exist and applied once the prefab loads.
        /// </summary>
        float iconAlpha = 1f;

        float timer;
        bool isAppear;
        bool isClosing;
        float appearSpeed;

        public LoadingView(SceneController clr) : base("prefabs/ui/scene/loadingview", Singleton<UIManager>.Instance.uiLayer)
		{
			viewName = "LoadingView";
			this.clr = clr;

        }
		
		protected override void OnLoaded()
		{
            canvasGroup = transform.GetComponent<CanvasGroup>();
            // Applies any alpha already chosen by IsAppear before the prefab finished loading.
            canvasGroup.alpha = canvasAlpha;

            iconTrans = GetChild("Icon");
            iconCanvas = iconTrans.GetComponent<CanvasGroup>();

            RandomIcon();

            Client.Instance.StartCoroutine(MainLoop());
        }

        void RandomIcon()
        {
            if (iconTrans == null)
                return;
            int count = iconTrans.childCount;
            // The integer Range excludes its upper bound, so index is a valid child, and exactly
            // one child stays active; with no children nothing changes.
            int index = UnityEngine.Random.Range(0, count);
            for (int i = 0; i < count; i++)
            {
                if (i == index)
                {
                    iconTrans.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    iconTrans.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// With val true the view starts invisible and gains speed alpha per second, so a speed of
        /// 2 reaches full opacity in about 0.5 s; with val false it is shown at once at full
        /// opacity.
        /// </summary>
        public void IsAppear(bool val, float speed)
        {
            isAppear = val;
            if (isAppear)
            {
                canvasAlpha = 0f;
                appearSpeed = speed;
                RandomIcon();
            }
            else
            {
                canvasAlpha = 1f;
            }

            if(canvasGroup != null)
                canvasGroup.alpha = canvasAlpha;
        }

        public IEnumerator MainLoop()
        {
            while (transform != null)
            {
                // A fade-in takes priority, so a CloseView made while appearing waits until the
                // fade-in ends.
                if (isAppear)
                {
                    canvasAlpha += Time.deltaTime * appearSpeed;
                    canvasGroup.alpha = canvasAlpha;
                    if (canvasAlpha >= 1f)
                    {
                        canvasAlpha = 1f;
                        isAppear = false;
                        Fire(new BaseEvent("game.loading_view_appear"));
                    }
                }
                else if(isClosing)
                {
                    if(iconAlpha > 0f)
                    {
                        iconAlpha -= Time.deltaTime * 2;
                        iconCanvas.alpha = iconAlpha;
                    }
                    // The icon fades at 2 per second and the whole canvas starts fading only once
                    // the icon drops below 0.4, about 0.3 s in; the canvas then takes about 0.5 s
                    // more to reach zero.
                    if (iconAlpha < 0.4f)
                    {
                        canvasAlpha -= Time.deltaTime * 2f;
                        canvasGroup.alpha = canvasAlpha;
                        // The loop ends only once transform becomes null, so the controller is
                        // expected to tear the view down here.
                        if(canvasAlpha <= 0f)
                            clr.DestroyLoadingView();
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        public void CloseView()
        {
            isClosing = true;
        }
    }
} 
