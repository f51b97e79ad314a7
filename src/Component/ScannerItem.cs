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
		/// with it.
		/// </summary>
		public override void TouchMove(TouchEventData touchEventData)
		{
			Vector2 move = touchEventData.curPos - lastTouchPoint;
			model.localPosition = new Vector3(model.localPosition.x + move.x, model.localPosition.y + move.y, model.localPosition.z);
			lastTouchPoint = touchEventData.curPos;

			ScannerDisplayerItem displayer = Scene.Instance.GetItemByScriptType(72) as ScannerDisplayerItem;
			if (displayer != null)
			{
				displayer.SetRelativePosition(model.localPosition.x - originalPos.x, model.localPosition.y - originalPos.y);
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			obj["34"] = model.localPosition.x;
			obj["39"] = model.localPosition.y;
		}
	}
}
