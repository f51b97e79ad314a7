/*
 * Shakes the item's model while it is held. TouchDown sets anim to Shake, and each LateUpdate then
 * places the model up to 0.04 away in x and y from the position captured at Init. TouchUp sets
 * anim back to Static and snaps the model to that position.
 */
using BasicScript.Component;
using Game.Main.Model;
using Game.XH;
using UnityEngine;

namespace Game.Component
{
    public class WaxingMachineItem : BaseItem
    {
        public enum Anim
        {
            Static,
            Shake
        }

        private Anim anim;

        private Vector3 originalPos;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            originalPos = model.localPosition;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (anim == Anim.Static)
            {
                return;
            }

            if (anim == Anim.Shake)
            {
                // Each frame draws a new offset around originalPos instead of adding to the last
                // one, so the jitter never drifts away.
                XHTransform.SetLocalXY(model, originalPos.x + UnityEngine.Random.Range(-0.04f, 0.04f), originalPos.y + UnityEngine.Random.Range(-0.04f, 0.04f));
            }
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            anim = Anim.Shake;
            base.TouchDown(touchEventData);
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            anim = Anim.Static;
            XHTransform.SetLocalXY(model, originalPos.x, originalPos.y);
            base.TouchUp(touchEventData);
        }
    }
}
