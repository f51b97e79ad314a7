/*
 * Toggles an item between the two ends of a frame animation on each quick tap. It plays forward
 * from A to B and in reverse from B to A, ignores taps while the animation runs, and archives
 * which end it rests on.
 */
using SimpleJSON;
using UnityEngine;
using Game.Main.Model;
using BasicScript.Component;
using Game.Const;

namespace Game.Component
{
    public class ClickAnimChangerItem : BaseItem
    {
        public enum State
        {
            A,
            B
        }

        FrameAnimation frameAnim;
        State state;

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
            frameAnim = model.GetComponent<FrameAnimation>();
            // Archived state 1 restores B by jumping to the last frame; any other value keeps the
            // default A.
            if (data.state == 1)
            {
                state = State.B;
                frameAnim.GotoLastFrame();
            }
        }

        /// <summary>
        /// Left empty so the base click sound plays in QuicklyTouch only when a toggle actually
        /// starts.
        /// </summary>
        public override void PlayQuicklyClickSound() { }

        public override void QuicklyTouch(TouchEventData touchEventData)
        {
            base.QuicklyTouch(touchEventData);
            if (frameAnim != null && frameAnim.isPlaying == false)
            {
                base.PlayQuicklyClickSound();
                if (state == State.A)
                {
                    state = State.B;
                    frameAnim.Play();
                }
                else
                {
                    state = State.A;
                    frameAnim.PlayReversed();
                }
            }
        }

        public override void PackData(JSONObject obj)
        {
            base.PackData(obj);
            obj[AttributeName.STATE] = (int)state;
        }
    }
}
