/*
 * Shows one of several photo sprites on the item. A new item picks a random photo number, while a
 * saved one reuses its stored number. PackData writes that number back so the choice persists.
 */
using System;
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Game.Core;
using Game.Const;
using Game.Utils;
using Game.Manager;
using Game.Main.Model;

namespace Game.Component
{
	public class PhotoItem : BaseItem
	{
		private int photoId;

		public PhotoItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);

			if (data.state == 0)
			{
				// The int overload of Random.Range excludes its maximum, so new photos get 1 to 4;
				// a state of 0 means no photo was saved yet.
				photoId = UnityEngine.Random.Range(1, 5);
			}
			
			else
			{
				photoId = data.state;
			}
			InitPhoto();
		}

		private void InitPhoto()
		{
			BasicScript.Component.SpriteAssets assets = model.GetComponent<BasicScript.Component.SpriteAssets>();

			string spriteName = "photo_" + photoId;
			if (assets != null && assets.data != null && assets.data.sprites != null)
			{
				for (int i = 0; i < assets.data.sprites.Count; i++)
				{
					// Matches by the name built from the photo number; if nothing matches, the
					// renderer keeps its current sprite.
					if (assets.data.sprites[i] != null && assets.data.sprites[i].name.Equals(spriteName))
					{
						model.GetComponent<SpriteRenderer>().sprite = assets.data.sprites[i];
					}
				}
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			obj[AttributeName.STATE] = photoId;
		}
	}
}
