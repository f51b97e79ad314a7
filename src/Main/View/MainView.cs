/*
 * Animates the title screen and starts the game from it. One coroutine, running until the view's
 * transform is gone, sways the logo and background icon in opposite directions and pulses the
 * start button and, when enabled, the recommend button. Pressing start stops the pulse, grows the
 * button to 1.3 and changes scene to the map view, then shrinks the button to nothing.
 */
using UnityEngine;
using Game.Core;
using Game.Core.Loader;
using Game.Main;
using Game.Main.Controller;
using Game.Main.Event;
using Game.Main.Model;
using Game.Manager;
using UnityEngine.UI;
using System.Collections;
using Game.XH;

namespace Game.Main.View
{
    public class MainView : BaseView
    {
        SceneController clr;

        const float MIN_LOGO_X = -20f;
        const float MAX_LOGO_X = 20f;
        const float MIN_BG_ICON_X = -30f;
        const float MAX_BG_ICON_X = 30f;
        /// <summary>
        /// Timers run from 0 to 1 as the lerp fraction; starting at 0.5 makes the first sweep begin
        /// from the midpoint.
        /// </summary>
        float logoAnimTimer = 0.5f;
        bool isLogoMoveLeft;
        Transform mask;
        Transform logo;
        Transform bgIcon;

        GameObject btnStart;
        const float BTN_START_MIN_VAL = 0.9f;
        const float BTN_START_MAX_VAL = 1.1f;
        float startAnimTimer = 0.5f;
        bool isStartAnimPlaying = true;
        bool isStartAnimZoomOut;
        const float BTN_START_TARGET_VAL = 1.3f;

        bool isBtnRecommendShow;
        float btnRecommendAnimTimer;
        bool isBtnRecommendAppear;
        Transform btnRecommend;
        Image recommendImage;
        string recommendUrl;

        /// <summary>
        /// Loads the mainview prefab under the UI layer and keeps the controller for the scene
        /// change on start.
        /// </summary>
        public MainView(SceneController clr) : base("prefabs/ui/scene/mainview", Singleton<UIManager>.Instance.uiLayer)
        {
            viewName = "MainView";
            this.clr = clr;
        }

        protected override void OnLoaded()
        {
            mask = GetChild("Mask");

            logo = GetChild("Logo");
            bgIcon = GetChild("BGIcon");

            btnStart = GetChild("BtnStart").gameObject;
            UIEventSystem.Get(btnStart).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerDown, OnBtnStartDown);

            btnRecommend = GetChild("BtnRecommend");
            UIEventSystem.Get(btnRecommend.gameObject).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerDown, OnBtnRecommendClick); 

            Client.Instance.StartCoroutine(MainLoop());
            Singleton<AudioManager>.Instance.PlayMusic("music_main_view");

