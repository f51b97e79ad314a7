using Game.Const;
using Game.Core;
using Game.Main.Model;
using Game.Manager;
using Game.XH;
using SimpleJSON;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// Door whose model slides sideways under the finger (scriptType 8), between the local x of
	/// the root-level MinX and MaxX marker children. The x it reaches is saved under key 34.
	/// </summary>
	public class SlidingDoorItem : BaseItem
	{
		private float minX;
		private float maxX;
		private float lastTouchX;

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			minX = transform.Find("MinX").localPosition.x;
			maxX = transform.Find("MaxX").localPosition.x;
			// A saved x of 0 reads as none saved, so the model stays where the prefab has it.
			if (data.modelX != 0f)
			{
				SetModelX(data.modelX);
			}
		}

		public override void TouchDown(TouchEventData touchEventData)
		{
			lastTouchX = touchEventData.curPos.x;
			Singleton<AudioManager>.Instance.PlaySound(AudioConst.SLIDING_DOOR);
		}

		public override void TouchMove(TouchEventData touchEventData)
		{
			// Moves by the change in touch x since the last event, so the door does not jump under
			// the finger.
			SetModelX(model.localPosition.x + (touchEventData.curPos.x - lastTouchX));
			lastTouchX = touchEventData.curPos.x;
		}

		private void SetModelX(float x)
		{
			model.SetLocalX(Mathf.Clamp(x, minX, maxX));
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			obj[AttributeName.MODEL_X] = model.localPosition.x;
		}
	}
}
