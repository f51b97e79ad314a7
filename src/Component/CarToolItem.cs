/*
 * Rocks a "Tool" child back and forth by up to 15 degrees either way while the item is dragged,
 * and sets it straight again when it is released. TouchDown starts the swing from zero moving
 * upward. LateUpdate bounces a counter between -1 and 1 at four units per second, so one full
 * sweep takes half a second.
 */
using UnityEngine;
using DG.Tweening;
using Game.Main.Model;

namespace Game.Component
{
    public class CarToolItem : BaseItem
    {
        private Transform tool;
        private float counter;
        /// <summary>
        /// Direction of the swing: true raises counter toward 1, false lowers it toward -1.
        /// </summary>
        private bool isAdd;

        public CarToolItem()
            : base()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            tool = model.Find("Tool");
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (isDrag)
            {
                if(isAdd)
                {
                    counter += Time.deltaTime * 4;
                    if(counter >= 1)
                    {
                        // Clamping to the limit before reversing keeps the angle within plus or
                        // minus 15 degrees even after a long frame.
                        counter = 1;
                        isAdd = false;
                    }
                }
                else
                {
                    counter -= Time.deltaTime * 4;
                    if(counter <= -1)
                    {
                        counter = -1;
                        isAdd = true;
                    }
                }
                tool.localEulerAngles = new Vector3(0, 0, 15 * counter);
            }
        }

        public override void TouchDown(TouchEventData touchEventData)
        {
            base.TouchDown(touchEventData);
            counter = 0;
            isAdd = true;
        }

        public override void TouchUp(TouchEventData touchEventData)
        {
            base.TouchUp(touchEventData);
            tool.localEulerAngles = new Vector3(0, 0, 0);
        }
    }
}
