/*
 * Simulates a cup whose liquid level rises under a water outlet and falls when held to a mouth. A
 * trigger-enter event picks the direction and stores the touched trigger as targetItem. It also
 * registers the cup with a water dispenser or opens a character's mouth. LateUpdate then changes
 * the level by half a unit per second until the cup is full or empty. RecoverNormal undoes those
 * side effects and runs on trigger exit, on touch release and when the level hits a limit.
 */
namespace Game.Component
{
    using Game.Const;
    using Game.Core;
    using Game.Main.Model;
    using Game.Manager;
    using SimpleJSON;
    using System;
    using UnityEngine;

    public class CupItem : BaseItem
    {
        /// <summary>
        /// Liquid level from 0 (empty) to 1 (full); it is passed to the WaterFill material as
        /// _Fill.
        /// </summary>
        private float fillAmount;
        private SpriteRenderer waterSprite;
        private State state = State.Static;
        /// <summary>
        /// The trigger the cup is currently filling from or drinking into; its owner receives the
        /// dispenser registration or mouth change that RecoverNormal later reverses.
        /// </summary>
        private ItemComponentTrigger targetItem;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            this.waterSprite = this.model.Find("WaterFill").GetComponent<SpriteRenderer>();
            // The sprite may occupy only part of its texture, so its vertical extent is passed as
            // fractions of the texture height; e.g. height 512 with yMin 128 and yMax 384 gives
            // _StartY 0.25 and _TotalY 0.5.
            float height = this.waterSprite.sprite.texture.height;
            Rect textureRect = this.waterSprite.sprite.textureRect;
            float startY = textureRect.yMin / height;
            float totalY = (textureRect.yMax / height) - startY;
            this.waterSprite.material.SetFloat("_StartY", startY);
            this.waterSprite.material.SetFloat("_TotalY", totalY);
            this.waterSprite.color = data.bodyColor;
            // modelY holds the saved fill amount for this item, not a position.
            this.SetFillAmount(data.modelY);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (this.state != State.Static)
            {
                if (this.state == State.AddFill)
                {
                    // A step of deltaTime / 2 takes an empty cup to full, or a full cup to empty,
                    // in two seconds.
                    this.AddFill(Time.deltaTime / 2f);
                    if (this.fillAmount >= 1f)
                    {
                        this.RecoverNormal();
                        this.RemoveAudioPlayer();
                    }
                }
                else if (this.state == State.MinusFill)
                {
                    this.MinusFill(Time.deltaTime / 2f);
                    if (this.fillAmount <= 0f)
                    {
                        this.RecoverNormal();
                        this.RemoveAudioPlayer();
                    }
                }
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.MODEL_Y] = this.fillAmount;
            // The color is saved as byte channels from 0 to 255; alpha is not stored.
            obj[AttributeName.BODY_COLOR_R] = (int) ((Color32) this.waterSprite.color).r;
            obj[AttributeName.BODY_COLOR_G] = (int) ((Color32) this.waterSprite.color).g;
            obj[AttributeName.BODY_COLOR_B] = (int) ((Color32) this.waterSprite.color).b;
        }

        private void SetFillAmount(float val)
        {
            this.fillAmount = val;
            this.waterSprite.material.SetFloat("_Fill", this.fillAmount);
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            // Letting go of the cup stops filling or drinking at once.
            this.RecoverNormal();
        }

