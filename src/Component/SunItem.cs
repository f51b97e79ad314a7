/*
 * Sun and moon item that rotates its model half a turn between a sun face and a moon face on
 * touch, and slides horizontally with the camera. Init reads the saved state and binds the camera
 * position event, which OnDestroy unbinds. PlayChangeAnim sets the start and target angles and
 * flips state at once, and LateUpdate then animates the rotation while firing light-level events.
 * InitWidth must run before camera updates give meaningful positions.
 */
using UnityEngine;
using BasicScript.Component;
using Game.Manager;
using Game.Core;
using SimpleJSON;
using Game.Const;

namespace Game.Component
{
	public class SunItem : BaseItem 
	{
		public State state;
		private AnimState animState;
		private Transform sun;
		private Transform moon;
		private bool isBrighten;
		private float percent;
		private float startAngle;
		private float moveTime;
		private float startX = 3.0f;
		private float width;
		private float curAngle;
		private float targetAngle;

		public SunItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);
			
			sun = model.Find ("Sun");
			moon = model.Find ("Moon");

			state = (State)data.state;
			if (state == State.Moon)
			{
				// Moon is shown by a 180 degree turn with the sun hidden, the same end pose the
				// change animation leaves.
				model.localEulerAngles = new Vector3 (0, 0, 180);
				sun.gameObject.SetActive (false);
			}

			Singleton<CameraManager>.Instance.Bind ("game.camera_pos_change", OnCameraPositionChange);
		}

		protected override void LateUpdate ()
		{
			if (animState == AnimState.Changing)
			{
				moveTime += Time.deltaTime;
				// The swing lasts four seconds; percent is clamped at 1.
				percent = moveTime / 4;
				if(percent >= 1)
				{
					percent = 1;
				}
				curAngle = Mathf.LerpAngle(startAngle, targetAngle, percent);
				model.localEulerAngles = new Vector3 (0, 0, curAngle);

				// Once the angle reaches its target, the face that turned away is hidden.
				if(curAngle >= targetAngle)
				{
					animState = AnimState.Static;
					if(state == State.Sun)
					{
						moon.gameObject.SetActive(false);
					}
					else
					{
						sun.gameObject.SetActive(false);
					}
				}

				// Brightening sends a light level rising from 0 to 1, and darkening sends one
				// falling from 1 to 0.
				if(isBrighten)
				{
					GlobalEventSystem.Fire(new BaseEvent("game.change_sun_light", percent));
				}
				else
				{
					GlobalEventSystem.Fire(new BaseEvent("game.change_sun_light", 1 - percent));
				}
			}
		}

		public void OnCameraPositionChange(BaseEvent evt)
		{
			UpdatePosition((float)evt.Parameters);
		}

		public void InitWidth (float layerWidth)
		{
			// Leaves a startX margin on both sides. Example: a layer width of 20 gives width 14,
			// so a camera percent of 0.5 puts x at 3 + 7 = 10.
			width = layerWidth - 2 * startX;
		}

		public void UpdatePosition(float percent)
		{
			transform.localPosition = new Vector3(startX + width * percent, transform.localPosition.y, transform.localPosition.z);
		}

		public override void TriggerTouchUpEvent ()
		{
			if (animState == AnimState.Static)
			{
				PlayChangeAnim();
			}
		}

		public void PlayChangeAnim()
		{
			animState = AnimState.Changing;
			sun.gameObject.SetActive (true);
			moon.gameObject.SetActive (true);

			// state flips before the animation ends, so a save made mid-animation records the new
			// state.
			if(state == State.Sun)//点击时修改下次状态
			{
				isBrighten = false;
				curAngle = 0;
				startAngle = curAngle;
				targetAngle = 180;
				state = State.Moon;

				GlobalEventSystem.Fire(new BaseEvent("game.change_sun_state", false));
			}
			else
			{
				isBrighten = true;
				curAngle = 180;
				startAngle = curAngle;
				targetAngle = 360;
				state = State.Sun;

				GlobalEventSystem.Fire(new BaseEvent("game.change_sun_state", true));
			}
			moveTime = 0;
		}

		public void OnDestroy()
		{
			Singleton<CameraManager>.Instance.UnBind ("game.camera_pos_change", OnCameraPositionChange);
		}

		public override void PackData (JSONObject obj)
		{
			base.PackData (obj);
			// Only Moon is written; Sun, enum value 0, is left out of the packed data.
			if (state != State.Sun)
			{
				obj [AttributeName.STATE] = (int)state;
			}
		}

		public enum AnimState
		{
			Static,
			Changing
		}

		public enum State
		{
			Sun,
			Moon
		}
	}
}
