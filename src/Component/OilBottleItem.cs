/*
 * Shows the model's "DragEfc" child while the bottle is touched and hides it on release, in each
 * case after the base touch handling has run.
 */
using Game.Core;
using Game.Manager;
using Game.Main.Model;
using SimpleJSON;
using UnityEngine;
using Game.Main.Controller;
using static Game.Component.BaseItem;
using Game.XH;
using Game.Const;

namespace Game.Component
{
    public class OilBottleItem : BaseItem
    {
        public OilBottleItem() : base()
        {
        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            base.TouchDown(touchEventData);
            // The child is looked up on each touch rather than cached.
            XHTransform.SetObjectActive(model.Find("DragEfc"), true);
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            XHTransform.SetObjectActive(model.Find("DragEfc"), false);
        }
    }
}
