/*
 * Gas stove built on the click-to-show item: when its state changes to Show it starts a looping
 * gas sound on its own audio player, and any other state removes that player.
 */
using SimpleJSON;
using UnityEngine;

namespace Game.Component
{
    /// <summary>
    /// 燃气灶
    /// </summary>
    public class GasStoveItem : ClickShowItem
    {
        public GasStoveItem() : base()
        {

        }

        public override void Init(Game.Main.Model.ItemArchiveData data)
        {
            base.Init(data);
        }

        public override void SetState(State val)
        {
            base.SetState(val);
            if (state == State.Show)
            {
                Game.Core.Singleton<Game.Manager.AudioManager>.Instance.PlayAudio("sound_gas_stove", true, GetAudioPlayer(true));
            }
            else
            {
                RemoveAudioPlayer();
            }
        }

    }
}
