using Game.Const;
using Game.Core;

namespace Game.Component
{
	/// <summary>
	/// Shoes a character can wear. (scriptType 15) Dropped on a character's leg, they replace the
	/// character's shoes (the old pair drops out) and are consumed, as pants are; anywhere else
	/// they are placed as a plain item.
	/// </summary>
	public class ShoesItem : BaseItem
	{
		protected override void CheckColls()
		{
			if (childItems.Count < 1)
			{
				for (int i = 0; i < itemCompColls.Count; i++)
				{
					ItemComponentTrigger.Type type = itemCompColls[i].trigger.type;
					if (type == ItemComponentTrigger.Type.LeftLeg ||
						type == ItemComponentTrigger.Type.RightLeg)
					{
						if (itemCompColls[i].trigger.owner.itemData.scriptType == ItemScriptTypeConst.CHARACTER)
						{
							if (((CharacterItem)itemCompColls[i].trigger.owner).ChangeShoes(itemData.shoesId))
							{
								GlobalEventSystem.Fire(new BaseEvent("game.remove_item", archiveData.index));
								return;
							}
						}
					}
				}
			}
			base.CheckColls();
		}
	}
}
