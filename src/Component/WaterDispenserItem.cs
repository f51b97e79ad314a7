/*
 * Water dispenser that gives its outlet a WaterOutlet component trigger. It shows its Water
 * sprite, tinted with the body colour, while at least one target item is registered. Callers add
 * and remove targets, and each change recomputes the water's visibility.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Const;

namespace Game.Component
{
	public class WaterDispenserItem : BaseItem
	{
		protected Transform waterOutlet;
		private Transform water;
		private List<BaseItem> targetItems = new List<BaseItem>();

		public WaterDispenserItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);

			waterOutlet = model.Find("WaterOutlet");
			InitComponentTrigger(waterOutlet.gameObject, ItemComponentTrigger.Type.WaterOutlet, null, null);
			water = model.Find ("Water");
			water.GetComponent<SpriteRenderer> ().color = itemData.bodyColor;
		}
		
		private void InitComponentTrigger(GameObject obj, ItemComponentTrigger.Type type, ItemComponentTrigger.EnterCollision onEnter, ItemComponentTrigger.ExitCollision onExit)
		{
			obj.layer = LayerConst.ITEM_COMPONENT;//便于和角色碰撞
			ItemComponentTrigger trigger = obj.AddComponent<ItemComponentTrigger>();
			trigger.Init (this, type, null, null);
		}

		public void AddTargetItem(BaseItem item)
		{
			// Duplicates are not added, so a single removal clears an item.
			if (!targetItems.Contains (item))
			{
				targetItems.Add(item);
			}
			UpdateState();
		}

		public void RemoveTargetItem(BaseItem item)
		{
			if (targetItems.Contains (item))
			{
				targetItems.Remove(item);
			}
			UpdateState();
		}

		private void UpdateState()
		{
			if(targetItems.Count < 1)
			{
				water.gameObject.SetActive(false);
			}
			else
			{
				water.gameObject.SetActive(true);
			}
		}
	}
}
