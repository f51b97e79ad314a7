/*
 * Vending machine that supplies spawn positions from its CreatePoint child. When the child is
 * missing, it falls back to its own position and logs an error with the item id.
 */
using UnityEngine;
using Game.Core;
using Game.XH;

namespace Game.Component
{
	public class VendingMachineItem : BaseItem
	{
		public VendingMachineItem()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init(data);
		}

		public Vector3 GetCreatePosition ()
		{
			Transform createPoint = model.Find ("CreatePoint");
			Vector3 createPos;
			if (createPoint != null)
			{
				createPos = createPoint.position;
			}
			else
			{
				createPos = transform.position;
				Trace.LogError (itemData.id + "未配置创建点");
			}
			return createPos;
		}
	}
}
