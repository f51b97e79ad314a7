using Game.Const;
using Game.Main.Model;
using Game.Manager;
using Game.XH;
using SimpleJSON;

namespace Game.Component
{
	/// <summary>
	/// Car dryer. (scriptType 19) A tap opens it, and it blows with a looping sound until the next
	/// tap closes it (its sounds: DRYER_OPEN, CAR_DRYER, DRYER_CLOSE), as the fan runs; the
	/// Open and Close children show which. The state is saved under key 33.
	/// </summary>
	public class DryerItem : BaseItem
	{
		public enum State
		{
			Close,
			Open
		}

		private State state;

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			SetState((State)data.state);
		}

		public override void QuicklyTouch(TouchEventData touchEventData)
		{
			base.QuicklyTouch(touchEventData);
			if (state == State.Close)
			{
				AudioManager.Instance.PlaySound(AudioConst.DRYER_OPEN);
				SetState(State.Open);
			}
			else
			{
				AudioManager.Instance.PlaySound(AudioConst.DRYER_CLOSE);
				SetState(State.Close);
			}
		}

		private void SetState(State val)
		{
			state = val;
			XHTransform.SetObjectActive(model.Find("Open"), state == State.Open);
			XHTransform.SetObjectActive(model.Find("Close"), state == State.Close);
			if (state == State.Open)
			{
				AudioManager.Instance.PlayAudio(AudioConst.CAR_DRYER, true, GetAudioPlayer(true));
			}
			else
			{
				RemoveAudioPlayer();
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			// Close is written by omission, so a missing key loads as closed.
			if (state != State.Close)
			{
				obj[AttributeName.STATE] = (int)state;
			}
		}
	}
}
