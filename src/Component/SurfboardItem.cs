/*
 * Surfboard that accepts a platform only while it has no child items, and allows attaching only
 * while its z rotation is exactly zero.
 */
using UnityEngine;

namespace Game.Component
{
	public class SurfboardItem : BaseItem 
	{
		public SurfboardItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);
		}

		public override bool CanPlacePlatform ()
		{
			if (childItems.Count < 1)
			{
				return true;
			}
			return false;
		}
		
		public override bool CanAttatchItem ()
		{
			if (GetRotation ().eulerAngles.z == 0)
			{
				return true;
			}
			return false;
		}
	}
}
