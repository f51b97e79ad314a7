/*
 * Stores whether a box is open or closed and turns its colliders to match. When closed, its
 * platform and child colliders are off. Any item attached while it is closed has all its colliders
 * disabled as well. CatMachineItem opens and closes it, and the state is saved as an integer.
 */
using Game.Main.Model;
using UnityEngine;
using Game.Const;

namespace Game.Component
{
    public class CatMachineBoxItem : BaseItem
    {
        public State state;

        public CatMachineBoxItem()
            : base()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            SetState((State)data.state);
        }

        /// <summary>
        /// Colliders follow the state directly; calling this with the current value still reapplies
        /// them.
        /// </summary>
        public void SetState(State val)
        {
            state = val;
            if (state == State.Close)
            {
                SetPlatformColliderEnable(false);
                SetChildsColliderEnabled(false);
            }
            else
            {
                SetPlatformColliderEnable(true);
                SetChildsColliderEnabled(true);
            }
        }

        public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
        {
            if(state == State.Close)
            {
                item.SetAllCollidersEnabled(false);
            }

            return base.AttachItem(item, depthType, attachType, updatePosition);
        }

        public override void PackData(SimpleJSON.JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.STATE] = (int)state;
        }

        /// <summary>
        /// Close is 0 and Open is 1, which are the integers written by PackData and read back in
        /// Init.
        /// </summary>
        public enum State
        {
            Close,
            Open

        }
    }
}
