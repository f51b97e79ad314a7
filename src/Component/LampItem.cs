/*
 * Toggles a lamp's light between open and closed on each quick touch and keeps the saved state.
 * Init picks the light transform, offsets its depth and applies the state from the archive data.
 * SetState shows or hides the light and fires a "game.open_close_lamp" event with the item's
 * archive index and whether the light is on. PackData writes the state back as an int.
 */
using Game.Core;
using Game.Main.Model;
using SimpleJSON;
using UnityEngine;
using Game.Manager;
using static Game.Component.LampItem;
using Game.XH;
using Game.Main.Controller;
using static Game.Component.BaseItem;
using Game.Const;

namespace Game.Component
{
    public class LampItem : BaseItem
    {
        public enum State
        {
            Close,
            Open,
        }
        public State state;

        private Transform lightTrans;

        public LampItem()
        {
        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);

            lightTrans = model.Find("LightFront");
            // A front light sits just in front of the model and a back light just behind it, by
            // the same gap with opposite signs.
            if (lightTrans == null)
            {
                lightTrans = model.Find("LightBack");
                XHTransform.SetLocalZ(lightTrans, ZAxisConst.ITEM_INSIDE_GAP);
            }
            else
            {
                XHTransform.SetLocalZ(lightTrans, -ZAxisConst.ITEM_INSIDE_GAP);
            }

            SetState((State)data.state);
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (state == State.Close)
            {
                SetState(State.Open);
            }
            else
            {
                SetState(State.Close);
            }
            Singleton<AudioManager>.Instance.PlaySound("sound_lamp_open_close", 0);
        }

        public void SetState(State val)
        {
            state = val;

            // With no light transform the state is still recorded, so it is saved, but nothing is
            // shown and no event fires.
            if (lightTrans == null)
                return;

            if (state == State.Close)
            {
                lightTrans.gameObject.SetActive(false);
                GlobalEventSystem.Fire(new BaseEvent("game.open_close_lamp", new object[] { archiveData.index, false }));
            }
            else
            {
                lightTrans.gameObject.SetActive(true);
                // The open event also carries scriptParams parsed as a float with the invariant
                // culture, so "0.5" reads as 0.5 under any locale.
                GlobalEventSystem.Fire(new BaseEvent("game.open_close_lamp", new object[] { archiveData.index, true, float.Parse(itemData.scriptParams, System.Globalization.CultureInfo.InvariantCulture) }));
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.STATE] = (int)state;
        }
    }
}
