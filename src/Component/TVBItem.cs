/*
 * TV whose Light frame animation is paused and resumed by quick touches, with a button sound, and
 * whose paused frame is saved as its state.
 */
using UnityEngine;
using BasicScript.Component;
using Game.XH;
using Game.Core;
using Game.Manager;
using SimpleJSON;
using Game.Const;

namespace Game.Component
{
	public class TVBItem : BaseItem 
	{
		/// <summary>
		/// 0 means playing; any other value is the paused frame index plus one, so that frame 0 can
		/// be told apart from playing. Example: pausing on frame 4 stores 5, and SetState(5) jumps
		/// back to frame 4.
		/// </summary>
		public int state;
		private FrameAnimation frameAnim;

		public TVBItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			Transform light = model.Find ("Light");
			light.SetLocalZ (ZAxisConst.ITEM_INSIDE_GAP);
			frameAnim = light.GetComponent<FrameAnimation> ();

			// state starts at 0, so a saved 0 returns early and leaves the animation untouched.
			SetState (data.state);
		}

		public override void QuicklyTouch (Main.Model.TouchEventData touchEventData)
		{
			base.QuicklyTouch (touchEventData);
			if (frameAnim == null)
			{
				return;
			}

			if (state == 0)
			{
				frameAnim.Stop ();
				state = frameAnim.curFrame + 1;
			}
			else
			{
				frameAnim.Continue();
				state = 0;
			}

			Singleton<AudioManager>.Instance.PlaySound("sound_btn_start", 0);
		}

		public void SetState(int val)
		{
			if (state == val)
			{
				return;
			}
			state = val;

			if (state == 0)
			{
				frameAnim.Continue();
			}
			else
			{
				frameAnim.Stop();
				frameAnim.JumpToFrame (state - 1);
			}
		}
		
		public override void PackData (SimpleJSON.JSONObject obj)
		{
			base.PackData (obj);
			obj [AttributeName.STATE] = state;
		}
	}
}
