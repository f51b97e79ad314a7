/*
 * Wraps items put on the packer into a packing box after a short delay. AttachItem queues each new
 * item that is not itself a packing box. LateUpdate ages the queue, and once an item has waited
 * past 0.6 s it creates a random box from createIds at the item's position. It then moves the item
 * from the packer into the box as a Pack attachment and drops the box, with sound and effects.
 * Releasing an item from the packer removes it from the queue, so an item taken off early is never
 * packed.
 */
using UnityEngine;
using Game.Main.Model;
using Game.Component;
using Game.Manager;
using Game.Main.Controller;
using System.Collections.Generic;
using static Game.Component.BaseItem;
using System;
using Game.Core;
using DG.Tweening;
using Game.Main.View;
using Game.Const;

namespace Game.Component
{
    public class PackerItem : BaseItem
    {
        private List<WaitPackItem> waitPackItems = new List<WaitPackItem>();

        public PackerItem()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        protected override void LateUpdate()
        {
            // Without configured box ids the packer logs an error every frame and packs nothing.
            if (itemData.createIds == null)
            {
                Trace.LogError("打包机未配置包装盒物件" + itemData.id, null);
                return;
            }
            // Walking backward lets an entry be removed at i without skipping the next one.
            for (int i = waitPackItems.Count - 1; i >= 0; i--)
            {
                WaitPackItem wpi = waitPackItems[i];
                wpi.time += Time.deltaTime;
                if (wpi.time > 0.6f)
                {
                    // An item already attached as Pack is only removed from the queue.
                    if (wpi.item.attachType != AttachType.Pack)
                    {
                        BaseItem box = Singleton<Scene>.Instance.CreateItem(itemData.createIds[UnityEngine.Random.Range(0, itemData.createIds.Length)], wpi.item.transform.position, 0);
                        if (box != null)
                        {
                            // ReleaseAttachItem already removes this entry from the queue, which
                            // is why the loop continues here; calling RemoveAt(i) again would
                            // remove a different entry or fail.
                            ReleaseAttachItem(wpi.item);
                            box.AttachItem(wpi.item, DepthType.Back, AttachType.Pack, false);
                            box.DropDown(wpi.item.transform.position, true);

                            Singleton<AudioManager>.Instance.PlaySound("sound_explode", 0);
                            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_explode_1",
                                box.transform.position + new Vector3(0, 0.1f, -ZAxisConst.ITEM_INSIDE_EFC), 1);
                            Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1",
                                box.transform.position + new Vector3(0, 0.1f, -ZAxisConst.ITEM_INSIDE_EFC), 3);
                            continue;
                        }
                    }
                    // This is also reached when the box could not be created, in which case the
                    // item stays on the packer unpacked.
                    waitPackItems.RemoveAt(i);
                }
            }
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            if (item.itemData.scriptType != ItemScriptTypeConst.PACKING_BOX && !IsContainsItem(item))
            {
                waitPackItems.Add(new WaitPackItem(item, 0));
            }
            return base.AttachItem(item, depthType, attachType, updatePosition);
        }

        public override void ReleaseAttachItem(BaseItem item)
        {
            for (int i = 0; i < waitPackItems.Count; i++)
            {
                if (waitPackItems[i].item == item)
                {
                    waitPackItems.RemoveAt(i);
                    break;
                }
            }
            base.ReleaseAttachItem(item);
        }

        public bool IsContainsItem(BaseItem item)
        {
            for (int i = 0; i < waitPackItems.Count; i++)
            {
                if (waitPackItems[i].item == item)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Holds a queued item and the seconds it has waited on the packer.
    /// </summary>
    public class WaitPackItem
    {
        public BaseItem item;

        public float time;

        public WaitPackItem(BaseItem item, float time)
        {
            this.item = item;
            this.time = time;
        }
    }
}
