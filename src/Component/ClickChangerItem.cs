/*
 * Switches an item between closed and open. With a frame animation it plays the animation; without
 * one it swaps the child objects named Open and Close. A tap starts the animation and records its
 * direction in anim, and LateUpdate waits for it to stop before committing the new state through
 * SetState. SetState also copies the matching child's box collider onto the item's own collider.
 * Only the open state is written to the archive.
 */
using SimpleJSON;
using UnityEngine;
using Game.Const;
using Game.Core;
using Game.Main.Model;
using Game.XH;
using Game.Manager;
using BasicScript.Component;

namespace Game.Component
{
    public class ClickChangerItem : BaseItem
    {
        public enum Anim
        {
            Static,
            Open,
            Close
        }

        public enum State
        {
            Close,
            Open
        }

        State state;
        Transform open, close;
        FrameAnimation frameAnim;
        /// <summary>
        /// Not Static while an animation runs; taps are ignored until LateUpdate sets it back.
        /// </summary>
        Anim anim;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            // SetState has no early return, so the collider and visuals are applied on load even
            // when the archived value equals the field.
            state = (State)data.state;
            frameAnim = model.GetComponent<FrameAnimation>();
            open = model.Find("Open");
            close = model.Find("Close");
            SetState(state);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (anim != Anim.Static && frameAnim != null && frameAnim.isPlaying == false)
            {
                if (anim == Anim.Open)
                {
                    anim = Anim.Static;
                    SetState(State.Open);
                }
                else if (anim == Anim.Close)
                {
                    anim = Anim.Static;
                    SetState(State.Close);
                }
            }
        }

        void SetState(State val)
        {
            state = val;
            if (state == State.Open)
            {
                BoxCollider2D t = open.GetComponent<BoxCollider2D>();
                // Adds the child's local position to its collider offset so the box lands at the
                // same spot once moved onto the item's collider.
                coll.offset = t.offset + (Vector2)t.transform.localPosition;
                coll.size = t.size;

                if (frameAnim == null)
                {
                    open.gameObject.SetActive(true);
                    close.gameObject.SetActive(false);
                }
                else
                {
                    // With an animation the end frames stand for the states: the last frame is
                    // open and the first frame is closed.
                    frameAnim.GotoLastFrame();
                }
            }
            else
            {
                BoxCollider2D t = close.GetComponent<BoxCollider2D>();
                coll.offset = t.offset + (Vector2)t.transform.localPosition;
                coll.size = t.size;

                if (frameAnim == null)
                {
                    open.gameObject.SetActive(false);
                    close.gameObject.SetActive(true);
                }
                else
                {
                    frameAnim.GotoFirstFrame();
                }
            }
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (anim != Anim.Static)
                return;
            if (state == State.Close)
            {
                if (frameAnim != null)
                {
                    // The state field stays Close until the animation finishes; LateUpdate then
                    // calls SetState(Open).
                    anim = Anim.Open;
                    frameAnim.Play();
                    if (itemData.type == ItemTypeConst.HOME_CURTAIN)//窗帘
                        Singleton<AudioManager>.Instance.PlaySound("sound_curtain_open");
                }
                else
                {
                    SetState(State.Open);
                }
            }
            else
            {
                if (frameAnim != null)
                {
                    anim = Anim.Close;
                    frameAnim.PlayReversed();
                    if (itemData.type == ItemTypeConst.HOME_CURTAIN)//窗帘
                        Singleton<AudioManager>.Instance.PlaySound("sound_curtain_close");
                }
                else
                {
                    SetState(State.Close);
                }
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // Close is the enum's zero value, so only Open is written.
            if (state != State.Close)
                obj[AttributeName.STATE] = (int)state;
        }
    }
}
