/*
 * Animates a splash screen in which an icon slides from left to right and drops marker points
 * along its path, then asks the scene controller to close the view. OnLoaded reads the anchor
 * transforms, works out the path and speed, and starts MainLoop on Client.Instance. MainLoop moves
 * the icon each frame and calls clr.OnSplashViewClose when the icon reaches the end. A pointer
 * down on CloseMask calls the same close method at any time.
 */
using UnityEngine;
using System.Collections;

using BasicScript.Component;
using Game;
using Game.Core;
using Game.Main.Controller;
using Game.Manager;
using Game.XH;

namespace Game.Main.View
{
    public class SplashView : BaseView
    {
        private const int STEP_NUM = 9;

        private SceneController clr;

        private Transform icon;
        private float iconY;

        private float startX;
        private float endX;
        private float curX;
        private float step;
        private float moveX;
        private float moveSpeed;

        private int curStepIndex;
        private int curPointIndex;

        private Transform[] points;

        private GameObject closeMask;

        public SplashView(SceneController clr)
            : base("prefabs/ui/scene/splashview", Singleton<UIManager>.Instance.uiLayer)
        {
            this.viewName = "SplashView";
            this.clr = clr;
        }

        protected override void OnLoaded()
        {
            this.icon = this.GetChild("Icon");
            this.iconY = this.icon.position.y;

            this.startX = this.GetChild("LeftPoint").position.x;
            this.endX = this.GetChild("RightPoint").position.x;
            // step uses endX before it is widened, so the nine step boundaries lie between
            // LeftPoint and RightPoint; startX -9 and endX 9 give step 2.
            this.step = (this.endX - this.startX) / STEP_NUM;

            Transform pointsTrans = this.GetChild("Points");
            int count = pointsTrans.childCount;
            this.points = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                this.points[i] = pointsTrans.GetChild(i);
            }

            // The icon starts 5 units left of LeftPoint and ends 5 units right of RightPoint,
            // covering that span in 5.5 seconds; in the example it runs from -14 to 14 at about
            // 5.09 units per second.
            this.curX = this.startX - 5;
            this.endX = this.endX + 5;
            this.moveSpeed = (this.endX - this.curX) / 5.5f;
            this.icon.position = new Vector3(this.curX, this.iconY, 0);

            this.closeMask = this.GetChild("CloseMask").gameObject;
            UIEventSystem.Get(this.closeMask).AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerDown, this.OnCloseMaskDown);

            Client.Instance.StartCoroutine(this.MainLoop());
            this.icon.gameObject.SetActive(true);
        }

        public IEnumerator MainLoop()
        {
            // Checking transform ends the coroutine once the view object has been destroyed.
            while (this.transform != null && this.curX < this.endX)
            {
                this.curX += Time.deltaTime * this.moveSpeed;
                this.icon.position = new Vector3(this.curX, this.iconY, 0);

                // Each time the icon crosses the next boundary, startX + (curStepIndex + 1) *
                // step, the step index advances. Only steps 2 to 5 place a point, so four points
                // are used, at -3, -1, 1 and 3 in the example. Each point is set on its boundary
                // rather than at the icon's overshot x, so Points needs at least four children and
                // the sounds run from sound_bug_point_1 to 4.
                if (this.curStepIndex < STEP_NUM && this.curX >= this.startX + (this.curStepIndex + 1) * this.step)
                {
                    if (this.curStepIndex > 1 && this.curStepIndex < 6)
                    {
                        this.points[this.curPointIndex].position = new Vector3(this.startX + (this.curStepIndex + 1) * this.step, this.icon.position.y, this.icon.position.z);
                        this.points[this.curPointIndex].GetComponent<Animator>().Play("Anim", 0);
                        Singleton<AudioManager>.Instance.PlaySound("sound_bug_point_" + (this.curPointIndex + 1));
                        this.curPointIndex++;
                    }
                    this.curStepIndex++;
                }

                if (this.curX >= this.endX)
                {
                    this.clr.OnSplashViewClose();
                }
                yield return new WaitForEndOfFrame();
            }
        }

        private void OnCloseMaskDown(UnityEngine.EventSystems.BaseEventData evt)
        {
            this.clr.OnSplashViewClose();
        }
    }
}
