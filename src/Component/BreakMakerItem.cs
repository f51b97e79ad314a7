using Game.Const;
using Game.Core;
using Game.Main.View;
using Game.Manager;
using UnityEngine;

namespace Game.Component
{
	/// <summary>
	/// Bread maker (scriptType 59). An item put on it (its platform takes place type 15,
	/// BREAK_MAKER_ITEM) is worked for BAKE_TIME seconds with sound_break_maker_1 looping, then
	/// turns into createIds[0], left at the same place point, with sound_break_maker_2.
	/// </summary>
	public class BreakMakerItem : BaseItem
	{
		private const float BAKE_TIME = 3f;

		private BaseItem bakeItem;
		private float bakeTime;

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (bakeItem == null)
			{
				return;
			}
			bakeTime += Time.deltaTime;
			if (bakeTime > BAKE_TIME)
			{
				BaseItem item = bakeItem;
				DepthType depthType = item.depthSystem.depthType;
				AttachType attach = item.attachType;
				StopBake();
				// ChangeItem removes the old item, which releases it from this machine first.
				BaseItem newItem = Singleton<Scene>.Instance.ChangeItem(item, itemData.createIds[0]);
				if (newItem != null)
				{
					AttachItem(newItem, depthType, attach, true);
					newItem.depthSystem.SortBaseNode();
				}
				Singleton<AudioManager>.Instance.PlaySound(AudioConst.BREAK_MAKER_2);
			}
		}

		public override bool AttachItem(BaseItem item, DepthType depthType, AttachType attachType, bool updatePosition)
		{
			bool result = base.AttachItem(item, depthType, attachType, updatePosition);
			if (result && item.itemData.placeType == PlaceTypeConst.BREAK_MAKER_ITEM)
			{
				bakeItem = item;
				bakeTime = 0;
				Singleton<AudioManager>.Instance.PlayAudio(AudioConst.BREAK_MAKER_1, true, GetAudioPlayer(true));
			}
			return result;
		}

		public override void ReleaseAttachItem(BaseItem item)
		{
			base.ReleaseAttachItem(item);
			if (item == bakeItem)
			{
				StopBake();
			}
		}

		private void StopBake()
		{
			bakeItem = null;
			RemoveAudioPlayer();
		}
	}
}
