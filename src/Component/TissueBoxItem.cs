/*
 * Item-creating machine that adds a paper sound after the base release of an attached item.
 */
using UnityEngine;
using Game.Manager;
using Game.Core;

namespace Game.Component
{
	public class TissueBoxItem : CreateItemMachineItem
	{
		public TissueBoxItem ()
		{
		}
		
		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init (data);
		}

		public override void ReleaseAttachItem (BaseItem item)
		{
			base.ReleaseAttachItem (item);
			Singleton<AudioManager>.Instance.PlaySound("sound_paper", 0);
		}
	}
}
