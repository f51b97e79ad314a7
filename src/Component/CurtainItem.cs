/*
 * Switches a window curtain between the designs stored as children of its Curtain node. Init shows
 * the saved design directly. ChangeNextCurtain, allowed only while CanChangeCurtain is true, loads
 * the next design onto the Curtain overlay. LateUpdate then slides the overlay down over four
 * seconds, copies the design onto the main model and lifts the overlay back up. The chosen index
 * is saved as the item's state.
 */
namespace Game.Component
{
    using Game.Const;
    using Game.Main.Model;
    using Game.XH;
    using SimpleJSON;
    using UnityEngine;

    public class CurtainItem : BaseItem
    {
        private float animTimer;
        private int curIndex;
        /// <summary>
        /// Number of designs, taken from the Curtain node's child count; indexes wrap to 0 past the
        /// last design.
        /// </summary>
        private int curtainAmount;
        private Anim anim;
        private float DOWN_POSITION;
        private Transform curtain;
        /// <summary>
        /// Start height of the sliding overlay; DOWN_POSITION is not assigned here, so the overlay
        /// slides from 8.7 down to 0.
        /// </summary>
        private float UP_POSITION = 8.7f;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            this.curtain = this.model.Find("Curtain");
            this.curtainAmount = this.curtain.childCount;
            this.curtain.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            this.SetCurtain(data.state);
        }

        public void ChangeNextCurtain()
        {
            if (this.anim == Anim.Static)
            {
                // curIndex advances before the slide finishes, so a save taken mid-slide already
                // stores the new design.
                this.curIndex++;
                if (this.curIndex >= this.curtainAmount)
                {
                    this.curIndex = 0;
                }
                this.curtain.GetComponent<SpriteRenderer>().sprite = this.curtain.GetChild(this.curIndex).GetComponent<SpriteRenderer>().sprite;
                this.animTimer = 0f;
                this.anim = Anim.Down;
            }
        }

        protected override void LateUpdate()
        {
            if (this.anim != Anim.Static)
            {
                if (this.anim == Anim.Down)
                {
                    // Dividing by 4 makes the slide take four seconds; e.g. after 2 s the overlay
                    // is at 4.35.
                    this.animTimer += Time.deltaTime / 4f;
                    this.curtain.SetLocalY(Mathf.Lerp(this.UP_POSITION, this.DOWN_POSITION, this.animTimer));
                    if (this.animTimer >= 1f)
                    {
                        this.anim = Anim.Static;
                        // The main model switches to the new design only after the overlay has
                        // reached the bottom; the overlay is then reset to the top.
                        this.model.GetComponent<SpriteRenderer>().sprite = this.curtain.GetComponent<SpriteRenderer>().sprite;
                        this.curtain.SetLocalY(this.UP_POSITION);
                    }
                }
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // Index 0 is not written, which matches Init leaving the authored sprite in place for
            // index 0.
            if (this.curIndex != 0)
            {
                obj[AttributeName.STATE] = this.curIndex;
            }
        }

        private void SetCurtain(int index)
        {
            // curIndex starts at 0, so a saved index of 0 leaves the model's authored sprite
            // untouched; an index at or beyond the design count falls back to design 0.
            if (this.curIndex != index)
            {
                this.curIndex = index;
                if (this.curIndex >= this.curtainAmount)
                {
                    this.curIndex = 0;
                }
                this.model.GetComponent<SpriteRenderer>().sprite = this.curtain.GetChild(this.curIndex).GetComponent<SpriteRenderer>().sprite;
            }
        }

        public bool CanChangeCurtain()
        {
            return (this.anim == Anim.Static);
        }

        public enum Anim
        {
            Down = 1,
            Static = 0
        }
    }
}
