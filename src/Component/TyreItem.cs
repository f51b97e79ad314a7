/*
 * Tyre item that picks its sprite by tyreId and, when it overlaps a car's tyre slot, changes that
 * tyre and removes itself.
 */
using Game.Const;
using Game.Core;
using UnityEngine;

namespace Game.Component
{
	public class TyreItem : BaseItem
	{
		public TyreItem()
		{
		}

		public override void Init(Main.Model.ItemArchiveData data)
		{
			base.Init(data);
			
            // Searches SpriteAssets for a sprite named tyre_ plus the id; if none matches, the
            // current sprite stays.
            string spriteName = "tyre_"+itemData.tyreId;
			BasicScript.Component.SpriteAssets sa = model.GetComponent<BasicScript.Component.SpriteAssets>();
			for (int i = 0; i < sa.data.sprites.Count; i ++)
			{
				if (sa.data.sprites[i].name.Equals(spriteName))
				{
					model.GetComponent<SpriteRenderer>().sprite = sa.data.sprites[i]; return;
				}
			}
        }

		/// <summary>
		/// Scans the overlapping component triggers for a LeftTyre or RightTyre slot owned by a
		/// car. The first match changes the left or right tyre to this id, fires a removal event
		/// for this item and returns without calling base.CheckColls; with no match, the base
		/// handling runs.
		/// </summary>
		protected override void CheckColls()
		{
            for (int i = 0; i < itemCompColls.Count; i++)
            {
                var trigger = itemCompColls[i].trigger;
                var comptype = trigger.type;
                if (comptype == ItemComponentTrigger.Type.LeftTyre || comptype == ItemComponentTrigger.Type.RightTyre)
                {
                    BaseItem item = trigger.owner;
                    if (item.itemData.scriptType== ItemScriptTypeConst.CAR)
                    {
						((CarItem)item).ChangeTyre(comptype == ItemComponentTrigger.Type.LeftTyre, itemData.tyreId);
						GlobalEventSystem.Fire(new BaseEvent("game.remove_item", archiveData.index));
                        return;
                    }
                }
            }
			base.CheckColls();
		}
	}
}
