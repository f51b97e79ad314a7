/*
 * Runs a three-level lift that each quick touch steps from height 0 to 1, then 2, then back to 0.
 * Init places the lift and springs from the saved state, and QuicklyTouch picks the next target
 * and the start height. LateUpdate moves the lift toward that target at one unit per second and
 * stretches the springs with the height. On arrival it sets the new state and stops. Moving the
 * lift also moves the first platform when platforms exist, and PackData saves every level except
 * 0.
 */
using UnityEngine;
using Game.Main.Model;
using Game.Component;
using Game.Manager;
using Game.Main.Controller;
using static Game.Component.BaseItem;
using Game.Core;
using DG.Tweening;
using Game.XH;
using SimpleJSON;
using Game.Const;

namespace Game.Component
{
    public class LiftItem : BaseItem
    {
        public enum Anim
        {
            Static,
            MoveToHeight1,
            MoveToHeight2,
            MoveToHeight0,
        }

        public enum State
        {
            Height0,
            Height1,
            Height2,
        }

        /// <summary>
        /// HEIGHT_0 keeps its default of 0, the lowest level.
        /// </summary>
        private float HEIGHT_0;
        private float HEIGHT_1 = 0.3f;
        private float HEIGHT_2 = 0.6f;

        private float SCALE_0 = 1;
        private float SCALE_1 = 1.1f;
        private float SCALE_2 = 1.2f;

        private Transform lift;
        private Transform spring1;
        private Transform spring2;

        private float curY;
        private float curScale;

        private Anim anim;
        private State state;

        public LiftItem()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);

            lift = model.Find("Lift");
            lift.SetLocalZ(ZAxisConst.ITEM_INSIDE_GAP);
            spring1 = model.Find("Spring1");
            spring1.SetLocalZ(0.00002f);
            spring2 = model.Find("Spring2");
            spring2.SetLocalZ(0.00002f);

            // A saved Height0 changes nothing here and leaves the authored positions as they are.
            state = (State)data.state;
            if (state == State.Height1)
            {
                SetLiftY(HEIGHT_1);
                SetSpringScaleY(SCALE_1);
            }
            else if (state == State.Height2)
            {
                SetLiftY(HEIGHT_2);
                SetSpringScaleY(SCALE_2);
            }

        }

        private void SetSpringScaleY(float val)
        {
            spring1.SetLocalScaleY(val);
            spring2.SetLocalScaleY(val);
        }

        private void SetLiftY(float y)
        {
            lift.SetLocalY(y);
            if (platforms != null)
                platforms[0].SetLocalY(y);
        }

        protected override void LateUpdate()
        {
            if (anim == Anim.Static)
                return;
            if (anim == Anim.MoveToHeight0)
            {
                curY -= Time.deltaTime;
                // The descent starts from HEIGHT_2, set by the touch, and runs straight to 0,
                // taking 0.6 s at one unit per second.
                if (curY <= HEIGHT_0)
                {
                    curY = HEIGHT_0;
                    state = State.Height0;
                    anim = Anim.Static;
                }
            }
            else if (anim == Anim.MoveToHeight1)
            {
                curY += Time.deltaTime;
                if (curY >= HEIGHT_1)
                {
                    curY = HEIGHT_1;
                    state = State.Height1;
                    anim = Anim.Static;
                }
            }
            else if (anim == Anim.MoveToHeight2)
            {
                curY += Time.deltaTime;
                if (curY >= HEIGHT_2)
                {
                    curY = HEIGHT_2;
                    state = State.Height2;
                    anim = Anim.Static;
                }
            }
            SetLiftY(curY);

            // The spring scale is derived from the height so that it meets the level constants: 1
            // + 0.3 / 3 = 1.1 at level 1 and 1 + 0.6 / 3 = 1.2 at level 2.
            curScale = 1 + curY / 3;
            SetSpringScaleY(curScale);
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);

            // Touches during a move are ignored, so a level cannot be skipped or reversed midway.
            if (anim != Anim.Static)
                return;

            if (state == State.Height0)
            {
                anim = Anim.MoveToHeight1;

                curY = HEIGHT_0;
                curScale = SCALE_0;

                Singleton<AudioManager>.Instance.PlaySound("sound_car_lift", 0);
            }
            else if (state == State.Height1)
            {
                anim = Anim.MoveToHeight2;

                curY = HEIGHT_1;
                curScale = SCALE_1;

                Singleton<AudioManager>.Instance.PlaySound("sound_car_lift", 0);
            }
            else
            {
                // Level 2, and any other saved value, sends the lift back down to 0.
                anim = Anim.MoveToHeight0;

                curY = HEIGHT_2;
                curScale = SCALE_2;

                Singleton<AudioManager>.Instance.PlaySound("sound_car_lift", 0);
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // Level 0 is not written, so the state attribute is absent for a lift resting at the
            // bottom.
            if (state != State.Height0)
            {
                obj[AttributeName.STATE] = (int)state;
            }
        }
    }
}
