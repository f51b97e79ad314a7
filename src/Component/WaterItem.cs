/*
 * Water surface that computes a water level from its position and platform area, and puts attached
 * items into water.
 */
using UnityEngine;
using BasicScript.Component;
using Game.Core;

namespace Game.Component
{
	public class WaterItem : BaseItem 
	{
		float waterLevel;
		public WaterItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);
			
			if (platforms != null){
				// The level is the saved y plus the top of the first platform's Area collider
				// bounds.
				waterLevel = data.y + platforms[0].Find ("Area").GetComponent<BoxCollider2D>().bounds.max.y;
			}
			else
			{
				Trace.LogError ("水面未配置放置区域" + itemData.id);
			}

			PlayDragSound();
		}

		public override bool AttachItem(BaseItem item, DepthType depthType, BaseItem.AttachType attachType, bool updatePosition)
		{
			bool result = base.AttachItem(item, depthType, attachType, updatePosition);
			if (result)
			{
				// floatType 0 or 2 uses the item's own waterHeight, and other types use this
				// computed level; nothing happens if the base attach fails.
				if (item.itemData.floatType == 0 || item.itemData.floatType == 2)
				{
					item.InWater(true, item.waterHeight); // item类型为0时，使用静态海面高度
				}
				else
				{
					item.InWater(true, waterLevel);
				}
			}
			return result;
		}
	}
}
