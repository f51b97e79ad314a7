/*
 * Statue item with Close and Open states. Loading an open state or calling OpenStatue switches to
 * Open, which disables the item's own collider and enables its platforms' colliders; PackData
 * saves the state as an int.
 */
using UnityEngine;
using Game.XH;
using BasicScript.Component;
using SimpleJSON;
using Game.Const;

namespace Game.Component
{
	public class StatueItem : BaseItem 
	{
		private Transform catHead;
		private State state;

		public StatueItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			catHead = frontMask.Find ("CatHead");
			catHead.SetLocalZ (-0.00002f);
			Transform mask = frontMask.Find ("Mask");
			mask.SetLocalZ (-ZAxisConst.ITEM_INSIDE_GAP);

			// state starts as Close, so a saved Close makes SetState return early and change
			// nothing.
			SetState ((State)data.state);

			if (state == State.Open)
			{
				// A statue loaded open jumps straight to the animation's last frame instead of
				// playing it.
				catHead.GetComponent<FrameAnimation>().GotoLastFrame();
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
				coll.enabled = false;
				if(platforms != null)
				{
					for(int i = 0; i < platforms.Count; i ++)
					{
						platforms[i].GetComponent<Collider2D>().enabled = true;
					}
				}
			}
		}

		public void OpenStatue()
		{
			if (state == State.Open)
			{
				return;
			}
			SetState (State.Open);
			FrameAnimation frameAnim = catHead.GetComponent<FrameAnimation> ();
			frameAnim.Play();
		}

		public override void PackData (JSONObject obj)
		{
			base.PackData (obj);

			obj [AttributeName.STATE] = (int)state;
		}

		public enum State
		{
			Close,
			Open
		}
	}
}
