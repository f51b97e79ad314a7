using Game.Const;
using Game.Core;
using Game.Main.View;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// Eraser for the paint board (scriptType 4). While it is dragged over the board, the part of
	/// the board under it is rubbed out through PaintBoardItem.Eraser.
	/// </summary>
	public class BoardEraserItem : BaseItem
	{
		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (isDrag)
			{
				Rub();
			}
		}

		/// <summary>
		/// Finds the paint board under the eraser's collider (item layer 9) and clears the box
		/// from the collider's lower left corner to its upper right one.
		/// </summary>
		private void Rub()
		{
			Bounds bounds = coll.bounds;
			RaycastHit2D[] hits = Physics2D.BoxCastAll(bounds.center, bounds.size, 0f, Vector2.zero, 0f, 1 << LayerConst.ITEM);
			for (int i = 0; i < hits.Length; i++)
			{
				PaintBoardItem board = hits[i].collider.transform.parent.GetComponent<PaintBoardItem>();
				if (board != null)
				{
					board.Eraser(bounds.min, bounds.max);
				}
			}
		}
	}
}
