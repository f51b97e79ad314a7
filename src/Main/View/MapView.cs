/*
 * Drives the scrolling map screen. OnLoaded finds UI children, gives scene and corner buttons
 * press-zoom and click handlers, adds animation components to map children by name prefix, picks a
 * day or night sky from the local hour and derives scroll limits from the screen aspect. The
 * scroll position is clamped on each change and saved on Destroy for the next load. Holding the
 * reset button runs coroutines on Client that fill a ring for about a second and then clear the
 * archive. Releasing early rewinds the ring, and shared flags let each new coroutine stop the one
 * already running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Main.Controller;
using Game.Main.Model;
using Game.Core;
using Game.Manager;
using BasicScript.Component;
using System;

namespace Game.Main.View
{
    public class MapView : BaseView
    {
        /// <summary>
        /// Receives the scene changes, the questionnaire toggle and the archive clear triggered
        /// from this view.
        /// </summary>
        private SceneController clr;

        // UI GameObjects
        private Transform scrollArea;
        private Image mask;
        private Image sky;
        private ScrollRect scrollRect;

        // 地图左右边界值
        private float leftBoard;
        /// <summary>
        /// Limits for horizontalNormalizedPosition, set at the end of OnLoaded. They reach below 0
        /// and above 1, so the view can sit slightly past the content edges.
        /// </summary>
        private float rightBoard;

        // 按钮数组
        private List<ButtonObject> btns = new List<ButtonObject>();

        // 存档重置相关
        private GameObject btnReset;
        private Transform btnResetIcon;
        private Image btnResetBG;
        private bool isInBtnResetArea = false;      // 当前的鼠标或手指是否一直保持在BtnReset的区域内(用来判断长按重置是否要停止)
        private bool isBtnResetAnimPlaying = false; // BtnReset的缩放动画是否在播放
        private bool isBtnResetFillAnimPlaying = false; // BtnReset内部填充动画是否在播放
        /// <summary>
        /// Seconds elapsed in the two-second icon spin after a completed reset; set back to 0 when
        /// that spin starts.
        /// </summary>
        private float rotateTime;
        /// <summary>
        /// Only written by IsSunVisibled; true when the day branch ran.
        /// </summary>
        private bool isSun;
        /// <summary>
        /// Scale limits used by the zoom-out and zoom-in coroutines.
        /// </summary>
        private float btnResetMinScale = 1;
        private float btnResetMaxScale = 1.25f;

        // 重设存档按钮的音频播放器
        private AudioPlayer resetAudioPlayer;

        /// <summary>
        /// Hands the prefab path and UI layer to BaseView; children are looked up later, in
        /// OnLoaded.
        /// </summary>
        public MapView(SceneController clr) : base("prefabs/ui/scene/mapview", UIManager.Instance.uiLayer)
        {
            viewName = "MapView";
            this.clr = clr;
        }

        protected override void OnLoaded()
        {
            scrollRect = transform.Find("ScrollView").GetComponent<ScrollRect>();

            // 设置场景进入时的地图水平位置
            if (SceneModel.Instance.mapViewScrollX == int.MinValue)
            {
                // int.MinValue marks that no position was saved yet, so the first visit centres
                // the map at 0.5. Later visits restore the value that Destroy stored.
                scrollRect.horizontalNormalizedPosition = 0.5f;
            }
            else
            {
                scrollRect.horizontalNormalizedPosition = SceneModel.Instance.mapViewScrollX;
            }

            // Every later change, whether from dragging or from code, passes through the boundary
            // clamp.
            scrollRect.onValueChanged.AddListener(OnScrollRectValueChange);

            scrollArea = transform.Find("ScrollView/Area");
            // Each call passes the Image inside a scene button. The ButtonObject goes on the
            // button itself, while the events listen on the Image.
            AddButtonScript(scrollArea.Find("BtnSceneA/Image").gameObject);
            AddButtonScript(scrollArea.Find("BtnSceneB/Image").gameObject);
            AddButtonScript(scrollArea.Find("BtnSceneC/Image").gameObject);
            AddButtonScript(scrollArea.Find("BtnSceneD/Image").gameObject);
            AddButtonScript(scrollArea.Find("BtnSceneE/Image").gameObject);
            AddButtonScript(scrollArea.Find("BtnSceneF/Image").gameObject);

            // Scans scrollArea and its active descendants by name prefix. The first matching test
            // wins, in the order Character, Cars, Cat, Clound.
            Transform[] ts = scrollArea.GetComponentsInChildren<Transform>();
            for(int i = 0; i < ts.Length; i++)
            {
                if (ts[i].name.StartsWith("Character"))
                {
                    // 为所有人物增加动画脚本
                    ts[i].gameObject.AddComponent<MapViewCharacter>();
                }
                else if (ts[i].name.StartsWith("Cars"))
                {
                    // 为所有车子添加动画脚本
                    ts[i].gameObject.AddComponent<MapViewCarManager>();
                }
                else if (ts[i].name.StartsWith("Cat"))
                {
                    // 为所有猫添加动画脚本
                    ts[i].gameObject.AddComponent<MapViewCat>();
                }
                else if (ts[i].name.StartsWith("Clound"))
                {
                    // 为所有云彩添加动画脚本
                    ts[i].gameObject.AddComponent<MapViewClound>();
                }
            }
            
            // 3、重置存档按钮
            btnReset = GetChild("BtnReset").gameObject;
            btnResetIcon = GetChild("BtnReset/Icon");
            btnResetBG = GetChild("BtnReset/FillBG").GetComponent<Image>();
            // Only down, up and exit are handled. Holding starts the fill, and either releasing or
            // moving off the button ends the hold.
            UIEventSystem.Get(btnReset).AddEventListener(EventTriggerType.PointerDown, OnBtnResetDown);
            UIEventSystem.Get(btnReset).AddEventListener(EventTriggerType.PointerUp, OnBtnResetUp);
            UIEventSystem.Get(btnReset).AddEventListener(EventTriggerType.PointerExit, OnBtnResetExit);

            // 4、问卷按钮
            GameObject btnValidation = GetChild("BtnValidation").gameObject;
            // Same press pattern as the scene buttons: a sound and ZoomIn on down, ZoomOut on exit
            // or up, and the action only on click.
            ButtonObject btnValidationScript = btnValidation.AddComponent<ButtonObject>();
            btnValidationScript.InitParams(1.25f, 1.25f, 1, 1);
            UIEventSystem.Get(btnValidation).AddEventListener(EventTriggerType.PointerDown, evt =>
            {
                AudioManager.Instance.PlaySound("sound_btn_start");
                btnValidationScript.ZoomIn();
            });
            UIEventSystem.Get(btnValidation).AddEventListener(EventTriggerType.PointerExit, evt =>
            {
                btnValidationScript.ZoomOut();
            });
            UIEventSystem.Get(btnValidation).AddEventListener(EventTriggerType.PointerUp, evt =>
            {
                btnValidationScript.ZoomOut();
            });
            UIEventSystem.Get(btnValidation).AddEventListener(EventTriggerType.PointerClick, evt =>
            {
                clr.OCValidationView(true);
            });

            // 5、台灯按钮
            GameObject btnLight = scrollArea.Find("BtnLight").gameObject;
            // Restores the lamp image from the saved flag. The click handler below toggles it and
            // writes the new state back, so the lamp keeps its state across visits.
            if (SaveManager.Instance.IsMapViewLampOpen)
            {
                btnLight.transform.Find("Image").gameObject.SetActive(true);
            }
            UIEventSystem.Get(btnLight).AddEventListener(EventTriggerType.PointerClick, evt =>
            {
                GameObject lightImage = btnLight.transform.Find("Image").gameObject;
                lightImage.SetActive(!lightImage.activeSelf);
                AudioManager.Instance.PlaySound("sound_lamp_open_close");
                
                // The image state is read after toggling, so the saved value matches what is
                // shown.
                SaveManager.Instance.IsMapViewLampOpen = lightImage.activeSelf;
            });

            // 6、商店
            GameObject btnPurchase = GetChild("BtnPurchase").gameObject;
            ButtonObject btnPurchaseScript = btnPurchase.AddComponent<ButtonObject>();
            btnPurchaseScript.InitParams(1.25f, 1.25f, 1, 1);
            UIEventSystem.Get(btnPurchase).AddEventListener(EventTriggerType.PointerDown, evt =>
            {
                AudioManager.Instance.PlaySound("sound_btn_start");
                btnPurchaseScript.ZoomIn();
            });
            UIEventSystem.Get(btnPurchase).AddEventListener(EventTriggerType.PointerExit, evt =>
            {
                btnPurchaseScript.ZoomOut();
            });
            UIEventSystem.Get(btnPurchase).AddEventListener(EventTriggerType.PointerUp, evt =>
            {
                btnPurchaseScript.ZoomOut();
            });
            UIEventSystem.Get(btnPurchase).AddEventListener(EventTriggerType.PointerClick, evt =>
            {
                Debug.Log("点击商店");
            });
            // The purchase button is wired up and then hidden, so its handlers only run if
            // something activates it again.
            btnPurchase.SetActive(false);

            // 7、返回主场景
            GameObject btnBack = GetChild("BtnBack").gameObject;
            ButtonObject btnBackScript = btnBack.AddComponent<ButtonObject>();
            btnBackScript.InitParams(1.25f, 1.25f, 1, 1);
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerDown, evt =>
            {
                AudioManager.Instance.PlaySound("sound_btn_start");
                btnBackScript.ZoomIn();
            });
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerExit, evt =>
            {
                btnBackScript.ZoomOut();
            });
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerUp, evt =>
            {
                btnBackScript.ZoomOut();
            });
            UIEventSystem.Get(btnBack).AddEventListener(EventTriggerType.PointerClick, evt =>
            {
                clr.ChangeScene(SceneType.MAIN_VIEW);
            });

            // 根据时间判断动画的形态
            mask = GetChild("Mask").GetComponent<Image>();
            sky = GetChild("Sky").GetComponent<Image>();
            // The local clock hour picks the sky: hours 7 through 18 show the sun. For example,
            // 18:59 is still day and 19:00 is night.
            int hour = DateTime.Now.Hour;
            if(hour < 7 || hour > 18)
            {
                IsSunVisibled(false);
            }
            else
            {
                IsSunVisibled(true);
            }

            // 计算地图左右边界值
            float screenScale = (float)Screen.width / (float)Screen.height / 1.33f;
            leftBoard = -0.065f * screenScale;
            rightBoard = 1f + 0.095f * screenScale;

            // 播放背景音乐
            AudioManager.Instance.PlayMusic("music_main_scene");
        }

        /// <summary>
        /// 设置日出是否可见
        /// </summary>
        /// <param name="val"></param>
        private void IsSunVisibled(bool val)
        {
            // Sets the sky colour, attaches MapViewSunMoon to whichever body is shown, and
            // deactivates the other.
            isSun = val;
            if (val)
            {
                sky.color = new Color32(125, 174, 244, 255);
                GameObject sun = scrollArea.Find("Sun").gameObject;
                sun.AddComponent<MapViewSunMoon>();
                sun.SetActive(true);
                scrollArea.Find("Moon").gameObject.SetActive(false);
            }
            else
            {
                sky.color = new Color32(34, 37, 91, 255);
                GameObject moon = scrollArea.Find("Moon").gameObject;
                moon.AddComponent<MapViewSunMoon>();
                moon.SetActive(true);
                scrollArea.Find("Sun").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 边界判断
        /// </summary>
        /// <param name="val"></param>
        public void OnScrollRectValueChange(Vector2 val)
        {
            // Only the horizontal component is clamped. For example, -0.2 with leftBoard at -0.087
            // is pulled back to -0.087, while values inside the limits pass untouched.
            if (val.x < leftBoard)
            {
                scrollRect.horizontalNormalizedPosition = leftBoard;
            }
            else if (val.x > rightBoard)
            {
                scrollRect.horizontalNormalizedPosition = rightBoard;
            }
        }

        /// <summary>
        /// The Image's drag events are forwarded to scrollRect, so a drag that starts on a scene
        /// button still moves the map.
        /// </summary>
        private void AddButtonScript(GameObject btnObj)
        {
            GameObject go = btnObj.transform.parent.gameObject;
            ButtonObject btnScript = go.AddComponent<ButtonObject>();
            btnScript.InitParams(1.01f, 0.95f);
            btns.Add(btnScript);

            UIEventSystem.Get(btnObj).AddEventListener(EventTriggerType.BeginDrag, (evt) =>
            {
                scrollRect.OnBeginDrag((PointerEventData)evt);
            });
            UIEventSystem.Get(btnObj).AddEventListener(EventTriggerType.Drag, (evt) =>
            {
                scrollRect.OnDrag((PointerEventData)evt);
            });
            UIEventSystem.Get(btnObj).AddEventListener(EventTriggerType.EndDrag, (evt) =>
            {
                scrollRect.OnEndDrag((PointerEventData)evt);
            });
            UIEventSystem.Get(btnObj).AddEventListener(EventTriggerType.PointerDown, (evt) =>
            {
                AudioManager.Instance.PlaySound("sound_btn_start");
                btnScript.ZoomIn();
            });
            UIEventSystem.Get(btnObj).AddEventListener(EventTriggerType.PointerExit, (evt) =>
            {
                btnScript.ZoomOut();
            });
            UIEventSystem.Get(btnObj).AddEventListener(EventTriggerType.PointerUp, (evt) =>
            {
                btnScript.ZoomOut();
            });
            UIEventSystem.Get(btnObj).AddEventListener(EventTriggerType.PointerClick, (evt) =>
            {
                // The destination is chosen by the parent's name; a parent with any other name
                // does nothing on click. The letters do not follow scene order, e.g. BtnSceneA
                // opens SCENE_5 and BtnSceneC opens SCENE_1.
                if (btnObj.transform.parent.name.Equals("BtnSceneA"))
                {
                    clr.ChangeScene(SceneType.SCENE_5);
                }
                else if (btnObj.transform.parent.name.Equals("BtnSceneB"))
                {
                    clr.ChangeScene(SceneType.SCENE_3);
                }
                else if (btnObj.transform.parent.name.Equals("BtnSceneC"))
                {
                    clr.ChangeScene(SceneType.SCENE_1);
                }
                else if (btnObj.transform.parent.name.Equals("BtnSceneD"))
                {
                    clr.ChangeScene(SceneType.SCENE_2);
                }
                else if (btnObj.transform.parent.name.Equals("BtnSceneE"))
                {
                    clr.ChangeScene(SceneType.SCENE_6);
                }
                else if (btnObj.transform.parent.name.Equals("BtnSceneF"))
                {
                    clr.ChangeScene(SceneType.SCENE_4);
                }
            });
        }

        private void OnBtnResetDown(BaseEventData evt)
        {
            // 如果正在播放rotate动画则不能点击
            if (isBtnResetFillAnimPlaying)
            {
                // isBtnResetFillAnimPlaying is true during both the fill and the rewind, so a new
                // press is ignored until a previous rewind has reached zero.
                return;
            }
            
            isInBtnResetArea = true;

            if (resetAudioPlayer == null)
            {
                // Created on the first press, then reused by every later press and by
                // ExitBtnReset.
                resetAudioPlayer = AudioManager.Instance.CreateAudioPlayer(transform, true);
            }
            AudioManager.Instance.PlayAudio("sound_btn_reset", false, resetAudioPlayer);
            // These run on Client rather than on this view, which is why their loops test
            // transform for null.
            Client.Instance.StartCoroutine(PlayBtnResetZoomInAnim());
            Client.Instance.StartCoroutine(PlayFillResetBtnAnim());
        }

        private void OnBtnResetUp(BaseEventData evt)
        {
            // Up and exit share one path. Whichever arrives first ends the hold, and the other
            // then sees false and does nothing.
            if (isInBtnResetArea)
            {
                isInBtnResetArea = false;
                ExitBtnReset();
            }
        }

        private void OnBtnResetExit(BaseEventData evt)
        {
            if (isInBtnResetArea)
            {
                isInBtnResetArea = false;
                ExitBtnReset();
            }
        }

        /// <summary>
        /// Swaps the hold sound for the release sound on the same player, then starts the shrink
        /// and the rewind. These stop the running grow and fill coroutines through the shared
        /// flags. The fill coroutine also calls this itself after a completed reset.
        /// </summary>
        private void ExitBtnReset()
        {
            AudioManager.Instance.StopAudio(resetAudioPlayer);
            AudioManager.Instance.PlayAudio("sound_btn_reset_2", false, resetAudioPlayer);
            Client.Instance.StartCoroutine(PlayBtnResetZoomOutAnim());
            Client.Instance.StartCoroutine(PlayUnfillResetBtnAnim());
        }

        //  播放重置存档按钮的填充动画(填满后重置存档)
        private IEnumerator PlayFillResetBtnAnim()
        {
            // OnBtnResetDown checks this flag. PlayUnfillResetBtnAnim clears it, which ends this
            // loop at its next check.
            isBtnResetFillAnimPlaying = true;

            yield return new WaitForEndOfFrame();
            // Continues from the current fill and icon angle rather than from zero.
            float r = btnResetBG.fillAmount;
            float rot = btnResetIcon.localRotation.eulerAngles.z;

            while (transform != null && isBtnResetFillAnimPlaying)
            {
                btnResetBG.fillAmount = r;
                // The fill grows by elapsed seconds and the icon turns 360 degrees per second, so
                // starting from an empty ring the hold must last about one second to reach 1.
                r += Time.deltaTime;
                rot += Time.deltaTime * 360;

                if (r >= 1)
                {
                    btnResetBG.fillAmount = 1;
                    btnResetIcon.eulerAngles = new Vector3(0, 0, 0);

                    // Clears the archive. isInBtnResetArea is then dropped, so a later release or
                    // exit does not call ExitBtnReset again; this coroutine calls it itself below.
                    clr.ClearArchive();
                    isInBtnResetArea = false;

                    Client.Instance.StartCoroutine(PlayResetSuccessAnim());

                    bool needZoom = true;
                    float scale = btnReset.transform.localScale.x;
                    // After success the button grows a further 20% at 2 units per second. For
                    // example, it goes from 1.25 to 1.5 in about 0.125 s.
                    float zoomToScale = scale * 1.2f;
                    while (transform != null && needZoom)
                    {
                        scale += Time.deltaTime * 2;
                        if (scale >= zoomToScale)
                        {
                            SetGameObjectScale(btnReset, zoomToScale);
                            needZoom = false;
                        }
                        else
                        {
                            SetGameObjectScale(btnReset, scale);
                        }

                        yield return new WaitForEndOfFrame();
                    }

                    // The inner loops below also end once the view is gone (a back tap during
                    // them), and then nothing of it is touched again.
                    if (transform == null)
                    {
                        break;
                    }

                    // ExitBtnReset starts the rewind, which clears the flag, sets it again one
                    // frame later, and drains the ring. The 0.1 s wait and the loop below hold
                    // until that rewind releases the flag at empty; from a full ring this takes
                    // about 0.5 s.
                    ExitBtnReset();

                    yield return new WaitForSeconds(0.1f);
                    while (transform != null && isBtnResetFillAnimPlaying)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    // The icon then spins backwards for two seconds, two full turns at 360 degrees
                    // per second, and snaps to 0 at the end.
                    rotateTime = 0;
                    while (transform != null && rotateTime < 2)
                    {
                        btnResetIcon.eulerAngles = new Vector3(0, 0, -rotateTime * 360);
                        rotateTime += Time.deltaTime;

                        if (rotateTime >= 2)
                        {
                            btnResetIcon.eulerAngles = new Vector3(0, 0, 0);
                        }

                        yield return new WaitForEndOfFrame();
                    }

                    if (transform != null)
                    {
                        // Makes sure the mask ends hidden, whatever stage PlayResetSuccessAnim
                        // reached.
                        mask.gameObject.SetActive(false);
                    }
                    break;
                }
                else
                {
                    btnResetBG.fillAmount = r;
                    btnResetIcon.eulerAngles = new Vector3(0, 0, rot);
                }

                yield return new WaitForEndOfFrame();
            }
        }

        // 播放重置存档成功的遮罩动画
        private IEnumerator PlayResetSuccessAnim()
        {
            // animIndex steps through three stages timed by r: fade the white mask in over 1 s,
            // hold it opaque for 0.2 s, then fade it out over 1 s and deactivate it. r restarts at
            // 0 for each stage, about 2.2 s in all.
            float r = 0;
            bool needResetAnim = true;

            mask.color = new Color(1, 1, 1, 0);
            mask.gameObject.SetActive(true);
            int animIndex = 0;
            while (transform != null && needResetAnim)
            {
                if (animIndex == 0)
                {
                    r += Time.deltaTime;
                    if (r >= 1)
                    {
                        animIndex = 1;
                        r = 0;
                        mask.color = new Color(1, 1, 1, 1);
                    }
                    else
                    {
                        mask.color = new Color(1, 1, 1, r);
                    }
                }
                else if (animIndex == 1)
                {
                    r += Time.deltaTime;
                    if (r >= 0.2f)
                    {
                        r = 0;
                        animIndex = 2;
                    }
                }
                else
                {
                    r += Time.deltaTime;
                    if (r >= 1)
                    {
                        mask.color = new Color(1, 1, 1, 0);
                        animIndex = 0;
                        needResetAnim = false;
                        mask.gameObject.SetActive(false);
                    }
                    else
                    {
                        mask.color = new Color(1, 1, 1, 1 - r);
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator PlayUnfillResetBtnAnim()
        {
            // Clearing the flag stops a running fill loop or an earlier rewind at its next check.
            // After one frame, this coroutine takes the flag for itself.
            isBtnResetFillAnimPlaying = false;

            yield return new WaitForEndOfFrame();

            // 快速恢复成默认状态
            isBtnResetFillAnimPlaying = true;
            float r = btnResetBG.fillAmount;
            float rot = btnResetIcon.localRotation.eulerAngles.z;

            while (transform != null && isBtnResetFillAnimPlaying)
            {
                btnResetBG.fillAmount = r;
                // Drains twice as fast as the fill and turns 720 degrees per second backwards. For
                // example, a half-filled ring empties in 0.25 s.
                r -= Time.deltaTime * 2;
                rot -= Time.deltaTime * 720;

                if (r <= 0)
                {
                    btnResetBG.fillAmount = 0;
                    btnResetIcon.eulerAngles = new Vector3(0, 0, 0);
                    // Releasing the flag at empty ends this loop. It also lets a new press, or a
                    // fill coroutine waiting after success, go on.
                    isBtnResetFillAnimPlaying = false;
                }
                else
                {
                    btnResetBG.fillAmount = r;
                    btnResetIcon.eulerAngles = new Vector3(0, 0, rot);
                }

                yield return new WaitForEndOfFrame();
            }
        }

        // 播放BtnReset按钮放大动画
        private IEnumerator PlayBtnResetZoomInAnim()
        {
            // Clearing the flag and waiting one frame lets a running zoom coroutine, in or out,
            // see the flag and break before this one claims it. Only one of them scales the button
            // at a time.
            isBtnResetAnimPlaying = false;

            yield return new WaitForEndOfFrame();

            isBtnResetAnimPlaying = true;
            float scale = btnReset.transform.localScale.x;

            while (transform != null)
            {
                if (!isBtnResetAnimPlaying)
                {
                    break;
                }

                // Grows one scale unit per second, so going from 1 to the 1.25 maximum takes about
                // 0.25 s. It starts from the current scale, so a press during a shrink resumes
                // from there.
                scale += Time.deltaTime;
                if (scale >= btnResetMaxScale)
                {
                    SetGameObjectScale(btnReset, btnResetMaxScale);
                    isBtnResetAnimPlaying = false;
                    break;
                }

                SetGameObjectScale(btnReset, scale);

                yield return new WaitForEndOfFrame();
            }
        }

        // 播放BtnReset按钮缩小动画
        private IEnumerator PlayBtnResetZoomOutAnim()
        {
            isBtnResetAnimPlaying = false;

            yield return new WaitForEndOfFrame();

            isBtnResetAnimPlaying = true;
            float scale = btnReset.transform.localScale.x;

            while (transform != null)
            {
                if (!isBtnResetAnimPlaying)
                {
                    break;
                }

                // Reaching the minimum also stops resetAudioPlayer, which carries the release
                // sound started by ExitBtnReset. That sound therefore lasts at most as long as the
                // shrink, e.g. about 0.25 s from 1.25.
                scale -= Time.deltaTime;
                if (scale <= btnResetMinScale)
                {
                    SetGameObjectScale(btnReset, btnResetMinScale);
                    isBtnResetAnimPlaying = false;
                    AudioManager.Instance.StopAudio(resetAudioPlayer);

                    break;
                }

                SetGameObjectScale(btnReset, scale);

                yield return new WaitForEndOfFrame();
            }
        }

        private void SetGameObjectScale(GameObject go, float val)
        {
            go.transform.localScale = new Vector3(val, val, val);
        }

        public override void Destroy()
        {
            base.Destroy();
            // Stores the scroll position in SceneModel, so the next OnLoaded restores it instead
            // of centring the map.
            SceneModel.Instance.mapViewScrollX = scrollRect.horizontalNormalizedPosition;
        }
    }
}