        protected override void OnItemCompTriggerEnter(ColliderData collData)
        {
            base.OnItemCompTriggerEnter(collData);
            if (collData.trigger.type == ItemComponentTrigger.Type.WaterOutlet)
            {
                // A full cup ignores the outlet. Otherwise the cup takes the outlet owner's body
                // color, replacing its current liquid color, and moves its dispenser registration
                // from the old target to the new one.
                if (this.fillAmount < 1f)
                {
                    this.waterSprite.color = collData.trigger.owner.itemData.bodyColor;
                    this.state = State.AddFill;
                    if ((this.targetItem != null) && (this.targetItem.owner.itemData.scriptType == ItemScriptTypeConst.WATER_DISPENSER))
                    {
                        ((WaterDispenserItem) this.targetItem.owner).RemoveTargetItem(this);
                    }
                    this.targetItem = collData.trigger;
                    if ((this.targetItem != null) && (this.targetItem.owner.itemData.scriptType == ItemScriptTypeConst.WATER_DISPENSER))
                    {
                        ((WaterDispenserItem) this.targetItem.owner).AddTargetItem(this);
                    }
                    Singleton<AudioManager>.Instance.PlayAudio("sound_fruit_machine", true, base.GetAudioPlayer(true));
                }
            }
            else if ((collData.trigger.type == ItemComponentTrigger.Type.Mouth) && (this.fillAmount > 0f))
            {
                // Drinking starts only when some liquid is left; the cup tilts to 30 degrees and,
                // for a character, the mouth is opened.
                this.state = State.MinusFill;
                if ((this.targetItem != null) && (this.targetItem.owner.itemData.scriptType == ItemScriptTypeConst.WATER_DISPENSER))
                {
                    ((WaterDispenserItem) this.targetItem.owner).RemoveTargetItem(this);
                }
                this.targetItem = collData.trigger;
                if (this.targetItem.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    ((CharacterItem) this.targetItem.owner).SetMouthState(Character.Face.MouthState.Open);
                }
                base.RotateToAngle(30f);
                Singleton<AudioManager>.Instance.PlayAudio("sound_drinking", true, base.GetAudioPlayer(true));
            }
        }

        protected override void OnItemCompTriggerExit(ColliderData collData)
        {
            base.OnItemCompTriggerExit(collData);
            // Leaving any trigger other than the current target does not interrupt the fill or
            // drink.
            if (collData.trigger == this.targetItem)
            {
                this.RecoverNormal();
            }
        }

        private void RecoverNormal()
        {
            this.state = State.Static;
            // With no target there are no side effects to undo, so only the state is reset.
            if (this.targetItem != null)
            {
                if (this.targetItem.owner.itemData.scriptType == ItemScriptTypeConst.WATER_DISPENSER)
                {
                    ((WaterDispenserItem) this.targetItem.owner).RemoveTargetItem(this);
                }
                else if (this.targetItem.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
                {
                    ((CharacterItem) this.targetItem.owner).SetMouthState(Character.Face.MouthState.Normal);
                    // The cup is turned back upright only when the target was a character's mouth.
                    base.RotateToAngle(0f);
                }
                this.targetItem = null;
                this.RemoveAudioPlayer();
            }
        }

        private Color32 MixColor(Color32 color1, Color32 color2)
        {
            // Averages each channel of the two colors and forces full opacity; e.g. (255, 0, 0)
            // and (0, 0, 255) give (127, 0, 127, 255).
            return new Color32((byte) ((color1.r + color2.r) / 2), (byte) ((color1.g + color2.g) / 2), (byte) ((color1.b + color2.b) / 2), 0xff);
        }

        public void AddFill(float val)
        {
            // Clamps at 1 and does nothing on a cup that is already full; MinusFill below mirrors
            // this at 0.
            if (this.fillAmount < 1f)
            {
                this.fillAmount += val;
                if (this.fillAmount >= 1f)
                {
                    this.fillAmount = 1f;
                }
                this.SetFillAmount(this.fillAmount);
            }
        }

        public void MinusFill(float val)
        {
            if (this.fillAmount > 0f)
            {
                this.fillAmount -= val;
                if (this.fillAmount <= 0f)
                {
                    this.fillAmount = 0f;
                }
                this.SetFillAmount(this.fillAmount);
            }
        }

        public enum State
        {
            Static,
            AddFill,
            MinusFill
        }
    }
}
