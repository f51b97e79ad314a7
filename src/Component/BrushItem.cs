using Game.Main.Model;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// Paint brush for the paint board (scriptType 3). Scene.ChangeBrush raises the chosen brush
	/// and hands its colour to the board.
	/// </summary>
	public class BrushItem : BaseItem
	{
		public enum State
		{
			Up,
			Default
		}

		public State state;

		/// <summary>The colour this brush paints with.</summary>
		public Color32 paintColor;

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			paintColor = data.paintColor;
		}

		public void SetState(State val)
		{
			state = val;
		}
	}
}
