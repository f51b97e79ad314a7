/*
 * Keeps a display sprite that moves within the item. SetRelativePosition offsets it from its model
 * position by the given x and y scaled by −0.3 and −0.91, and IsShowDisplayer switches its colour.
 * The offset is saved as strings with three decimals and reapplied in Init.
 */
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Game.Main.Model;
using Game.Core;
using Game.Main.View;
using Game.Const;
using Game.Manager;
using Game.XH;

namespace Game.Component
{
	public class ScannerDisplayerItem : BaseItem
	{
		private Transform displayer;
		private Vector2 originalPos;
		private float curX, curY;

		public ScannerDisplayerItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);
			displayer = model.Find("Displayer");
			XHTransform.SetLocalZ(displayer, ZAxisConst.ITEM_INSIDE_GAP);
			originalPos = displayer.localPosition;
			curX = data.modelX;
			curY = data.modelY;
			if (curX != 0 || curY != 0)
			{
				displayer.localPosition = originalPos + new Vector2(curX, curY);
			}
		}

		public void IsShowDisplayer(bool val)
		{
			if (val)
			{
				displayer.GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 255);
			}
			else
			{
				displayer.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 255);
			}
		}

		public void SetRelativePosition(float x, float y)
		{
			curX = -x * 0.3f;
			curY = -y * 0.91f;
			displayer.localPosition = originalPos + new Vector2(curX, curY);
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			// Invariant culture keeps the decimal separator a dot whatever the device locale.
			obj[AttributeName.MODEL_X] = (curX).ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
			obj[AttributeName.MODEL_Y] = (curY).ToString("F3", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