            // The logo is hidden here even though MainLoop still keeps moving it.
            logo.gameObject.SetActive(false);
        }

        void OnBtnRecommendClick(UnityEngine.EventSystems.BaseEventData evt)
        {
            Application.OpenURL(recommendUrl);
        }

        IEnumerator MainLoop()
        {
            while (transform != null)
            {
                // Dividing by 3 makes each sweep last about 3 s; the logo runs between -20 and 20
                // while the icon runs the mirrored 30 to -30.
                logoAnimTimer += Time.deltaTime / 3;
                if (isLogoMoveLeft)
                {
                    XHTransform.SetLocalX(logo, Mathf.Lerp(MIN_LOGO_X, MAX_LOGO_X, logoAnimTimer));
                    XHTransform.SetLocalX(bgIcon, Mathf.Lerp(MAX_BG_ICON_X, MIN_BG_ICON_X, logoAnimTimer));
                }
                else
                {
                    XHTransform.SetLocalX(logo, Mathf.Lerp(MAX_LOGO_X, MIN_LOGO_X, logoAnimTimer));
                    XHTransform.SetLocalX(bgIcon, Mathf.Lerp(MIN_BG_ICON_X, MAX_BG_ICON_X, logoAnimTimer));
                }
                // Mathf.Lerp clamps the fraction, so the small overshoot past 1 on the last frame
                // lands exactly on the end value before the direction flips.
                if (logoAnimTimer >= 1f)
                {
                    logoAnimTimer = 0f;
                    isLogoMoveLeft = !isLogoMoveLeft;
                }

                if(isBtnRecommendShow)
                {
                    // Each recommend-button swing between 1 and 1.1 lasts about 0.67 s (1 / 1.5).
                    btnRecommendAnimTimer += Time.deltaTime * 1.5f;
                    if(isBtnRecommendAppear)
                    {
                        SetGameObjectScale(btnRecommend.gameObject, Mathf.Lerp(1f, BTN_START_MAX_VAL, btnRecommendAnimTimer));
                    }
                    else
                    {
                        SetGameObjectScale(btnRecommend.gameObject, Mathf.Lerp(BTN_START_MAX_VAL, 1f, btnRecommendAnimTimer));
                    }
                    if(btnRecommendAnimTimer >= 1f)
                    {
                        btnRecommendAnimTimer = 0f;
                        isBtnRecommendAppear = !isBtnRecommendAppear;
                    }
                }

                if (isStartAnimPlaying)
                {
                    // The start button swings between 0.9 and 1.1 every 0.67 s; starting at 0.5
                    // the first swing begins at scale 1.0.
                    startAnimTimer += Time.deltaTime * 1.5f;
                    if (isStartAnimZoomOut)
                    {
                        SetGameObjectScale(btnStart.gameObject, Mathf.Lerp(BTN_START_MAX_VAL, BTN_START_MIN_VAL, startAnimTimer));
                    }
                    else
                    {
                        SetGameObjectScale(btnStart.gameObject, Mathf.Lerp(BTN_START_MIN_VAL, BTN_START_MAX_VAL, startAnimTimer));
                    }
                    if (startAnimTimer >= 1f)
                    {
                        startAnimTimer = 0f;
                        isStartAnimZoomOut = !isStartAnimZoomOut;
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }

        void OnBtnStartDown(UnityEngine.EventSystems.BaseEventData evt)
        {
            Singleton<AudioManager>.Instance.PlaySound("sound_btn_start");

            // Stops the pulse so it does not fight the zoom coroutine over the button's scale, and
            // turns on the mask.
            isStartAnimPlaying = false;
            Client.Instance.StartCoroutine(BtnStartZoomIn());
            mask.gameObject.SetActive(true);
        }

        IEnumerator BtnStartZoomIn()
        {
            float curScale = btnStart.transform.localScale.x;
            while (transform != null)
            {
                // Grows by 1 per second from the current scale, e.g. from 1.0 it takes about 0.3 s
                // to reach 1.3.
                curScale += Time.deltaTime;
                if (curScale >= BTN_START_TARGET_VAL)
                {
                    // Snaps to exactly 1.3, then starts the shrink and requests the scene change
                    // in the same frame.
                    SetGameObjectScale(btnStart, BTN_START_TARGET_VAL);
                    Client.Instance.StartCoroutine(BtnStartZoomOut());

                    clr.ChangeScene(SceneType.MAP_VIEW);
                    yield break;
                }
                SetGameObjectScale(btnStart, curScale);
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator BtnStartZoomOut()
        {
            float curScale = btnStart.transform.localScale.x;
            while (transform != null)
            {
                // Shrinks by 1 per second, so from 1.3 it reaches 0 in about 1.3 s and is clamped
                // there; both zoom loops also end once the view's transform is gone.
                curScale -= Time.deltaTime;
                if (curScale <= 0f)
                {
                    SetGameObjectScale(btnStart, 0f);
                    yield break;
                }
                SetGameObjectScale(btnStart, curScale);
                yield return new WaitForEndOfFrame();
            }
        }

        private void SetGameObjectScale(GameObject go, float val)
        {
            go.transform.localScale = new Vector3(val, val, val);
        }
    }
} 
