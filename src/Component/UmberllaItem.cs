/*
 * Umbrella that opens when held in either hand and closes when attached any other way or released,
 * switching its Open and Close children.
 */
using UnityEngine;
using BasicScript.Component;
using Game.Manager;
using Game.Core;

namespace Game.Component
{
	public class UmberllaItem : BaseItem 
	{
		public State state;

		public UmberllaItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);
		}

		public override void OnAttachItemComplete (bool updatePosition)
		{
			CheckState ();

			// The sound plays whenever the umbrella is open after an attach made without a
			// position update.
			if (state == State.Open && !updatePosition)
			{
				Singleton<AudioManager>.Instance.PlaySound("sound_umberlla", 0);
			}
		}

		public override void OnReleaseAttachItem ()
		{
			CheckState ();
		}

		private void CheckState()
		{
			if (attachType == AttachType.LeftHandTake || attachType == AttachType.RightHandTake)
			{
				SetState(State.Open);
			}
			else
			{
				SetState(State.Close);
			}
		}

		private void SetState(State val)
		{
			// state starts as Close, so the children are switched only on the first real change.
			if (state == val)
			{
				return;
			}
			state = val;

			model.Find ("Open").gameObject.SetActive (state != State.Close);
			model.Find ("Close").gameObject.SetActive (state == State.Close);
		}

		public enum State
		{
			Close,
			Open
		}
	}
}
