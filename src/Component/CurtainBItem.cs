/*
 * Lets the player drag a curtain up and down. TouchDown records the touch height, and each
 * TouchMove shifts the model by the vertical distance moved since the last event. The height is
 * clamped between the local heights of the MinY and MaxY marker children, saved as modelY and
 * restored in Init.
 */
namespace Game.Component
{
    using Game.Const;
    using Game.Main.Model;
    using Game.XH;
    using SimpleJSON;
    using UnityEngine;

    public class CurtainBItem : BaseItem
    {
        private float curY;
        private float lastTouchY;
        private float maxY;
        private float minY;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            this.minY = base.transform.Find("MinY").localPosition.y;
            this.maxY = base.transform.Find("MaxY").localPosition.y;
            Transform mask = base.transform.Find("Mask");
            mask.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP);
            this.curY = data.modelY;
            // A saved height of 0 is not applied, so in that case the model keeps its authored
            // position.
            if (this.curY != 0f)
            {
                this.SetCurY(this.curY);
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // Saved as text with three decimals in the invariant culture, so the decimal separator
            // is always a point.
            obj[AttributeName.MODEL_Y] = this.curY.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            this.lastTouchY = touchEventData.curPos.y;
        }

        public override void TouchMove(TouchEventData touchEventData)
        {
            // E.g. with the model at 1.0 and the touch moving from 2.0 to 2.5, the requested
            // height is 1.5, which SetCurY then limits to the minY–maxY range.
            this.SetCurY(this.model.localPosition.y + (touchEventData.curPos.y - this.lastTouchY));
            this.lastTouchY = touchEventData.curPos.y;
        }

        private void SetCurY(float y)
        {
            this.curY = y;
            if (this.curY < this.minY)
            {
                this.curY = this.minY;
            }
            else if (this.curY > this.maxY)
            {
                this.curY = this.maxY;
            }
            this.model.SetLocalY(this.curY);
        }
    }
}
