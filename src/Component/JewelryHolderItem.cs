/*
 * Lets a jewelry holder accept items on its head and, when the model has one, on its face. Init
 * finds the Head transform and an optional Face child, puts each on the item-component layer and
 * gives it a trigger whose attach callback is OnComponentAttachItemTrigger. That callback maps the
 * trigger type to a PutHead or PutFace attach. AttachItem parents the item under the head before
 * handing it to the base attach. CanPutHead and CanPutFace report which of the two transforms were
 * found.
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
using Game.Const;

namespace Game.Component
{
    public class JewelryHolderItem : BaseItem
    {
        private Transform head;
        private Transform face;

        public JewelryHolderItem()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);

            head = model.Find("Head");
            InitComponentTrigger(head.gameObject, ItemComponentTrigger.Type.Head,
                null, null, OnComponentAttachItemTrigger);

            // Face is searched for under Head, not under the model, and is optional; without it no
            // face trigger exists and CanPutFace returns false.
            face = head.Find("Face");
            if (face != null)
            {
                InitComponentTrigger(face.gameObject, ItemComponentTrigger.Type.Face,
                    null, null, OnComponentAttachItemTrigger);
            }
        }

        private void InitComponentTrigger(GameObject obj, ItemComponentTrigger.Type type,
            ItemComponentTrigger.EnterCollision onEnter, ItemComponentTrigger.ExitCollision onExit, ItemComponentTrigger.AttachItem onAttachItem)
        {
            obj.layer = LayerConst.ITEM_COMPONENT;

            ItemComponentTrigger trigger = obj.AddComponent<ItemComponentTrigger>();
            // The enter and exit callbacks are passed as null, so these triggers only serve attach
            // requests.
            trigger.Init(this, type, onEnter, onExit, onAttachItem);
        }

        /// <summary>
        /// Attaches without moving the item, so it keeps the place where it was dropped. Returns
        /// the head transform when the attach succeeds, or null when it is refused or the trigger
        /// type is neither Head nor Face.
        /// </summary>
        public Transform OnComponentAttachItemTrigger(BaseItem item, ItemComponentTrigger trigger)
        {
            if (trigger.type == ItemComponentTrigger.Type.Head)
            {
                if (AttachItem(item, DepthType.Front, AttachType.PutHead, false))
                {
                    return head;
                }
            }
            else if (trigger.type == ItemComponentTrigger.Type.Face)
            {
                if (AttachItem(item, DepthType.Front, AttachType.PutFace, false))
                {
                    return head;
                }
            }
            return null;
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            // An item that already has a parent item is refused before any reparenting happens.
            if (item.parentItem != null)
                return false;
            if (attachType == AttachType.PutHead)
            {
                AttachItemToHead(item, updatePosition);
            }
            else if (attachType == AttachType.PutFace)
            {
                AttachItemToFace(item, updatePosition);
            }

            return base.AttachItem(item, depthType, attachType, updatePosition);
        }

        private void AttachItemToHead(BaseItem item, bool updatePosition)
        {
            item.SetParent(head.transform);
            if (updatePosition)
            {
                // Only when updatePosition is set is the item placed at its own configured head
                // offset, in head-local coordinates.
                item.SetLocalPosition(item.itemData.putHeadX, item.itemData.putHeadY);
            }
        }

        private void AttachItemToFace(BaseItem item, bool updatePosition)
        {
            item.SetParent(head.transform);
            if (updatePosition)
            {
                item.SetLocalPosition(item.itemData.putFaceX, item.itemData.putFaceY);
            }
        }

        public override bool CanPutHead()
        {
            if (head == null)
                return false;
            return true;
        }

        public override bool CanPutFace()
        {
            if (face == null)
                return false;
            return true;
        }
    }
}
