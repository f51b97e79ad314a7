/*
 * Changes a character's mouth while the lipstick is dragged over that character's mouth trigger.
 * Entering a Mouth trigger owned by a character stores the trigger and the character and starts
 * the drag effect and sound. LateUpdate then checks every 0.5 s of dragging and applies the mouth
 * id from scriptParams. Leaving that same trigger clears the target and stops the sound and
 * effect, and releasing the touch also clears the target.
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
    public class LipstickItem : BaseItem
    {
        private CharacterItem targetItem;

        private ItemComponentTrigger targetTrigger;

        private float stayTimer;

        public LipstickItem()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (isDrag && targetItem != null)
            {
                stayTimer += Time.deltaTime;

                // The timer restarts after each check, so a mouth id that fails to parse or
                // already matches is tried again every 0.5 s.
                if (stayTimer >= 0.5f)
                {
                    int mouthId = 0;
                    if (int.TryParse(itemData.scriptParams, out mouthId) && targetItem.GetMouthId() != mouthId)
                    {
                        targetItem.ChangeMouth(mouthId);
                        Singleton<AudioManager>.Instance.PlaySound("sound_blink", 0);
                        // The blink effect is placed 1.8 units above the character's origin and
                        // slightly in front of it.
                        Singleton<EffectManager>.Instance.ShowEffect(PathConst.EFFECT + "efc_blink_1",
                            targetItem.transform.position + new Vector3(0, 1.8f, -0.001f), 3);
                    }
                    stayTimer = 0;
                }
            }
        }

        protected override void OnItemCompTriggerEnter(ColliderData collData)
        {
            base.OnItemCompTriggerEnter(collData);
            if (collData.trigger.type == ItemComponentTrigger.Type.Mouth)
            {
                // The script type check is what allows the cast of the owner to CharacterItem
                // below.
                if (collData.trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    targetTrigger = collData.trigger;
                    targetItem = (CharacterItem)collData.trigger.owner;
                    stayTimer = 0;

                    PlayDragEffect();
                    PlayDragSound();
                }
            }
        }

        protected override void OnItemCompTriggerExit(ColliderData collData)
        {
            base.OnItemCompTriggerExit(collData);
            // Exits from other triggers are ignored, so passing over a second mouth does not drop
            // the current target.
            if (collData.trigger == targetTrigger)
            {
                ResetTarget();

                StopDragSound();
                StopDragEffect();
            }
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            ResetTarget();
        }

        private void ResetTarget()
        {
            if (targetItem != null)
            {
                targetTrigger = null;
                targetItem = null;
            }
        }

    }
}
