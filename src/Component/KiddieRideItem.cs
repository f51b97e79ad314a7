/*
 * Animates a spring ride that bobs its seat and masks up and down. In the Shake state, LateUpdate
 * raises the seat, front mask and back mask by the same offset from their Init positions and
 * stretches the spring in step. With a rider attached, the ride shakes until the rider is
 * released. A quick touch on an empty ride shakes it for two bounces and then stops it, and a
 * looping sound plays while it shakes. AttachItem and ReleaseAttachItem both reset the state from
 * the current child count.
 */
using UnityEngine;
using Game.Main.Model;
using Game.Component;
using Game.Manager;
using Game.Main.Controller;
using static Game.Component.BaseItem;
using System;
using Game.Core;
using DG.Tweening;

namespace Game.Component
{
    public class KiddieRideItem : BaseItem
    {
        private float UP_Y = 0.1f;

        private State state;

        private Transform sitPoint;
        private Transform spring;

        /// <summary>
        /// Resting Y positions are read in Init and every offset is added to them, so repeated
        /// bounces do not drift.
        /// </summary>
        private float sitPointY;
        private float frontY;
        private float backY;

        private float curY;
        private bool isUp = true;

        private bool isClickShake;
        private float clickShakeNum;

        public enum State
        {
            Static,
            Shake,
        }

        public KiddieRideItem()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            sitPoint = model.Find("SitPoint");
            spring = model.Find("Spring");
            sitPointY = sitPoint.localPosition.y;
            frontY = frontMask.localPosition.y;
            backY = backMask.localPosition.y;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (state == State.Shake)
            {
                if (isUp)
                {
                    // The offset moves at one third of a unit per second, so climbing from 0 to
                    // UP_Y of 0.1 takes 0.3 s and a full bounce takes 0.6 s.
                    curY += Time.deltaTime / 3;
                    if (curY >= UP_Y)
                    {
                        curY = UP_Y;
                        isUp = false;
                    }
                }
                else
                {
                    curY -= Time.deltaTime / 3;
                    if (curY <= 0)
                    {
                        curY = 0;
                        isUp = true;
                        // A bounce is counted each time the offset returns to 0. In a click shake
                        // the second return stops the ride and its sound, about 1.2 s after the
                        // touch.
                        if (isClickShake)
                        {
                            clickShakeNum++;
                            if (clickShakeNum >= 2)
                            {
                                state = State.Static;
                                RemoveAudioPlayer();
                            }
                        }
                    }
                }
                SetKiddieRideY(curY);
                // The spring scale follows the offset linearly: 1 at rest, and 1 + 0.2 × (0.1 /
                // 0.1) = 1.2 at the top.
                SetSpringScaleY(1 + 0.2f * (curY / UP_Y));
            }
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);

            // Only an empty ride reacts; a ride with a rider is already shaking continuously.
            if (childItems.Count < 1)
            {
                state = State.Shake;
                isClickShake = true;
                clickShakeNum = 0;

                Singleton<AudioManager>.Instance.PlayAudio("sound_kiddie_ride", true, GetAudioPlayer(true));
            }
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            bool attached = base.AttachItem(item, depthType, attachType, updatePosition);
            if (attached)
            {
                ResetState();
            }
            return attached;
        }

        public override void ReleaseAttachItem(BaseItem item)
        {
            base.ReleaseAttachItem(item);
            ResetState();
        }

        public override void ResetState()
        {
            if (childItems.Count > 0)
            {
                SetState(State.Shake);
            }
            else
            {
                SetState(State.Static);
            }
        }

        private void SetState(State val)
        {
            state = val;

            curY = 0;
            isUp = true;
            SetKiddieRideY(curY);
            SetSpringScaleY(1);

            if (state == State.Shake)
            {
                // A shake started here is not a click shake, so it never counts bounces and runs
                // until the state is reset to Static.
                isClickShake = false;

                Singleton<AudioManager>.Instance.PlayAudio("sound_kiddie_ride", true, GetAudioPlayer(true));
            }
            else
            {
                RemoveAudioPlayer();
            }
        }

        private void SetKiddieRideY(float y)
        {
            sitPoint.localPosition = new Vector3(sitPoint.localPosition.x, sitPointY + y, sitPoint.localPosition.z);
            frontMask.localPosition = new Vector3(frontMask.localPosition.x, frontY + y, frontMask.localPosition.z);
            backMask.localPosition = new Vector3(backMask.localPosition.x, backY + y, backMask.localPosition.z);
        }

        private void SetSpringScaleY(float y)
        {
            spring.localScale = new Vector3(1, y, 1);
        }
    }
}
