/*
 * Fan item that toggles between stopped and spinning on a quick tap. LateUpdate ramps the blade
 * speed up to MAX_SPEED while rotating and down to zero after stopping, turning the Fan child by
 * the accumulated angle, and SetState starts or removes the looping fan sound. Init restores the
 * saved state and blade angle, and PackData writes them back.
 */
using SimpleJSON;
using UnityEngine;
using Game.Const;

namespace Game.Component
{
    /// <summary>
    /// 风扇
    /// </summary>
    public class FanItem : BaseItem
    {
        public enum State
        {
            Static,
            Rotate,
        }
        private State state;
        /// <summary>
        /// Degrees per second; ACCELERATION of 180 per second squared reaches 360 from rest in 2
        /// seconds and brakes back to 0 in another 2.
        /// </summary>
        private float MAX_SPEED = 360f;//最大速度
        private float ACCELERATION = 360f / 2;//加速度
        /// <summary>
        /// Accumulated rotation; it only ever decreases, so the blade always turns in the negative
        /// z direction.
        /// </summary>
        private float angle;//风扇角度
        private float speed;//风扇速度
        private Transform fan;
        public FanItem() : base()
        {

        }

        public override void Init(Game.Main.Model.ItemArchiveData data)
        {
            base.Init(data);
            fan = model.Find("Fan");
            // SetState returns early when the value equals the current state, so a saved Static
            // state does nothing here.
            SetState((State)data.state);

            //记录风扇角度
            angle = data.intParam1;
            // An angle of 0 leaves the blade's prefab rotation as it is.
            if (angle != 0)
            {
                fan.eulerAngles = new Vector3(0, 0, angle);
            }
        }

        // 更新
        protected override void LateUpdate()
        {
            if (state == State.Static)
            {
                // After switching off, the blade coasts while speed decays, then stops updating
                // once speed reaches 0.
                if (speed > 0) 
                {
                    speed -= Time.deltaTime * ACCELERATION;
                    if (speed <= 0)
                    {
                        speed = 0;
                    }
                    angle -= speed * Time.deltaTime;
                    fan.eulerAngles = new Vector3(0, 0, angle);
                }
            }
            else if (state == State.Rotate)
            {
                //旋转
                if (speed < MAX_SPEED)
                {
                    speed += Time.deltaTime * ACCELERATION;
                    if (speed >= MAX_SPEED) 
                    {
                        speed = MAX_SPEED;
                    }
                }
                angle -= speed * Time.deltaTime;
                fan.eulerAngles = new Vector3(0, 0, angle);
            }
        }

        public override void QuicklyTouch(Game.Main.Model.TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (state == State.Static)
            {
                SetState(State.Rotate);
            }
            else
            {
                SetState(State.Static);
            }
        }

        private void SetState(State val)
        {
            // Skipping same-state calls keeps the audio player from being restarted or removed
            // twice.
            if (state == val)
            {
                return;
            }
            state = val;
            if (state != State.Rotate)
            {
                //移除播放器
                RemoveAudioPlayer();
            }
            else
            {
                //创建播放器
                Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlayAudio("sound_fan", true, GetAudioPlayer(true));
            }
        }

        /// <summary>
        /// 打包数据
        /// </summary>
        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            // State is only written while spinning; ANGLE comes from the transform, so it is in
            // the 0..360 range rather than the raw accumulated angle.
            if (state != State.Static)
            {
                obj[AttributeName.STATE] = (int)state;//状态
            }
            obj[AttributeName.ANGLE] = (int)fan.eulerAngles.z;//风扇角度
        }
    }
}
