/*
 * While the dye bottle is dragged, LateUpdate box-casts an area up and left of it and sorts the
 * hits by z. It locks onto the first collider named "Head" that belongs to a character and
 * remembers that character's hair colour whenever the head changes. Each frame that a target is
 * held and no more than three seconds have passed, the hair colour is blended from the remembered
 * colour toward itemData.color. Losing the head or releasing the touch clears the target and timer
 * but leaves the blended colour on the character. The drag particles are tinted between the dye
 * colour and white.
 */
using UnityEngine;
using Game.Const;
using Game.Main.Model;

namespace Game.Component
{
    /// <summary>
    /// 染发剂
    /// </summary>
    public class HairDyeItem : BaseItem
    {
        private Collider2D targetObject;
        private BaseItem targetItem;
        private Color32 originalColor;
        /// <summary>
        /// Reused every frame; its alpha stays 255 because only r, g and b are written.
        /// </summary>
        private Color32 newColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Seconds spent over the current head; blending stops once it passes 3.
        /// </summary>
        private float stayTime;

        public HairDyeItem() { }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (isDrag)
            {
                // The box is 3 by 0.86, centred 1.5 left of and 1.12 above the bottle, and is
                // tested in place.
                RaycastHit2D[] hits = Physics2D.BoxCastAll(transform.position + new Vector3(-1.5f, 1.12f), new Vector2(3, 0.86f), 0, Vector2.zero, 15, 1 << LayerConst.ITEM_COMPONENT);
                if (hits.Length > 1)
                {
                    int i;
                    int j;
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
                            // The starting colour is read only when the head changes, so every
                            // blend step starts from the same original colour.
                            if (targetObject == null || targetObject != hit.collider)
                            {
                                targetObject = hit.collider;
                                targetItem = trigger.owner;
                                originalColor = ((CharacterItem)targetItem).GetHairColor();
                                stayTime = 0;
                            }
                            result = true;
                            break;
                        }
                    }
                }
                if (targetObject != null && !result)
                {
                    targetObject = null;
                    targetItem = null;
                    stayTime = 0;
                }
            }
            // Example: at 1.5 s, t is 0.5, so a red channel going from 200 to 100 becomes 150. The
            // last step can push stayTime a frame past 3, but Lerp clamps t, so the colour lands
            // exactly on the dye colour.
            if (targetItem != null && stayTime <= 3)
            {
                stayTime += Time.deltaTime;
                newColor.r = (byte)Mathf.Lerp(originalColor.r, itemData.color.r, stayTime / 3);
                newColor.g = (byte)Mathf.Lerp(originalColor.g, itemData.color.g, stayTime / 3);
                newColor.b = (byte)Mathf.Lerp(originalColor.b, itemData.color.b, stayTime / 3);
                ((CharacterItem)targetItem).SetHairColor(newColor);
            }
        }

        protected override void PlayDragEffect()
        {
            base.PlayDragEffect();
            if (dragEfc != null)
            {
                // Every particle system under the drag effect starts with a random colour between
                // the dye colour and white.
                ParticleSystem[] pss = dragEfc.GetComponentsInChildren<ParticleSystem>();
                ParticleSystem.MinMaxGradient color = new ParticleSystem.MinMaxGradient();
                color.colorMin = itemData.color;
                color.colorMax = new Color32(255, 255, 255, 255);
                color.mode = ParticleSystemGradientMode.TwoColors;
                for (int i = 0; i < pss.Length; ++i)
                {
                    ParticleSystem.MainModule main = pss[i].main;
                    main.startColor = color;
                }
            }
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            targetObject = null;
            targetItem = null;
            stayTime = 0;
            base.TouchUp(touchEventData);
        }
    }
}
