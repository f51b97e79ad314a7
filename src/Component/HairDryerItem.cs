/*
 * While the dryer is dragged, LateUpdate box-casts an area up and left of it against
 * item-component colliders. It sorts the hits by z and targets the first collider named "Head"
 * whose trigger belongs to a character. Moving onto a different head stops the blow-hair animation
 * on the previous character and starts it on the new one. Leaving every head, or releasing the
 * touch, stops the animation and clears the target. targetObject and targetItem are set and
 * cleared together.
 */
using UnityEngine;
using Game.Core;
using Game.Const;
using Game.Main.Model;
using Game.Manager;
using Game.XH;

namespace Game.Component
{
    /// <summary>
    /// 吹风机
    /// </summary>
    public class HairDryerItem : BaseItem
    {
        private Collider2D targetObject;
        private BaseItem targetItem;

        public HairDryerItem() { }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (isDrag)
            {
                // The box is 3 by 0.5, centred 1.6 left of and 0.96 above the dryer; with a zero
                // direction it only tests overlap in place.
                RaycastHit2D[] hits = Physics2D.BoxCastAll(transform.position + new Vector3(-1.6f, 0.96f), new Vector2(3, 0.5f), 0, Vector2.zero, 15, 1 << LayerConst.ITEM_COMPONENT);
                if (hits.Length > 1)
                {
                    int i;
                    int j;
                    // Bubble sort into ascending z, so the hit with the lowest z is checked first.
                    for (i = 0; i < hits.Length - 1; ++i)
                    {
                        for (j = hits.Length - 1; j > i; --j)
                        {
                            if (hits[j - 1].collider.transform.position.z > hits[j].collider.transform.position.z)
                            {
                                //进行交换
                                RaycastHit2D temp = hits[j];
                                hits[j] = hits[j - 1];
                                hits[j - 1] = temp;
                            }
                        }
                    }
                }
                bool result = false;
                RaycastHit2D hit;
                int jCount = hits.Length;
                for (int j = 0; j < jCount; ++j)
                {
                    hit = hits[j];
                    if (hit.collider != null && hit.collider.transform.name.Equals("Head"))
                    {
                        ItemComponentTrigger trigger = hit.collider.GetComponent<ItemComponentTrigger>();
                        if (trigger.type == ItemComponentTrigger.Type.Head && trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                        {
                            // Only a change of head restarts the animation; staying over the same
                            // collider leaves it running.
                            if (targetObject == null || targetObject != hit.collider)
                            {
                                if (targetItem != null)
                                {
                                    ((CharacterItem)targetItem).StopBlowHairAnim();
                                }
                                targetObject = hit.collider;
                                targetItem = trigger.owner;
                                ((CharacterItem)targetItem).PlayBlowHairAnim();
                            }
                            result = true;
                            break;
                        }
                    }
                }
                // No head is under the box this frame, so the previous character stops and the
                // target is cleared.
                if (targetObject != null && !result)
                {
                    if (targetItem != null)
                    {
                        ((CharacterItem)targetItem).StopBlowHairAnim();
                    }
                    targetObject = null;
                    targetItem = null;
                }
            }
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            if (targetItem != null)
            {
                ((CharacterItem)targetItem).StopBlowHairAnim();
            }
            targetObject = null;
            targetItem = null;

            base.TouchUp(touchEventData);
        }
    }
}
