/*
 * Runs a sliding door on a machine: a quick tap opens or closes it. The model slides along local x
 * between 0 and 1.42 over one second. The open or closed state is shared with the box item in the
 * scene, so the box's colliders follow the door. Taps during a slide are ignored, and the state is
 * saved for the next load.
 */
using UnityEngine;
using Game.Const;
using Game.Manager;
using Game.XH;
using Game.Main.Model;
using Game.Main.View;

namespace Game.Component
{
    public class CatMachineItem : BaseItem
    {
        private const float OPEN_POSITION = 1.42f;

        /// <summary>
        /// Logical door position, changed the moment a tap is accepted; anim tracks whether the
        /// visual slide is still running.
        /// </summary>
        public State state;

        public Anim anim;

        /// <summary>
        /// Seconds since the current slide began; used directly as the Lerp factor, so a slide
        /// lasts one second.
        /// </summary>
        private float animTimer;

        public CatMachineItem()
            : base()
        {

        }

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            state = (State)data.state;
            if (state == State.Open)
            {
                XHTransform.SetLocalX(model, OPEN_POSITION);
            }
        }

        protected override void LateUpdate()
        {
            if (anim == Anim.Static)
            {
                return;
            }

            animTimer += Time.deltaTime;
            if (anim == Anim.Open)
            {
                // Lerp clamps its factor, so a frame that pushes animTimer past 1 still lands
                // exactly on 1.42 or 0.
                XHTransform.SetLocalX(model, Mathf.Lerp(0, OPEN_POSITION, animTimer));
            }
            else
            {
                XHTransform.SetLocalX(model, Mathf.Lerp(OPEN_POSITION, 0, animTimer));
            }
            if (animTimer >= 1)
            {
                anim = Anim.Static;
            }
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (anim != Anim.Static)
            {
                return;
            }

            if (state == State.Close)
            {
                anim = Anim.Open;
                state = State.Open;
                AudioManager.Instance.PlaySound("sound_cat_door_move_open");
                // The box is found by script type; if the scene has none, only the door moves.
                CatMachineBoxItem catMachineBox = (CatMachineBoxItem)Scene.Instance.GetItemByScriptType(ItemScriptTypeConst.CAT_MACHINE_BOX);
                if (catMachineBox != null)
                {
                    catMachineBox.SetState(CatMachineBoxItem.State.Open);
                }
            }
            else
            {
                anim = Anim.Close;
                state = State.Close;
                AudioManager.Instance.PlaySound("sound_cat_door_move_close");
                CatMachineBoxItem catMachineBox = (CatMachineBoxItem)Scene.Instance.GetItemByScriptType(ItemScriptTypeConst.CAT_MACHINE_BOX);
                if (catMachineBox != null)
                {
                    catMachineBox.SetState(CatMachineBoxItem.State.Close);
                }
            }

            // Reset after choosing a direction, so the next LateUpdate starts the slide from its
            // beginning.
            animTimer = 0;
        }

        public override void PackData(SimpleJSON.JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.STATE] = (int)state;
        }

        public enum Anim
        {
            Static,
            Open,
            Close
        }

        public enum State
        {
            Close,
            Open

        }
    }
}
