/*
 * Shows or hides one child of the model, the one named by the item's script parameters. Each quick
 * tap flips between the two, and the current choice is archived.
 */
using SimpleJSON;
using UnityEngine;
using Game.Main.Model;
using Game.XH;
using Game.Const;

namespace Game.Component
{
    public class ClickShowItem : BaseItem
    {
        public enum State
        {
            Hide, Show
        }

        protected State state;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            SetState((State)data.state);
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (state == State.Show)
            {
                SetState(State.Hide);
            }
            else
            {
                SetState(State.Show);
            }
        }

        public virtual void SetState(State val)
        {
            // The field starts at Hide, so loading Hide returns here without calling
            // SetObjectActive, and the child keeps whatever active state it already has.
            if (state == val) return;
            state = val;
            if (state == State.Hide)
            {
                XHTransform.SetObjectActive(model.Find(itemData.scriptParams), false);
            }
            else
            {
                XHTransform.SetObjectActive(model.Find(itemData.scriptParams), true);
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.STATE] = (int)state;
        }
    }
}
