using Game.Const;
using Game.Main.Model;
using Game.Main.View;
using SimpleJSON;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// Scanner whose model slides. (scriptType 71) Scene lets it be touched though it can't be
	/// dragged, and doesn't pan the camera for it: the finger moves the model, as the hose's does.
	/// The model's local position is saved under keys 34 and 39, and the scanner displayer
	/// (scriptType 72) is told how far the model is from where it started.
	/// </summary>
	public class ScannerItem : BaseItem
	{
		private Vector2 lastTouchPoint;
		private Vector3 originalPos;

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			originalPos = model.localPosition;
			// As for the hose, a saved (0, 0) reads as none saved and the prefab position stays.
			if (data.modelX != 0f || data.modelY != 0f)
			{
				model.localPosition = new Vector3(data.modelX, data.modelY, model.localPosition.z);
			}
		}

		public override void TouchDown(TouchEventData touchEventData)
		{
			lastTouchPoint = touchEventData.curPos;
		}

		/// <summary>
		/// Moves the model by the finger's move since the last event, and the displayer's screen
		/// with it; each axis is clamped, as the hose's, to the offsets at which the displayer's
		/// picture (90 x 60 px, moved by -0.3 x and -0.91 y) stays on its screen (100 x 80 px).
		/// </summary>
		public override void TouchMove(TouchEventData touchEventData)
		{
			Vector2 move = touchEventData.curPos - lastTouchPoint;
			model.localPosition = new Vector3(Mathf.Clamp(model.localPosition.x + move.x, originalPos.x - 0.05f / 0.3f, originalPos.x + 0.05f / 0.3f), Mathf.Clamp(model.localPosition.y + move.y, originalPos.y - 0.1f / 0.91f, originalPos.y + 0.1f / 0.91f), model.localPosition.z);
			lastTouchPoint = touchEventData.curPos;

			ScannerDisplayerItem displayer = Scene.Instance.GetItemByScriptType(ItemScriptTypeConst.SCANNER_DISPLAYER) as ScannerDisplayerItem;
			if (displayer != null)
			{
				displayer.SetRelativePosition(model.localPosition.x - originalPos.x, model.localPosition.y - originalPos.y);
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			obj[AttributeName.MODEL_X] = model.localPosition.x;
			obj[AttributeName.MODEL_Y] = model.localPosition.y;
		}
	}
}
