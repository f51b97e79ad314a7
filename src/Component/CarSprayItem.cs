/*
 * Makes a spray can that repaints car colour parts while it is held over them. Each LateUpdate
 * during a drag box-casts over the nozzle area on the component layer and sorts the hits by z. It
 * locks onto the first car colour part it finds and remembers that part's starting colour. Over
 * three seconds it blends the part toward the can's colour through CarItem.ChangeColor. Moving to
 * another part restarts the blend from that part's own colour, and TouchUp drops the target. The
 * drag particles are tinted between the spray colour and white.
 */
using DG.Tweening;
using Game.Const;
using Game.Main.Model;
using UnityEngine;
namespace Game.Component
{
    public class CarSprayItem : BaseItem
    {
        /// <summary>
        /// Collider of the part being painted; comparing it each frame tells whether the nozzle
        /// moved to a different part.
        /// </summary>
        private Collider2D targetObject;
        private BaseItem targetItem;
        /// <summary>
        /// Colour the part had when targeting began. Every blend step starts from this colour, not
        /// from the last written colour.
        /// </summary>
        private Color32 originalColor;
        private Color32 newColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Seconds spent on the current part; the blend is complete at 3.
        /// </summary>
        private float stayTime;

        public CarSprayItem()
            : base()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (isDrag)
            {
                // Casts a 3 by 0.8 box centred 1.5 left and 1.17 above the can, with zero
                // direction, so only parts under the nozzle area at that moment are hit. Only the
                // ITEM_COMPONENT layer is tested.
                RaycastHit2D[] hits = Physics2D.BoxCastAll(transform.position + new Vector3(-1.5f, 1.17f), new Vector2(3f, 0.8f), 0, Vector2.zero, 15f, 1 << LayerConst.ITEM_COMPONENT);
                // Bubble sort by world z, smallest first, so the loop below checks the part with
                // the lowest z first.
                if (hits.Length > 1)
                {
                    for (int i = 0; i < hits.Length - 1; i++)
                    {
                        for (int j = hits.Length - 1; j > i; j--)
                        {
                            if (hits[j - 1].collider.transform.position.z > hits[j].collider.transform.position.z)
                            {
                                var temp = hits[j];
                                hits[j] = hits[j - 1];
                                hits[j - 1] = temp;
                            }
                        }
                    }
                }
                bool touchCar = false;        
                for (int i = 0; i < hits.Length; i++)
                {
                    RaycastHit2D hit = hits[i];
                    if (hit.collider != null)
                    {
                        ItemComponentTrigger trigger = hit.collider.GetComponent<ItemComponentTrigger>();
                        // Tyre triggers and triggers on non-car owners are skipped; only colour
                        // parts of CAR items are painted.
                        if (trigger.type == ItemComponentTrigger.Type.CarColor
                            && trigger.owner.itemData.scriptType == ItemScriptTypeConst.CAR)
                        {
                            // A new part resets the timer and captures its current colour, so
                            // painting it starts fresh even if another part was partly blended.
                            if (targetObject == null || targetObject != hit.collider)
                            {
                                targetObject = hit.collider;
                                targetItem = trigger.owner;
                                originalColor = ((CarItem)targetItem).GetColor(hit.collider.transform);
                                stayTime = 0;
                            }
                            touchCar = true;
                            break;
                        }
                    }
                }
                // Nozzle is off every car part, so painting stops and the next contact starts a
                // new three-second blend.
                if (targetObject != null && touchCar == false)
                {
                    targetObject = null;
                    targetItem = null;
                    stayTime = 0;
                }
            }

            // The last step can push stayTime just past 3, for example 2.99 plus 0.02 gives 3.01.
            // Lerp clamps t at 1, so that step writes exactly the spray colour and later frames
            // stop changing it.
            if (targetItem != null && stayTime <= 3)
            {
                stayTime += Time.deltaTime;
                // Example at 1.5 seconds: red 255 blending to 0 gives Lerp 127.5, and the byte
                // cast truncates it to 127.
                newColor.r = (byte)Mathf.Lerp(originalColor.r, itemData.color.r, stayTime / 3);
                newColor.g = (byte)Mathf.Lerp(originalColor.g, itemData.color.g, stayTime / 3);
                newColor.b = (byte)Mathf.Lerp(originalColor.b, itemData.color.b, stayTime / 3);
                ((CarItem)targetItem).ChangeColor(targetObject.transform, newColor);
            }
        }

        protected override void PlayDragEffect()
        {
            base.PlayDragEffect();
            if (dragEfc != null)
            {
                // Each particle system's start colour is set to pick randomly between the spray
                // colour and opaque white, so the mist shows the current paint.
                ParticleSystem[] efcs = dragEfc.GetComponentsInChildren<ParticleSystem>();
                ParticleSystem.MinMaxGradient startColor = new ParticleSystem.MinMaxGradient();
                startColor.colorMin = itemData.color;
                startColor.colorMax = new Color(1, 1, 1, 1);
                startColor.mode = ParticleSystemGradientMode.TwoColors;
                for (int i = 0; i < efcs.Length; i++)
                {
                    ParticleSystem.MainModule main = efcs[i].main;
                    main.startColor = startColor;
                }
            }
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            // Clearing the target before the base release handling stops the blend in the next
            // LateUpdate once the can is let go.
            targetObject = null;
            targetItem = null;
            stayTime = 0;

            base.TouchUp(touchEventData);
            
        }
    }
}
