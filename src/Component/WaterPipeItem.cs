/*
 * Lets the player drag the item's inner model around a fixed rectangle of local coordinates, and
 * saves the model's offset with the item. While the model is held, a water sound and a drag effect
 * play. Init puts back an offset read from the archive, and TouchDown records where the finger
 * started and starts the sound and effect. Each TouchMove shifts the model by how far the finger
 * moved since the last event, then clamps it. TouchUp stops the sound and effect, and PackData
 * writes the model's current x and y for the next Init.
 */
using BasicScript.Component;
using Game.Main.Model;
using SimpleJSON;
using UnityEngine;

namespace Game.Component
{
    public class WaterPipeItem : BaseItem
    {
        /// <summary>
        /// Touch position from the last TouchDown or TouchMove. Each move uses only the difference
        /// from it, so the model follows relative finger motion instead of jumping under the
        /// finger.
        /// </summary>
        private Vector2 lastTouchPoint;

        /// <summary>
        /// Clamp bounds for the model's local position: x stays within -2.4 to 0.6 and y within 7.5
        /// to 9.
        /// </summary>
        private float minX = -2.4f;

        private float maxX = 0.6f;

        private float minY = 7.5f;

        private float maxY = 9f;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            // A saved (0, 0) is read as "no saved offset" and leaves the model's position
            // untouched. A dragged model can never sit at (0, 0), because its y is clamped to at
            // least 7.5.
            if (data.modelX != 0f || data.modelY != 0f)
            {
                // z is kept from the current position, so only the 2D offset comes from the
                // archive.
                model.localPosition = new Vector3(data.modelX, data.modelY, model.localPosition.z);
            }
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            // Resetting the reference point here keeps a new drag from inheriting the finger
            // position where the previous drag ended.
            lastTouchPoint = touchEventData.curPos;
            Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlayAudio("sound_car_water", true, GetAudioPlayer(true));
            PlayDragEffect();
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            RemoveAudioPlayer();
            StopDragEffect();
        }

        public override void TouchMove(TouchEventData touchEventData)
        {
            // Example: model x 0.2, last touch x 1.0, current touch x 1.8 gives 0.2 + 0.8 = 1.0,
            // which is above maxX and becomes 0.6 below.
            float newX = model.localPosition.x + (touchEventData.curPos.x - lastTouchPoint.x);
            float newY = model.localPosition.y + (touchEventData.curPos.y - lastTouchPoint.y);
            if (newX < minX)
            {
                newX = minX;
            }
            else if (newX > maxX)
            {
                newX = maxX;
            }

            if (newY < minY)
            {
                newY = minY;
            }
            else if (newY > maxY)
            {
                newY = maxY;
            }

            model.localPosition = new Vector3(newX, newY, model.localPosition.z);
            // Stored even when the position was clamped, so finger travel past a bound is dropped.
            // Reversing direction moves the model back at once instead of first retracing the
            // overshoot.
            lastTouchPoint = touchEventData.curPos;
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // "F3" gives three decimals, and the invariant culture keeps a dot as the decimal
            // separator on any device locale; for example, 0.6 is written as "0.600".
            obj[Game.Const.AttributeName.MODEL_X] = model.localPosition.x.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
            obj[Game.Const.AttributeName.MODEL_Y] = model.localPosition.y.ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
