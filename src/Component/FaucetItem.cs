/*
 * Faucet built on the water-dispenser item that opens and closes on a quick tap. SetState switches
 * the water outlet, the Water child and the looping water sound, and snaps the handle to its end
 * angle. QuicklyTouch also sets Anim, so LateUpdate then swings the handle from the old angle to
 * the new one over half a second, overriding that snap. Touches are ignored until the swing
 * finishes, and PackData saves the open or closed state.
 */
using SimpleJSON;
using UnityEngine;
using Game.Const;
using Game.XH;

namespace Game.Component
{
    /// <summary>
    /// 水龙头
    /// </summary>
    public class FaucetItem : WaterDispenserItem 
    {
        public enum State
        {
            //关闭
            Close,
            //打开
            Open,
        }

        public enum Anim
        {
            //静止
            Static,
            //打开
            Open,
            //关闭
            Close,
        }

        public State state;
        public Anim anim;
        private float animTimer;//动画计时
        /// <summary>
        /// Start and end angles of the current swing, set by QuicklyTouch before it calls SetState.
        /// </summary>
        private float curVal;//当前角度
        private float targetVal;//目标角度

        private const float CLOSE_ANGLE = 0;//关闭角度
        private const float OPEN_ANGLE = -90;//打开角度
        private Transform faucet;
        public FaucetItem() : base()
        {

        }

        public override void Init(Game.Main.Model.ItemArchiveData data)
        {
            base.Init(data);
            faucet = model.Find("Faucet");
            faucet.SetLocalZ(-ZAxisConst.ITEM_INSIDE_GAP); 
            Transform water = model.Find("Water");
            water.SetLocalZ(ZAxisConst.ITEM_INSIDE_GAP);

            // The outlet starts hidden because SetState returns early for a saved Close state,
            // state already defaulting to Close.
            waterOutlet.gameObject.SetActive(false);
            SetState((State)data.state);
        }

        protected override void LateUpdate()
        {
            if (anim == Anim.Static) 
            {
                return;
            }
            // The doubled rate makes the swing last 0.5 s; Lerp clamps at 1, so the last frame
            // lands exactly on targetVal.
            animTimer += Time.deltaTime * 2;
            faucet.eulerAngles = new Vector3(0, 0, Mathf.Lerp(curVal, targetVal, animTimer));
            if (animTimer >= 1) 
            {
                anim = Anim.Static;
            }
        }

        private void SetState(State val)
        {
            if (state == val)
            {
                return;
            }
            state = val;
            if (state == State.Open)
            {
                waterOutlet.gameObject.SetActive(true);
                Game.XH.XHTransform.SetObjectActive(model.Find("Water"), true);
                //旋转开
                faucet.eulerAngles = new Vector3(0, 0, OPEN_ANGLE);
                Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlayAudio("sound_water_2", true, GetAudioPlayer(true));
            }
            else
            {
                waterOutlet.gameObject.SetActive(false);
                Game.XH.XHTransform.SetObjectActive(model.Find("Water"), false);
                //旋转关
                faucet.eulerAngles = new Vector3(0, 0, CLOSE_ANGLE);
                RemoveAudioPlayer();
            }
        }

        public override void QuicklyTouch(Game.Main.Model.TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            // A tap mid-swing is dropped so curVal and targetVal aren't reset halfway through.
            if (anim != Anim.Static) 
            {
                return;
            }
            animTimer = 0;
            if (state == State.Close)
            {
                anim = Anim.Open;
                curVal = CLOSE_ANGLE;
                targetVal = OPEN_ANGLE;
                SetState(State.Open);
            }
            else if(state == State.Open)
            {
                anim = Anim.Close;
                curVal = OPEN_ANGLE;
                targetVal = CLOSE_ANGLE;
                SetState(State.Close);
            }
        }

        /// <summary>
        /// 打包数据
        /// </summary>
        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.STATE] = (int)state;//状态
        }
    }
}
