/*
 * A quick tap plays the wind-bell sound and the model's FrameAnimation, but only when that
 * animation exists and is not already playing, so taps during a ring add nothing.
 */
using BasicScript.Component;
using Game.Main.Model;

namespace Game.Component
{
    public class WindBellItem : BaseItem
    {
        private FrameAnimation frameAnim;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            frameAnim = model.GetComponent<FrameAnimation>();
        }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (frameAnim != null && !frameAnim.isPlaying)
            {
                Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlayAudio("sound_wind_bell", false, GetAudioPlayer(true));
                frameAnim.Play();
            }
        }
    }
}
