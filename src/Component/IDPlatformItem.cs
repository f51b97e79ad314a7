/*
 * Accepts a placed item only when its id, as a decimal string, equals scriptParams exactly; any
 * other item is refused before the base placement rules are checked.
 */
using Game.Main.Model;
using Game.Manager;
using Game.Core;
using Game.Const;

namespace Game.Component
{
    /// <summary>
    /// ID检测台
    /// </summary>
    public class IDPlatformItem:BaseItem
    {
        public IDPlatformItem(){}

        public override void Init(ItemArchiveData data)
        {
            base.Init(data);
        }

        public override bool CanPlaceItem(BaseItem item)
        {
            if (!item.itemData.id.ToString().Equals(itemData.scriptParams))
            {
                return false;
            }
            return base.CanPlaceItem(item);
        }
    }
}
