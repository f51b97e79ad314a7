using Game.Core;
using Game.Main.Model;
using Game.Main.View;
using Game.XH;
using SimpleJSON;
using UnityEngine;
using Game.Const;

namespace Game.Component
{
	/// <summary>
	/// Paint brush for the paint board (scriptType 3). A tap chooses it: Scene.ChangeBrush raises
	/// the chosen brush, lowers the others and hands its colour to the board.
	/// </summary>
	public class BrushItem : BaseItem
	{
		public enum State
		{
			Up,
			Default
		}

		/// <summary>How far the chosen brush's model rises above its resting place.</summary>
		private const float RAISE_Y = 0.2f;

		/// <summary>The colour this brush paints with.</summary>
		public Color32 paintColor;

		private float modelY;

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			paintColor = data.paintColor;
			modelY = model.localPosition.y;
		}

		public override void QuicklyTouch(TouchEventData touchEventData)
		{
			base.QuicklyTouch(touchEventData);
			Singleton<Scene>.Instance.ChangeBrush(itemData.id);
		}

		/// <summary>
		/// Up lifts the model by RAISE_Y; Default puts it back where the prefab has it.
		/// </summary>
		public void SetState(State val)
		{
			if (val == State.Up)
			{
				model.SetLocalY(modelY + RAISE_Y);
			}
			else
			{
				model.SetLocalY(modelY);
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			// UnpackData reads a brush's colour back from keys 30-32, as for the paint board.
			obj[AttributeName.PAINT_COLOR_R] = (int)paintColor.r;
			obj[AttributeName.PAINT_COLOR_G] = (int)paintColor.g;
			obj[AttributeName.PAINT_COLOR_B] = (int)paintColor.b;
		}
	}
}
