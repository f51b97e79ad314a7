/*
 * Models a container such as a fridge, cabinet, curtain, safe or oven that toggles between closed
 * and open on a quick touch. QuicklyTouch plays a sound chosen by item type. When the front mask
 * carries a frame animation, QuicklyTouch plays it forward or reversed, and LateUpdate commits the
 * new state through SetState once that animation stops. Without an animation the state changes at
 * once. SetState swaps the main collider to the Open or Close shape and turns platform and child
 * colliders on only while open, and AttachItem makes items dropped into a closed container
 * untouchable.
 */
namespace Game.Component
{
    using BasicScript.Component;
    using Game.Const;
    using Game.Core;
    using Game.Main.Model;
    using Game.Manager;
    using SimpleJSON;
    using UnityEngine;

    public class ContainerItem : BaseItem
    {
        /// <summary>
        /// Both enums have Static and Close as their 0 member, so a fresh instance is idle and
        /// closed until Init applies the saved state.
        /// </summary>
        protected Anim anim;
        /// <summary>
        /// Null when the front mask has no FrameAnimation; anim is set to Open or Close only when
        /// it exists, and SetState otherwise hides or shows the mask instead.
        /// </summary>
        private FrameAnimation frameAnim;
        private Transform close;
        protected State state;
        private Transform open;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            // The saved integer maps directly to State: 0 is Close and 1 is Open.
            this.state = (State) data.state;
            this.frameAnim = this.frontMask.GetComponent<FrameAnimation>();
            this.open = this.model.Find("Open");
            this.close = this.model.Find("Close");
            this.SetState(this.state);
        }

        protected override void LateUpdate()
        {
            if (this.anim != Anim.Static)
            {
                // The state field keeps its old value during the animation, so the container
                // counts as closed until an opening animation has fully played.
                if (!this.frameAnim.isPlaying)
                {
                    if (this.anim == Anim.Open)
                    {
                        this.anim = Anim.Static;
                        this.SetState(State.Open);
                    }
                    else if (this.anim == Anim.Close)
                    {
                        this.anim = Anim.Static;
                        this.SetState(State.Close);
                    }
                }
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // Close is not written, so only an open container stores a state value.
            if (this.state != State.Close)
            {
                obj[AttributeName.STATE] = (int) this.state;
            }
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            // Touches during an opening or closing animation are ignored.
            if (this.anim == Anim.Static)
            {
                if (this.state == State.Close)
                {
                    if (this.itemData.type == ItemTypeConst.HOME_REGRIGERATOR)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_refrigerator_open", 0);
                    }
                    else if (this.itemData.type == ItemTypeConst.HAIR_CABINET)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_cabinet_open", 0);
                    }
                    else if (this.itemData.type == ItemTypeConst.HOME_CLOTH_CURTAIN)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_cloth_curtain_open", 0);
                    }
                    else if (this.itemData.type == ItemTypeConst.HOME_SAFE_BOX)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_safe_box_open", 0);
                    }
                    else if ((this.itemData.type == ItemTypeConst.HOME_OVEN) || (this.itemData.type == ItemTypeConst.HOME_DISH_WASHER))
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_oven_open", 0);
                    }
                    if (this.frameAnim != null)
                    {
                        this.anim = Anim.Open;
                        this.frameAnim.Play();
                    }
                    else
                    {
                        this.SetState(State.Open);
                    }
                }
                else
                {
                    // Closing sounds are chosen per item type in the same way as opening sounds;
                    // cabinets and cloth curtains use the same clip in both directions.
                    if (this.itemData.type == ItemTypeConst.HOME_REGRIGERATOR)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_refrigerator_close", 0);
                    }
                    else if (this.itemData.type == ItemTypeConst.HAIR_CABINET)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_cabinet_open", 0);
                    }
                    else if (this.itemData.type == ItemTypeConst.HOME_CLOTH_CURTAIN)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_cloth_curtain_open", 0);
                    }
                    else if (this.itemData.type == ItemTypeConst.HOME_SAFE_BOX)
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_safe_box_close", 0);
                    }
                    else if ((this.itemData.type == ItemTypeConst.HOME_OVEN) || (this.itemData.type == ItemTypeConst.HOME_DISH_WASHER))
                    {
                        Singleton<AudioManager>.Instance.PlaySound("sound_oven_close", 0);
                    }
                    if (this.frameAnim != null)
                    {
                        this.anim = Anim.Close;
                        this.frameAnim.PlayReversed();
                    }
                    else
                    {
                        this.SetState(State.Close);
                    }
                }
            }
        }

        /// <summary>
        /// The Open and Close children each carry a BoxCollider2D that serves as a shape template.
        /// Its offset and size are copied onto the main collider, so the touch area follows the
        /// open or closed outline.
        /// </summary>
        private void SetState(State val)
        {
            this.state = val;
            if (this.state == State.Open)
            {
                BoxCollider2D openBox = this.open.GetComponent<BoxCollider2D>();
                this.coll.offset = openBox.offset;
                this.coll.size = openBox.size;
                if (this.frameAnim == null)
                {
                    if (this.frontMask != null)
                    {
                        this.frontMask.gameObject.SetActive(false);
                    }
                }
                else
                {
                    this.frameAnim.GotoLastFrame();
                }
                // Platform and child colliders are live only while the container is open, so items
                // inside cannot be reached through a closed door.
                this.SetPlatformColliderEnable(true);
                this.SetChildsColliderEnabled(true);
            }
            else
            {
                BoxCollider2D closeBox = this.close.GetComponent<BoxCollider2D>();
                this.coll.offset = closeBox.offset;
                this.coll.size = closeBox.size;
                if (this.frameAnim == null)
                {
                    if (this.frontMask != null)
                    {
                        this.frontMask.gameObject.SetActive(true);
                    }
                }
                else
                {
                    this.frameAnim.GotoFirstFrame();
                }
                this.SetPlatformColliderEnable(false);
                this.SetChildsColliderEnabled(false);
            }
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            // Items attached while the container is closed start with all colliders off;
            // SetState(Open) later turns child colliders back on.
            if (this.state == State.Close)
            {
                item.SetAllCollidersEnabled(false);
            }
            return base.AttachItem(item, depthType, attachType, updatePosition);
        }

        public enum Anim
        {
            Close = 2,
            Open = 1,
            Static = 0
        }

        public enum State
        {
            Close,
            Open
        }
    }
}
