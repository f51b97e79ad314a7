/*
 * TV that cycles its Light sprite through the SpriteAssets list on each quick touch, plays a
 * channel sound, and saves the sprite index as its state.
 */
using UnityEngine;
using BasicScript.Component;
using Game.XH;
using Game.Manager;
using Game.Core;
using SimpleJSON;
using Game.Const;

namespace Game.Component
{
	public class TVItem : BaseItem 
	{
		private Transform display;
		private int index;

		public TVItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			display = model.Find ("Light");
			display.SetLocalZ (ZAxisConst.ITEM_INSIDE_GAP);

			// index starts at 0, so a saved 0 returns early and the prefab's sprite stays.
			SetDisplay (data.state);
		}

		public override void QuicklyTouch (Main.Model.TouchEventData touchEventData)
		{
			base.QuicklyTouch (touchEventData);
			SetDisplay (index + 1);
			Singleton<AudioManager>.Instance.PlaySound("sound_tv_change", 0);
		}

		private void SetDisplay(int val)
		{
			if (index == val)
			{
				return;
			}
			index = val;

			SpriteAssets display_sa = display.GetComponent<SpriteAssets> ();
			// Out-of-range indexes wrap: with 3 sprites, a touch at index 2 asks for 3 and shows
			// 0, and a negative value shows the last sprite.
			if(index < 0)
			{
				index = display_sa.data.sprites.Count - 1;
			}
			else if(index >= display_sa.data.sprites.Count)
			{
				index = 0;
			}
			SpriteRenderer sr = display.GetComponent<SpriteRenderer> ();
			sr.sprite = display_sa.data.sprites[index];
		}
		
		public override void PackData (JSONObject obj)
		{
			base.PackData (obj);
			obj [AttributeName.STATE] = index;
		}
	}
}
