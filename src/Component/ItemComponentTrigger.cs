/*
 * Marks a child part of an item as a typed contact zone and relays events about other items to
 * callbacks set by its owner. An owning item adds this component and calls Init to store itself,
 * the part type and up to three callbacks. Unity then raises the 2D trigger methods, which forward
 * the entry and exit of item-layer colliders to the owner. The attach callback is only stored
 * here, so that code holding a trigger can ask its owner to take an item.
 */
using Game.Const;
using Game.Core;
using UnityEngine;
using static Game.Component.ItemComponentTrigger;

namespace Game.Component
{
    public class ItemComponentTrigger : MonoBehaviour
    {
        public Type type;
        public BaseItem owner;

        public delegate Transform AttachItem(BaseItem item, ItemComponentTrigger trigger);
        public delegate void EnterCollision(BaseItem item, ItemComponentTrigger trigger);
        public delegate void ExitCollision(BaseItem item, ItemComponentTrigger trigger);

        public EnterCollision OnEnterCollision;
        public ExitCollision OnExitCollision;
        public AttachItem OnAttachItem;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Only leg parts report contacts, and only for colliders on the item layer; every
            // other part type ignores these events.
            if (collision.gameObject.layer == LayerConst.ITEM
                && (type == Type.LeftLeg
                || type == Type.RightLeg))
            {
                // The collider sits on a child object, so the item is looked up on its parent; a
                // parent without a BaseItem is skipped.
                BaseItem item = collision.transform.parent.GetComponent<BaseItem>();
                if (item != null)
                {
                    if (OnEnterCollision != null)
                        OnEnterCollision(item, this);
                }
            }
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerConst.ITEM
                && (type == Type.LeftLeg
                || type == Type.RightLeg))
            {
                BaseItem item = collision.transform.parent.GetComponent<BaseItem>();
                if (item != null)
                {
                    if (OnExitCollision != null)
                        OnExitCollision(item, this);
                }
            }
        }

        /// <summary>
        /// Every callback is overwritten, so one that is left out becomes null and that event is no
        /// longer raised.
        /// </summary>
        public void Init(BaseItem owner, Type componentType, EnterCollision onEnterColl = null, 
            ExitCollision onExitColl = null, AttachItem onAttachItem = null)
        {
            this.owner = owner;
            type = componentType;
            OnEnterCollision = onEnterColl;
            OnExitCollision = onExitColl;
            OnAttachItem = onAttachItem;
        }

        public enum Type
        {
            Default,
            LeftHand,
            RightHand,
            LeftLeg,
            RightLeg,
            Mouth,
            Head,
            Face,
            Body,
            LeftTyre,
            RightTyre,
            CarColor,
            WaterOutlet,
        }
    }
}
