/*
 * Animates a pull rope that changes the scene's curtain. A quick touch is accepted only while the
 * rope is idle and a curtain item exists and is idle; it pulls the rope down and plays a sound.
 * LateUpdate moves the rope down in 0.2 s, calls ChangeNextCurtain on the curtain at the bottom of
 * the pull, and lets the rope return in 0.5 s.
 */
namespace Game.Component
{
    using Game.Const;
    using Game.Core;
    using Game.Main.Model;
    using Game.Manager;
    using Game.Main.View;
    using Game.XH;
    using UnityEngine;

    public class CurtainRopeItem : BaseItem
    {
        private Anim anim;
        private float animTimer;
        private Transform curtain;
        private const float DOWN_POSITION = -0.3f;
        private Transform rope;
        /// <summary>
        /// Not assigned in this class, so the rope's rest height is 0 and a pull moves it to -0.3.
        /// </summary>
        private float UP_POSITION;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            this.rope = this.model.Find("Rope");
            this.curtain = this.model.Find("Curtain");
            // The curtain part is offset one ITEM_INSIDE_GAP along positive Z, the opposite
            // direction from the negative offsets used for front parts elsewhere.
            this.curtain.SetLocalZ(ZAxisConst.ITEM_INSIDE_GAP);
        }

        protected override void LateUpdate()
        {
            if (this.anim != Anim.Static)
            {
                this.animTimer += Time.deltaTime;
                if (this.anim == Anim.Down)
                {
                    // Multiplying by 5 makes the lerp reach -0.3 at exactly 0.2 s, when the phase
                    // ends; the Up phase multiplies by 2 to finish at 0.5 s.
                    this.rope.SetLocalY(Mathf.Lerp(this.UP_POSITION, DOWN_POSITION, this.animTimer * 5f));
                    if (this.animTimer >= 0.2f)
                    {
                        this.anim = Anim.Up;
                        this.animTimer = 0f;
                        // The curtain is looked up again at the bottom of the pull rather than
                        // kept from the touch, and the call is skipped if none is found.
                        BaseItem curtainItem = Singleton<Scene>.Instance.GetItemByScriptType(ItemScriptTypeConst.CURTAIN);
                        if (curtainItem != null)
                        {
                            ((CurtainItem) curtainItem).ChangeNextCurtain();
                        }
                    }
                }
                else if (this.anim == Anim.Up)
                {
                    this.rope.SetLocalY(Mathf.Lerp(DOWN_POSITION, this.UP_POSITION, this.animTimer * 2f));
                    if (this.animTimer >= 0.5f)
                    {
                        this.anim = Anim.Static;
                    }
                }
            }
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (this.anim == Anim.Static)
            {
                BaseItem curtainItem = Singleton<Scene>.Instance.GetItemByScriptType(ItemScriptTypeConst.CURTAIN);
                // A pull is refused while the curtain is still sliding, so the rope cannot queue a
                // second change.
                if ((curtainItem != null) && ((CurtainItem) curtainItem).CanChangeCurtain())
                {
                    this.anim = Anim.Down;
                    this.animTimer = 0f;
                    Singleton<AudioManager>.Instance.PlaySound("sound_curtain", 0);
                }
            }
        }

        public enum Anim
        {
            Down = 1,
            Static = 0,
            Up = 2
        }
    }
}
