/*
 * Holds packed items hidden and spills them out when touched. Items attached as Pack are hidden
 * and shown again on release. A quick touch releases every child at the box's position and drops
 * each one. It then fires a "game.remove_item" event with the box's archive index and plays the
 * open sound and effects.
 */
using Game.Core;
using Game.Manager;
using Game.Main.Model;
using Game.Const;
using UnityEngine;
using static Game.Component.BaseItem;

namespace Game.Component
{
    public class PackingBoxItem : BaseItem
    {
        public PackingBoxItem()
        {
        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            // Iterating from the end keeps earlier indices valid while the children are released
            // one by one.
            for (int i = childItems.Count - 1; i >= 0; i--)
            {
                BaseItem item = childItems[i];
                ReleaseAttachItem(item);
                item.SetPosition(transform.position.x, transform.position.y, transform.position.z);
                item.DropDown(transform.position, true);
            }
            GlobalEventSystem.Fire(new BaseEvent("game.remove_item", archiveData.index));

            Singleton<AudioManager>.Instance.PlaySound("sound_explode", 0);
            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + itemData.effect,
                transform.position + new Vector3(0, 0, -ZAxisConst.ITEM_INSIDE_EFC), 1);
            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1",
                transform.position + new Vector3(0, 0, -ZAxisConst.ITEM_INSIDE_EFC), 3);
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            if (attachType == AttachType.Pack)
            {
                item.SetVisible(false);
            }
            return base.AttachItem(item, depthType, attachType, updatePosition);
        }

        public override void ReleaseAttachItem(BaseItem item)
        {
            // The check uses the item's own attach type, so only items that went in as Pack are
            // made visible again.
            if (item.attachType == AttachType.Pack)
            {
                item.SetVisible(true);
            }
            base.ReleaseAttachItem(item);
        }
    }
}
