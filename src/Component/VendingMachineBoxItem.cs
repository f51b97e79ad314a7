/*
 * Box on a vending machine that, on a quick touch, spawns the first configured item at the
 * machine's create point and drops it. Created items are recorded in archive data. The box model
 * hides once that count reaches createAmount and shows again when an item is removed.
 */
using UnityEngine;
using Game.Const;

namespace Game.Component
{
	public class VendingMachineBoxItem : BaseItem
	{
		public VendingMachineBoxItem()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init(data);

			UpdateState();
		}
		
		private BaseItem CreateItem()
		{
			// Creation needs room under createAmount, a createIds list and a vending machine
			// parent; otherwise the method returns null.
			if (archiveData.createIndexs.Count < itemData.createAmount && itemData.createIds != null && parentItem != null && parentItem.itemData.scriptType == ItemScriptTypeConst.VENDING_MACHINE)
			{
				Vector3 createPos = ((VendingMachineItem)parentItem).GetCreatePosition();
				
				BaseItem targetItem = Core.Singleton<Main.View.Scene>.Instance.CreateItem(itemData.createIds[0], createPos);
				if (targetItem != null)
				{
					// The new item is attached to the machine, not the box, at the back depth,
					// then recorded so UpdateState can hide the box.
					parentItem.AttachItem(targetItem, DepthType.Back, BaseItem.AttachType.Place, false);
					targetItem.depthSystem.SortBaseNode();
					AddCreateItem(targetItem);
					targetItem.DropDown(createPos);			
					return targetItem;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Counts the archived entries equal to itemId; duplicate entries each count.
		/// </summary>
		private int GetCreateItemAmount(int itemId)
		{
			int amount = 0;
			for (int i = 0; i < archiveData.createIndexs.Count; i ++)
			{
				if (archiveData.createIndexs[i] == itemId)
				{
					amount ++;
				}
			}
			return amount;
		}
		
		public override void AddCreateItem (BaseItem item)
		{
			base.AddCreateItem (item);
			UpdateState();
		}
		
		public override void RemoveCreateItem (BaseItem item)
		{
			base.RemoveCreateItem (item);
			UpdateState();
		}

		public void UpdateState()
		{
			if (archiveData.createIndexs.Count >= itemData.createAmount)
			{
				model.gameObject.SetActive(false);
			}
			else
			{
				model.gameObject.SetActive(true);
			}
		}
		
		public override void QuicklyTouch(Main.Model.TouchEventData touchEventData)
		{
			base.QuicklyTouch(touchEventData);
			CreateItem();
		}
	}
}
